/*
 * Holds the user settings that ApplicationSettingsBase persists per user. Each setting is a typed
 * property that reads and writes the base indexer under its own property name. Default is one
 * synchronized instance shared by the whole program. Value settings take their start values from
 * DefaultSettingValue. Din1986Params, Schemata and SchemaModellregen have no default; on first
 * read they are created and stored back through their setters, so these three never come back as
 * null. KOSTRADocumentsFolder and ExportPathWithDefault are computed on each read and are not
 * persisted.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Evdania.Gis.WebMaps;
using Evdania.Kostra.AlvoRio.Enums;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio.Properties
{
    /// <summary>
    /// Die Benutzereinstellungen des Programms (user.config)
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns the instance it is given, marked for locked access, so the cast
        /// back to Settings holds.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// true, solange Reload die Werte zurücksetzt; wird nicht gespeichert.
        /// </summary>
        public bool ReloadingSettings { get; set; }

        /// <summary>
        /// Der Ordner "ALVORIO 2020" unter "Eigene Dokumente"
        /// </summary>
        public string KOSTRADocumentsFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ALVORIO 2020");

        /// <summary>
        /// Der Exportpfad, oder der Dokumentenordner, solange keiner gewählt ist
        /// </summary>
        public string ExportPathWithDefault => string.IsNullOrEmpty(ExportPfad) ? KOSTRADocumentsFolder : ExportPfad;

        /// <summary>
        /// Setzt alle Einstellungen auf die Standardwerte und speichert sie.
        /// </summary>
        public void RestoreDefault()
        {
            // Reset sets the stored values back to their defaults, and Reload then reads the
            // properties again from the store.
            Reset();
            Reload();
        }

        /// <summary>
        /// Casts the object from the base indexer to T. For the reference-typed settings, a value
        /// that was never stored comes back as null, which the getters below replace where they use
        /// ??.
        /// </summary>
        private T Get<T>(string name) => (T)this[name];

        [UserScopedSetting, DefaultSettingValue("109")]
        public int Zeile { get => Get<int>(nameof(Zeile)); set => this[nameof(Zeile)] = value; }

        [UserScopedSetting, DefaultSettingValue("140")]
        public int Spalte { get => Get<int>(nameof(Spalte)); set => this[nameof(Spalte)] = value; }

        /// <summary>
        /// Rasterfelder um das gewählte Feld, die die Karte beim Fokus mindestens zeigt
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public int Rand { get => Get<int>(nameof(Rand)); set => this[nameof(Rand)] = value; }

        [UserScopedSetting, DefaultSettingValue("1")]
        public int BerichtKarteBreiteUmrandung { get => Get<int>(nameof(BerichtKarteBreiteUmrandung)); set => this[nameof(BerichtKarteBreiteUmrandung)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool BerichtKarteErzeugen { get => Get<bool>(nameof(BerichtKarteErzeugen)); set => this[nameof(BerichtKarteErzeugen)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SRIRunden { get => Get<bool>(nameof(SRIRunden)); set => this[nameof(SRIRunden)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ZoomNahbereichKarteFixieren { get => Get<bool>(nameof(ZoomNahbereichKarteFixieren)); set => this[nameof(ZoomNahbereichKarteFixieren)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ZuschlagAnwendenTabelle { get => Get<bool>(nameof(ZuschlagAnwendenTabelle)); set => this[nameof(ZuschlagAnwendenTabelle)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ZuschlagAnwendenModellregen { get => Get<bool>(nameof(ZuschlagAnwendenModellregen)); set => this[nameof(ZuschlagAnwendenModellregen)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ExportStandardSchema { get => Get<bool>(nameof(ExportStandardSchema)); set => this[nameof(ExportStandardSchema)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DSGVOEingewilligt { get => Get<bool>(nameof(DSGVOEingewilligt)); set => this[nameof(DSGVOEingewilligt)] = value; }

        /// <summary>
        /// On first read the store holds null. The assignment through the setter stores a new
        /// DIN1986Params, so later reads return that same object.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public DIN1986Params Din1986Params
        {
            get => Get<DIN1986Params>(nameof(Din1986Params)) ?? (Din1986Params = new DIN1986Params());
            set => this[nameof(Din1986Params)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ExportPfad { get => Get<string>(nameof(ExportPfad)); set => this[nameof(ExportPfad)] = value; }

        /// <summary>
        /// Unlike the three settings with a fallback, this list has none, so it reads as null until
        /// a list has been assigned.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public List<int> LetzteEntityIds { get => Get<List<int>>(nameof(LetzteEntityIds)); set => this[nameof(LetzteEntityIds)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int MainWindState { get => Get<int>(nameof(MainWindState)); set => this[nameof(MainWindState)] = value; }

        [UserScopedSetting, DefaultSettingValue("-32000")]
        public int MainWndPosX { get => Get<int>(nameof(MainWndPosX)); set => this[nameof(MainWndPosX)] = value; }

        [UserScopedSetting, DefaultSettingValue("-32000")]
        public int MainWndPosY { get => Get<int>(nameof(MainWndPosY)); set => this[nameof(MainWndPosY)] = value; }

        [UserScopedSetting, DefaultSettingValue("1280")]
        public int MainWndSizeX { get => Get<int>(nameof(MainWndSizeX)); set => this[nameof(MainWndSizeX)] = value; }

        [UserScopedSetting, DefaultSettingValue("860")]
        public int MainWndSizeY { get => Get<int>(nameof(MainWndSizeY)); set => this[nameof(MainWndSizeY)] = value; }

        /// <summary>
        /// Der zuletzt gezeigte Onlinedienst, null ohne Hintergrundkarte
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public EOnlinedienst? Onlinedienst { get => Get<EOnlinedienst?>(nameof(Onlinedienst)); set => this[nameof(Onlinedienst)] = value; }

        /// <summary>
        /// A DefaultSettingValue for an enum is parsed from the member name, here the member
        /// System.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("System")]
        public EProxy Proxy { get => Get<EProxy>(nameof(Proxy)); set => this[nameof(Proxy)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyAdresse { get => Get<string>(nameof(ProxyAdresse)); set => this[nameof(ProxyAdresse)] = value; }

        [UserScopedSetting, DefaultSettingValue("8080")]
        public int ProxyPort { get => Get<int>(nameof(ProxyPort)); set => this[nameof(ProxyPort)] = value; }

        /// <summary>
        /// Auflösung der Hintergrundkarte im Verhältnis zur Bildschirmauflösung
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double QualitaetKarte { get => Get<double>(nameof(QualitaetKarte)); set => this[nameof(QualitaetKarte)] = value; }

        /// <summary>
        /// Die Adresse des WMS-Dienstes der Hintergrundkarten
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("https://sgx.geodatenzentrum.de/wms_topplus_open")]
        public string WmsAdresse { get => Get<string>(nameof(WmsAdresse)); set => this[nameof(WmsAdresse)] = value; }

        /// <summary>
        /// An empty list is created and stored on first read, so callers can add to the returned
        /// list and the additions stay in the setting.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public List<Tabellenschema> Schemata
        {
            get => Get<List<Tabellenschema>>(nameof(Schemata)) ?? (Schemata = new List<Tabellenschema>());
            set => this[nameof(Schemata)] = value;
        }

        /// <summary>
        /// Falls back to TabellenschemaModellregen.CreateDefault rather than an empty instance, and
        /// stores the result through the setter.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public TabellenschemaModellregen SchemaModellregen
        {
            get => Get<TabellenschemaModellregen>(nameof(SchemaModellregen)) ?? (SchemaModellregen = TabellenschemaModellregen.CreateDefault());
            set => this[nameof(SchemaModellregen)] = value;
        }
    }
}
