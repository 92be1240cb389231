/*
 * Computes the heavy-rain index for a measured depth and duration in the raster cell of
 * KOSTRALocationProvider and publishes it for binding as a number, a class label and a
 * return-period text. Each input setter validates its value and reruns Berechne, whose outputs
 * stay empty until both values are set.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using AlvoRio.Data;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;

namespace Evdania.Kostra.AlvoRio.ViewModels
{
    /// <summary>
    /// Starkregenindex (SRI) eines gemessenen Niederschlags im Rasterfeld: die Wiederkehrzeit, die die
    /// Niederschlagshöhe bei ihrer Dauer nach KOSTRA erreicht, eingeordnet in die Klassen 1 bis 12.
    /// SRI 1 bis 6 folgen der Wiederkehrzeit (ab 1, 3, 10, 20, 30 und 50 Jahren), SRI 7 beginnt bei hN(D,100a),
    /// SRI 8 bis 12 beim 1,2-, 1,4-, 1,7-, 2,0- und 2,3-fachen von hN(D,100a). Der Nachkommateil gibt die Lage in
    /// der Klasse an (logarithmisch in T bzw. linear im Vielfachen); die offene Klasse 12 hat keinen.
    /// </summary>
    public class SRIVIewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Return periods in years that bound SRI 1 to 6; the depth at the last one, 100 years,
        /// becomes h100, the reference for the multiples.
        /// </summary>
        private static readonly double[] WiederkehrzeitGrenzen = { 1, 3, 10, 20, 30, 50, 100 };
        /// <summary>
        /// Multiples of h100 at which SRI 7 to 12 begin; the last one, 2.3, opens class 12.
        /// </summary>
        private static readonly double[] VielfachesGrenzen = { 1.0, 1.2, 1.4, 1.7, 2.0, 2.3 };
        /// <summary>
        /// German culture, so the texts use a decimal comma, e.g. "14,1 a".
        /// </summary>
        private static readonly CultureInfo Kultur = CultureInfo.GetCultureInfo("de-DE");

        private readonly KOSTRA2020 _kostra;
        private double? _niederschlagshoehe;
        private int? _dauerstufe;

        public SRIVIewModel(KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider)
        {
            _kostra = kostra;
            KOSTRALocationProvider = kostraLocationProvider;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public KOSTRALocationProvider KOSTRALocationProvider { get; }

        public Location Location { get; set; }

        public string LocationBerichtsname => Location?.BerichtsName ?? string.Empty;

        /// <summary>
        /// Gemessene Niederschlagshöhe in mm
        /// </summary>
        public double? Niederschlagshoehe
        {
            get => _niederschlagshoehe;
            set
            {
                // A null value passes this check and clears the result; the check runs before
                // storing, so a rejected value leaves the old one in place.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(Niederschlagshoehe), "Die Niederschlagshöhe muss größer als 0 mm sein.");
                _niederschlagshoehe = value;
                Berechne();
            }
        }

        /// <summary>
        /// Dauer des Niederschlags in Minuten
        /// </summary>
        public int? Dauerstufe
        {
            get => _dauerstufe;
            set
            {
                // The bounds come from Dauer; null passes and clears the result.
                if (value < Dauer.MIN_DAUER || value > Dauer.MAX_DAUER)
                    throw new ArgumentOutOfRangeException(nameof(Dauerstufe), $"Die Dauer muss zwischen {Dauer.MIN_DAUER} und {Dauer.MAX_DAUER} Minuten liegen.");
                _dauerstufe = value;
                Berechne();
            }
        }

        public string ArtMessung { get; set; }
        public string OrtMessung { get; set; }
        public string ZeitMessung { get; set; }
        public string BetreiberMessstation { get; set; }
        public string Bemerkung { get; set; }

        /// <summary>
        /// Der Index mit Nachkommateil; null ohne Eingabe oder unterhalb der einjährlichen Regenhöhe
        /// </summary>
        public double? SRINumeric { get; private set; }

        public string SRI { get; private set; } = string.Empty;

        public string WiederkehrzeitStr { get; private set; } = string.Empty;

        private void Berechne()
        {
            // Outputs are cleared first, so any change that leaves an input missing leaves them
            // empty.
            SRINumeric = null;
            SRI = WiederkehrzeitStr = string.Empty;
            if (_niederschlagshoehe.HasValue && _dauerstufe.HasValue)
            {
                var dauer = Dauer.Create(_dauerstufe.Value);
                var h = _niederschlagshoehe.Value;
                // One KOSTRA lookup per bound gives seven depths in order of return period; the
                // searches below expect the depths to rise in that order.
                var hoehen = WiederkehrzeitGrenzen.Select(t => _kostra.GetNiederschlagEinzel(dauer, Wiederkehrzeit.Create(t), KOSTRALocationProvider, null).Hoehe).ToArray();
                var h100 = hoehen[hoehen.Length - 1];
                if (h < hoehen[0])
                {
                    SRI = "kein Starkregen";
                    WiederkehrzeitStr = "< 1 a";
                }
                else if (h < h100)
                {
                    // i is the last bound from 1 to 50 years whose depth h reaches, and i + 1 is
                    // the class.
                    var i = Enumerable.Range(0, hoehen.Length - 1).Last(k => h >= hoehen[k]);
                    var anteil = (h - hoehen[i]) / (hoehen[i + 1] - hoehen[i]);
                    // anteil is linear in depth, while T is interpolated on a log scale: with a
                    // 10-year depth of 30 mm, a 20-year depth of 36 mm and h = 33 mm, i = 2,
                    // anteil = 0.5, t = 10 · √2 ≈ 14.1 years and SRINumeric = 3.5.
                    var t = Math.Exp(Math.Log(WiederkehrzeitGrenzen[i]) + anteil * (Math.Log(WiederkehrzeitGrenzen[i + 1]) - Math.Log(WiederkehrzeitGrenzen[i])));
                    SRINumeric = i + 1 + anteil;
                    WiederkehrzeitStr = string.Format(Kultur, "{0:0.#} a", t);
                }
                else
                {
                    // Here h is at least h100, so vielfaches is at least 1 and the bound 1.0
                    // always matches; 1.5 × h100 gives i = 2, anteil = 0.1 / 0.3 ≈ 0.33 and
                    // SRINumeric ≈ 9.33.
                    var vielfaches = h / h100;
                    var i = Enumerable.Range(0, VielfachesGrenzen.Length).Last(k => vielfaches >= VielfachesGrenzen[k]);
                    // Klasse 12 ist nach oben offen und hat keinen Nachkommateil.
                    var anteil = i == VielfachesGrenzen.Length - 1 ? 0 : (vielfaches - VielfachesGrenzen[i]) / (VielfachesGrenzen[i + 1] - VielfachesGrenzen[i]);
                    SRINumeric = 7 + i + anteil;
                    WiederkehrzeitStr = string.Format(Kultur, "> 100 a ({0:0.00} × hN(100 a))", vielfaches);
                }
                // The label truncates the index, so 9.33 shows as "9"; below the 1-year depth
                // SRINumeric is null and the text label stays.
                if (SRINumeric.HasValue)
                    SRI = ((int)SRINumeric.Value).ToString(Kultur);
            }
            // Raised even when nothing was computed, so that bound views clear their values.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SRINumeric)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SRI)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WiederkehrzeitStr)));
        }
    }
}
