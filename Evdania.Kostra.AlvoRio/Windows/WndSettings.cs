/*
 * Settings dialog that edits the application's settings object directly: XAML bindings work on it
 * through the DataContext, and the handlers change its list of table schemas and its single
 * rain-model schema. Each schema holds duration steps in minutes and return periods in years.
 * After every change, UpdateListen rebuilds the list views from the model, and each list item
 * carries its model value in Tag for the delete handlers. OK saves and closes. Cancel reloads the
 * last saved state, and the constructor saves on opening so that this state exists. Binding
 * validation errors are counted to enable or disable OK, and native window styles add a title-bar
 * help button.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Kostra.AlvoRio.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    ///   Interaction logic for WndSettings.xaml
    /// </summary>
    public partial class WndSettings : Window
    {
        /// <summary>
        /// Schema shown in the combo box and edited by the table-schema buttons. It is null when no
        /// schema exists and right after a deletion, so handlers that edit it return early on null.
        /// </summary>
        private Tabellenschema m_CurrSchema;
        /// <summary>
        /// The same object as the SchemaModellregen setting, so edits change the setting directly.
        /// The rain-model handlers do not check it for null; they rely on the constructor having
        /// assigned it.
        /// </summary>
        private TabellenschemaModellregen m_SchemaModellregen;
        public ObservableCollection<double> DauerStufen { get; set; }
        public ObservableCollection<int> Wiederkehrzeiten { get; set; }

        public WndSettings()
        {
            InitializeComponent();

            // Validation.Error events from descendant bindings bubble up to the window and feed
            // the counter in OnErrorEvent, which decides whether OK can be clicked.
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnErrorEvent));

            // Saving before any edit makes the state at opening the last saved state, which is
            // what Reload in btAbbrechen_Click returns to.
            SaveValues();
            
            // Later code reads Count and calls Add and Remove on this list without null checks, so
            // it must exist from here on.
            if (Properties.Settings.Default.Schemata == null)
            {
                Properties.Settings.Default.Schemata = new List<Tabellenschema>();
            }

            // The default rain-model schema is created only when no saved one exists.
            if (Properties.Settings.Default.SchemaModellregen == null)
            {
                Properties.Settings.Default.SchemaModellregen = TabellenschemaModellregen.CreateDefault();
            }

            EnableSchemaButtons();

            DataContext = Properties.Settings.Default;

            // With an empty list m_CurrSchema stays null, and the table-schema lists stay empty.
            if (Properties.Settings.Default.Schemata.Count > 0)
            {
                m_CurrSchema = Properties.Settings.Default.Schemata[0];
            }

            m_SchemaModellregen = Properties.Settings.Default.SchemaModellregen;


            // The combo box must be filled before an item can be selected in it. Passing true to
            // SetCurrentSchemaInCombobox detaches SelectionChanged while selecting, so no second
            // refresh runs.
            UpdateListen(true);
            SetCurrentSchemaInCombobox(true);

            lbAllgemein.IsSelected = true;
        }

        /// <summary>
        /// Number of bindings currently in error: each Added increments it and each Removed
        /// decrements it.
        /// </summary>
        private int errorCount;

        private void OnErrorEvent(object sender, RoutedEventArgs e)
        {
            // The handler is registered only for Validation.ErrorEvent, so any other argument type
            // is treated as an error.
            var args = e as ValidationErrorEventArgs;
            if (args == null)
            {
                throw new Exception("Unexpected event args");
            }
            switch (args.Action)
            {
                case ValidationErrorEventAction.Added:
                    errorCount++;
                    break;
                case ValidationErrorEventAction.Removed:
                    errorCount--;
                    break;
                default:
                    throw new Exception("Unknown action");

            }
            // Example: two invalid fields give 2, fixing one gives 1, and OK stays disabled until
            // both are fixed and the count is back to 0.
            if (errorCount == 0)
            {
                btOK.IsEnabled = true;
            }
            else
            {
                btOK.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns true after a successful save. On failure it logs the exception, shows its
        /// message and returns false, so callers such as OK keep the dialog open.
        /// </summary>
        private bool SaveValues()
        {
            try
            {
                Properties.Settings.Default.Save();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                MessageBox.Show(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// The dialog closes only when saving succeeded; after a failure the user can still correct
        /// or cancel.
        /// </summary>
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            if (SaveValues())
            {
                Close();
            }
        }

        private void btDefault_Click(object sender, RoutedEventArgs e)
        {
            var msgBoxResult = MessageBox.Show("Alle Einstellungen werden " +
                                               "auf die Standardwerte zurückgesetzt. Wollen Sie wirklich fortfahren?",
                "Warnung", MessageBoxButton.YesNo);

            // The box offers only Yes and No, so any answer other than No resets.
            if (msgBoxResult == MessageBoxResult.No)
            {
                return;
            }
            Properties.Settings.Default.RestoreDefault();
        }

        /// <summary>
        /// Replaces all duration steps of the current schema with the default set. Clearing first
        /// ensures no custom step survives.
        /// </summary>
        private void cmdDefaultDauerstufen_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrSchema == null) return;

            var msgBoxResult =
                MessageBox.Show(
                    "Benutzerdefinierte Dauerstufen werden gelöscht und die Standarddauerstufen " +
                    "wiederhergestellt. Wollen Sie fortfahren?", "Warnung", MessageBoxButton.YesNo);
            if (msgBoxResult == MessageBoxResult.No) return;

            m_CurrSchema.Dauerstufen.Clear();
            m_CurrSchema.AddDauerstufen(Libs.KOSTRA2020.Core.Dauer.DEFAULT_DAUERSTUFEN_41);

            // The set of schemas is unchanged, so the combo box is not rebuilt.
            UpdateListen();

        }

        /// <summary>
        /// Rain-model counterpart. There is no null check because the constructor always assigns
        /// the rain-model schema.
        /// </summary>
        private void cmdDefaultDauerstufenModellregen_Click(object sender, RoutedEventArgs e)
        {

            var msgBoxResult =
                MessageBox.Show(
                    "Benutzerdefinierte Dauerstufen werden gelöscht und die Standarddauerstufen " +
                    "wiederhergestellt. Wollen Sie fortfahren?", "Warnung", MessageBoxButton.YesNo);
            if (msgBoxResult == MessageBoxResult.No) return;

            m_SchemaModellregen.Dauerstufen.Clear();
            m_SchemaModellregen.AddDauerstufen(TabellenschemaModellregen.DefaultDauerstufenModellregen);

            UpdateListen();

        }

        /// <summary>
        /// Upper limit of return periods per table schema. Only cmdNeuJahr_Click checks it; the
        /// rain-model add has no such limit.
        /// </summary>
        private const int MAX_COUNT_WKZ = 16;

        private void cmdDefaultWKZ_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrSchema == null) return;

            var msgBoxResult =
                MessageBox.Show(
                    "Benutzerdefinierte Wiederkehrzeiten werden gelöscht und die Standardwiederkehrzeiten" +
                    " wiederhergestellt. Wollen Sie fortfahren?", "Warnung", MessageBoxButton.YesNo);
            if (msgBoxResult == MessageBoxResult.No) return;

            // The whole array is replaced by the years of the defaults, rather than clearing and
            // appending.
            m_CurrSchema.Wiederkehrzeiten =
                Libs.KOSTRA2020.Core.Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41.Select(wkz => wkz.Jahre).ToArray();

            UpdateListen();

        }

        private void cmdDefaultWKZModellregen_Click(object sender, RoutedEventArgs e)
        {
            var msgBoxResult =
                MessageBox.Show(
                    "Benutzerdefinierte Wiederkehrzeiten werden gelöscht und die Standardwiederkehrzeiten" +
                    " wiederhergestellt. Wollen Sie fortfahren?", "Warnung", MessageBoxButton.YesNo);
            if (msgBoxResult == MessageBoxResult.No) return;


            m_SchemaModellregen.Wiederkehrzeiten =
                TabellenschemaModellregen.DefaultWiederkehrzeitenModellregen.Select(wkz => wkz.Jahre).ToArray();

            UpdateListen();

        }

        /// <summary>
        /// Reload returns every setting to its last saved state. Usually that is the state at
        /// opening, but deleting a schema or revoking consent saves immediately, and those changes
        /// survive Cancel.
        /// </summary>
        private void btAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.ReloadingSettings = true;
            Properties.Settings.Default.Reload();
            Properties.Settings.Default.ReloadingSettings = false;
            Close();
        }

        /// <summary>
        /// Deletion is saved at once, together with any other pending edits. m_CurrSchema is then
        /// cleared, so SetCurrentSchemaInCombobox falls back to the first remaining schema.
        /// </summary>
        private void cmdDelSchema_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrSchema == null) return;

            if (MessageBox.Show("Wollen Sie das aktuelle Tabellenchema wirklich löschen?", "Frage",
                MessageBoxButton.YesNo) == MessageBoxResult.No) return;

            Properties.Settings.Default.Schemata.Remove(m_CurrSchema);
            Properties.Settings.Default.Save();
            m_CurrSchema = null;
            UpdateListen(true);
            // With false the SelectionChanged handler stays attached, so selecting the fallback
            // schema runs cmbTabellenSchema_SelectionChanged. That sets m_CurrSchema and refills
            // the lists; with no schemas left nothing is selected.
            SetCurrentSchemaInCombobox(false);

            EnableSchemaButtons();
        }

        private void cmdNeuSchema_Click(object sender, RoutedEventArgs e)
        {
            // Returns an error text, or null when the name is acceptable. Names equal to an
            // existing schema or to "Standard" are rejected, ignoring case, as are empty names.
            string validator(WndName w)
            {
                string value = w.Value;
                if (Properties.Settings.Default.Schemata == null)
                {
                    return null;
                }

                // The comparison ignores case, so "standard" and "STANDARD" are rejected too.
                // Because the duplicate test runs first, an empty name is reported as a duplicate
                // if a schema with an empty name exists.
                if (Properties.Settings.Default.Schemata.Where(ts => String.Compare(value, ts.Name, true) == 0).Count() >
                    0 ||
                    String.Compare(value, "Standard", true) == 0)
                {
                    return "Es existiert bereits ein Schema mit diesem Namen.";
                }

                if (value.Length < 1)
                {
                    return "Bitte tragen Sie einen Namen ein!";
                }

                return null;
            }

            var wnd = new WndName("Name", "Neues Schema", validator) { Owner = this };

            if (wnd.ShowDialog() != true) return;

            // The schema is added to the settings list before it is filled; it is the same object,
            // so the filling shows up in the list.
            m_CurrSchema = new Tabellenschema { Name = wnd.txtName.Text, _zeigeHN = true, _zeigeRN = true};

            Properties.Settings.Default.Schemata.Add(m_CurrSchema);

            // Each default duration becomes a step whose Wert is its length in minutes.
            foreach (var dauer in Libs.KOSTRA2020.Core.Dauer.DEFAULT_DAUERSTUFEN_41)
            {
                m_CurrSchema.Dauerstufen.Add(new Dauerstufe() { Wert = dauer.DauerMinuten });
            }

            m_CurrSchema.AddWiederkehrzeiten(Libs.KOSTRA2020.Core.Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41);

            UpdateListen(true);
            SetCurrentSchemaInCombobox(true);

            EnableSchemaButtons();
        }

        private void cmdEditName_Click(object sender, RoutedEventArgs e)
        {
            string validator(WndName w)
            {
                string value = w.Value;
                if (Properties.Settings.Default.Schemata == null)
                {
                    return null;
                }

                if (Properties.Settings.Default.Schemata.Any(ts => String.Compare(value, ts.Name, true) == 0) ||
                    String.Compare(value, "Standard", true) == 0)
                {
                    return "Es existiert bereits ein Schema mit diesem Namen.";
                }

                if (value.Length < 1)
                {
                    return "Bitte tragen Sie einen Namen ein!";
                }

                return null;
            }

            // The edit button is enabled only while schemas exist (EnableSchemaButtons), and the
            // code relies on m_CurrSchema then being set.
            var wnd = new WndName(m_CurrSchema.Name, "Bearbeite Name", validator) { Owner = this };

            if (wnd.ShowDialog() == true)
            {
                m_CurrSchema.Name = wnd.txtName.Text;
            }

            // The combo box is rebuilt so the changed name is displayed; this also runs when the
            // dialog was cancelled.
            UpdateListen(true);
            SetCurrentSchemaInCombobox(true);
        }

        /// <summary>
        /// Selects m_CurrSchema, or the first schema if none is current, without assigning the
        /// fallback to m_CurrSchema. A true argument detaches the SelectionChanged handler during
        /// the assignment, so no refresh or change of m_CurrSchema follows. A false argument lets
        /// the handler run.
        /// </summary>
        private void SetCurrentSchemaInCombobox(bool withSelChangedEvent = true)
        {
            var schema = m_CurrSchema;
            if (schema == null && Properties.Settings.Default.Schemata.Count > 0)
            {
                schema = Properties.Settings.Default.Schemata[0];
            }

            if (withSelChangedEvent)
            {
                cmbTabellenSchema.SelectionChanged -= cmbTabellenSchema_SelectionChanged;
            }

            // With no schemas, schema is null and the selection is cleared.
            cmbTabellenSchema.SelectedItem = schema;

            if (withSelChangedEvent)
            {
                cmbTabellenSchema.SelectionChanged += cmbTabellenSchema_SelectionChanged;
            }
        }

        private void EnableSchemaButtons()
        {
            // Editing and deleting are possible only when at least one schema exists.
            cmdEditName.IsEnabled = cmdDelSchema.IsEnabled = Properties.Settings.Default.Schemata.Count > 0;
        }

        private void cmbTabellenSchema_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is -1 when nothing is selected, for example after UpdateListen(true)
            // clears the items. m_CurrSchema is then kept unchanged.
            if (cmbTabellenSchema.SelectedIndex <= -1) return;

            // The as cast gives null for an item that is not a Tabellenschema.
            m_CurrSchema = cmbTabellenSchema.Items[cmbTabellenSchema.SelectedIndex] as Tabellenschema;
            UpdateListen();
        }

        /// <summary>
        ///   Fuellt die Listen der Dauerstufen und Wiederkehrzeiten
        /// </summary>
        private void UpdateListen(bool withSchemalist = false)
        {
            // Every list is cleared and refilled from the model, so the views keep no state of
            // their own. Each item stores its Dauer or Wiederkehrzeit object in Tag, and the
            // delete handlers read it back from there. The combo box is rebuilt only when
            // withSchemalist is true.
            lvDauerstufen.Items.Clear();
            lvJaerlichkeiten.Items.Clear();
            lvDauerstufenModellregen.Items.Clear();
            lvJaerlichkeitenModellregen.Items.Clear();

            if (withSchemalist)
            {
                cmbTabellenSchema.Items.Clear();
            }

            if (withSchemalist)
            {
                foreach (var schema in Properties.Settings.Default.Schemata)
                {
                    cmbTabellenSchema.Items.Add(schema);
                }
            }

            if (m_CurrSchema != null)
            {
                foreach (var dauerWert in m_CurrSchema.Dauerstufen)
                {
                    // Stored steps hold plain minute values; Dauer.Create turns each into an
                    // object whose ToString gives the displayed text.
                    Dauer d = Dauer.Create(dauerWert.Wert);
                    var itemDauer = new ListViewItem() { Content = d.ToString(), Tag = d };
                    lvDauerstufen.Items.Add(itemDauer);
                }
                foreach (var wkzWert in m_CurrSchema.Wiederkehrzeiten)
                {
                    Wiederkehrzeit wkz = Wiederkehrzeit.Create(wkzWert);
                    var itemWKZ = new ListViewItem { Content = wkz.ToString(), Tag = wkz };
                    lvJaerlichkeiten.Items.Add(itemWKZ);
                }
            }

            if (m_SchemaModellregen != null)
            {
                foreach (var dauerWert in m_SchemaModellregen.Dauerstufen)
                {
                    Dauer d = Dauer.Create(dauerWert.Wert);
                    var itemDauer = new ListViewItem() { Content = d.ToString(), Tag = d };
                    lvDauerstufenModellregen.Items.Add(itemDauer);
                }
                foreach (var wkzWert in m_SchemaModellregen.Wiederkehrzeiten)
                {
                    Wiederkehrzeit wkz = Wiederkehrzeit.Create(wkzWert);
                    var itemWKZ = new ListViewItem { Content = wkz.ToString(), Tag = wkz };
                    lvJaerlichkeitenModellregen.Items.Add(itemWKZ);
                }
            }

        }

        /// <summary>
        /// Adds one duration step to the current schema, entered in minutes or hours, and keeps the
        /// list sorted ascending.
        /// </summary>
        private void cmdNeuDauer_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrSchema == null)
            {
                MessageBox.Show("Bitte wählen Sie zunächst ein Schema.");
                return;
            }

            string validator(WndName w)
            {

                // Only a decimal point is allowed in CurrentCulture format, so a sign, group
                // separators or whitespace make the parse fail. Negative values therefore never
                // reach the range check.
                var valid = double.TryParse(w.Value,
                    NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out double minuten);

                if (valid == false)
                {
                    return
                        "Bitte geben Sie einen gültigen Wert ein. Gültige Werte sind ganzzahlige Vielfache von einer Minute im Bereich von 5 Minuten bis 7 Tagen.";
                }

                // Minute input must be whole: 7.5 fails here, because 7.5 % 1 is 0.5.
                if (w.DauerUnit == EDauerUnit.Minute && minuten % 1 > 0)
                {
                    return "Bitte geben Sie ein ganzzahliges Vielfaches von einer Minute ein.";
                }

                // Hours may be fractional and are converted before the range check, for example
                // 1.5 h gives 90 min, but they must give whole minutes: 1.01 h (60.6 min) fails.
                // The upper bound 10080 is 7 × 24 × 60.
                if (w.DauerUnit == EDauerUnit.Stunde)
                {
                    minuten *= 60;
                }

                if (minuten % 1 > 0)
                {
                    return "Die Eingabe in Stunden muss ein ganzzahliges Vielfaches von einer Minute ergeben.";
                }

                // Both bounds are inclusive: Dauer.MIN_DAUER and 10080 themselves are accepted.
                if (minuten < Dauer.MIN_DAUER || minuten > 10080)
                {
                    return "Es sind nur Dauerstufen zwischen 5 und 10080 Minuten (7 Tage) zulässig.";
                }

                return null;
            }

            var wnd = new WndName("Wert", "Neue Dauerstufe", validator)
            {
                Owner = this,
                IsUnitVisible = true
            };
            wnd.ShowDialog();

            // Only an explicit true result continues; a closed or cancelled dialog gives false or
            // null.
            if (!wnd.DialogResult.HasValue || !wnd.DialogResult.Value)
            {
                return;
            }

            // The string was already accepted by the validator with the same culture and style, so
            // this parse succeeds and the hour conversion is repeated.
            var value = double.Parse(wnd.Value, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            if (wnd.DauerUnit == EDauerUnit.Stunde)
            {
                value *= 60;
            }

            // A duration already present within 0.01 minutes is ignored without a message. For
            // example, 1 h is ignored when 60 min exists.
            if (m_CurrSchema.Dauerstufen.Exists(dauer => Math.Abs(dauer.Wert - value) < 0.01))
            {
                return;
            }

            // FindLastIndex finds the last step smaller than the new one, and the new step is
            // inserted right after it. Example: steps 5, 10, 60 and value 30 give index 1, then 2,
            // giving 5, 10, 30, 60. If no step is smaller, -1 + 1 puts it first. The int cast
            // loses nothing, because the validator ensured whole minutes.
            var indexOfFirstZero = m_CurrSchema.Dauerstufen.FindLastIndex(wkz => wkz.Wert < value) + 1;
            m_CurrSchema.Dauerstufen.Insert(indexOfFirstZero, new Dauerstufe() { Wert = (int)value });

            UpdateListen();
        }

        /// <summary>
        /// Rain-model counterpart of cmdNeuDauer_Click that requires multiples of 5 minutes: 0.25 h
        /// gives 15 min and is accepted, while 0.1 h gives 6 min and is rejected.
        /// </summary>
        private void cmdNeuDauerModellregen_Click(object sender, RoutedEventArgs e)
        {

            string validator(WndName w)
            {

                var valid = double.TryParse(w.Value,
                    NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out double minuten);

                if (valid == false)
                {
                    return
                        "Bitte geben Sie einen gültigen Wert ein. Gültige Werte sind ganzzahlige Vielfache von 5 Minuten im Bereich von 5 Minuten bis 7 Tagen.";
                }

                // 12 fails with remainder 2 and 15 passes. Fractions fail as well, for example 7.5
                // % 5 is 2.5.
                if (w.DauerUnit == EDauerUnit.Minute && minuten % 5 > 0)
                {
                    return "Bitte geben Sie ein ganzzahliges Vielfaches von 5 Minuten ein.";
                }

                if (w.DauerUnit == EDauerUnit.Stunde)
                {
                    minuten *= 60;
                }

                if (minuten % 5 > 0)
                {
                    return "Die Eingabe in Stunden muss ein ganzzahliges Vielfaches von 5 Minuten ergeben.";
                }

                if (minuten < Dauer.MIN_DAUER || minuten > 10080)
                {
                    return "Es sind nur Dauerstufen zwischen 5 und 10080 Minuten (7 Tage) zulässig.";
                }

                return null;
            }

            var wnd = new WndName("Wert", "Neue Dauerstufe", validator)
            {
                Owner = this,
                IsUnitVisible = true
            };
            wnd.ShowDialog();

            if (!wnd.DialogResult.HasValue || !wnd.DialogResult.Value)
            {
                return;
            }

            var value = double.Parse(wnd.Value, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture);
            if (wnd.DauerUnit == EDauerUnit.Stunde)
            {
                value *= 60;
            }

            if (m_SchemaModellregen.Dauerstufen.Exists(dauer => Math.Abs(dauer.Wert - value) < 0.01))
            {
                return;
            }

            var indexOfFirstZero = m_SchemaModellregen.Dauerstufen.FindLastIndex(wkz => wkz.Wert < value) + 1;
            m_SchemaModellregen.Dauerstufen.Insert(indexOfFirstZero, new Dauerstufe() { Wert = (int)value });

            UpdateListen();
        }

        private void cmdNeuJahr_Click(object sender, RoutedEventArgs e)
        {

            // The whole input must match the pattern; because the first match must be as long as
            // the input, it must cover every character. Example: "2.3333" matches only "2.333" (5
            // of 6 characters) and is rejected. An empty input has a zero-length result and passes
            // here, then fails the parse below.
            string Validator(WndName w)
            {
                var eingabe = w.Value;
                var regExp = new Regex(@"\d+((\.|,)\d{1,3})?");
                if (regExp.Match(eingabe).Length != eingabe.Length)
                {
                    return "Es sind maximal drei Nachkommastellen zulässig.";
                }

                // Comma and point are both accepted whatever the culture: the comma is replaced
                // and the text is parsed invariantly. Example: "2,5" becomes 2.5.
                eingabe = eingabe.Replace(",", ".");
                if (!double.TryParse(eingabe, NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out double dValue))
                {
                    return "Die Eingabe ist ungültig.";
                }

                // Years from 1 to 100 inclusive are accepted.
                if (dValue < 1 || dValue > 100)
                {
                    return "Es sind nur Jährlichkeiten zwischen einem und 100 Jahren zulässig.";
                }

                return null;
            }

            if (m_CurrSchema == null)
            {
                MessageBox.Show("Bitte wählen Sie zunächst ein Schema.");
                return;
            }

            // The limit is checked before the dialog opens, so no input is asked for when the
            // schema is already full.
            if (m_CurrSchema.Wiederkehrzeiten.Count() >= MAX_COUNT_WKZ)
            {
                MessageBox.Show(string.Format(
                    "Die maximale Anzahl von {0} Wiederkehrzeiten ist erreicht.{1}Es müssen erst Wiederkehrzeiten gelöscht werden",
                    MAX_COUNT_WKZ, Environment.NewLine));
                return;
            }

            var wnd = new WndName("Wert", "Neue Wiederkehrzeit", Validator) {Owner = this};
            wnd.ShowDialog();

            if (!wnd.DialogResult.HasValue || !wnd.DialogResult.Value)
            {
                return;
            }

            // Same normalisation as in the validator, so the accepted text parses. An existing
            // value that compares exactly equal is ignored without a message.
            var value = double.Parse(wnd.Value.Replace(",", "."), CultureInfo.InvariantCulture);
            if (m_CurrSchema.Wiederkehrzeiten.Contains(value))
            {
                return;
            }

            // The existing years plus the new one are turned into Wiederkehrzeit objects and
            // sorted. The complete sorted list is then handed to the schema.
            var newList = new List<Wiederkehrzeit>();
            newList.AddRange(m_CurrSchema.Wiederkehrzeiten.Select(Wiederkehrzeit.Create));
            newList.Add(Wiederkehrzeit.Create(value));
            newList.Sort();
            m_CurrSchema.AddWiederkehrzeiten(newList);

            UpdateListen();
        }

        /// <summary>
        /// Rain-model counterpart of cmdNeuJahr_Click, with neither a limit on the count nor a
        /// check for a current schema.
        /// </summary>
        private void cmdNeuJahrModellregen_Click(object sender, RoutedEventArgs e)
        {

            string Validator(WndName w)
            {
                var eingabe = w.Value;
                var regExp = new Regex(@"\d+((\.|,)\d{1,3})?");
                if (regExp.Match(eingabe).Length != eingabe.Length)
                {
                    return "Es sind maximal drei Nachkommastellen zulässig.";
                }

                eingabe = eingabe.Replace(",", ".");
                if (!double.TryParse(eingabe, NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out double dValue))
                {
                    return "Die Eingabe ist ungültig.";
                }

                if (dValue < 1 || dValue > 100)
                {
                    return "Es sind nur Jährlichkeiten zwischen einem und 100 Jahren zulässig.";
                }

                return null;
            }

            var wnd = new WndName("Wert", "Neue Wiederkehrzeit", Validator) { Owner = this };
            wnd.ShowDialog();

            if (!wnd.DialogResult.HasValue || !wnd.DialogResult.Value)
            {
                return;
            }

            var value = double.Parse(wnd.Value.Replace(",", "."), CultureInfo.InvariantCulture);
            if (m_SchemaModellregen.Wiederkehrzeiten.Contains(value))
            {
                return;
            }

            var newList = new List<Wiederkehrzeit>();
            newList.AddRange(m_SchemaModellregen.Wiederkehrzeiten.Select(Wiederkehrzeit.Create));
            newList.Add(Wiederkehrzeit.Create(value));
            newList.Sort();
            m_SchemaModellregen.AddWiederkehrzeiten(newList);

            UpdateListen();
        }

        private void cmdLoeschenDauer_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrSchema == null)
            {
                MessageBox.Show("Bitte wählen Sie zunächst ein Schema.");
                return;
            }

            var selectedItems = lvDauerstufen.SelectedItems;
            // At least one step must remain. Example: with 3 steps and 3 selected, 3 - 3 = 0, so
            // nothing is deleted.
            if (m_CurrSchema.Dauerstufen.Count - selectedItems.Count < 1)
            {
                MessageBox.Show(
                    "Es muss mindestens eine Dauerstufe definiert sein.");
                return;
            }

            // Only the model list is changed inside the loop, not the ListView, so its
            // SelectedItems stays stable until UpdateListen runs afterwards.
            foreach (var ditem in selectedItems)
            {
                if (ditem == null) continue;

                // UpdateListen creates ListViewItem objects, which derive from ListBoxItem, so
                // this cast yields the item and its Tag.
                var item = ditem as ListBoxItem;
                var itemInhalt = item.Tag;
                {
                    if (itemInhalt is Dauer dauer)
                    {
                        var stufe =
                            m_CurrSchema.Dauerstufen.First(dauerstufe => dauerstufe.Wert == dauer.DauerMinuten);

                        m_CurrSchema.Dauerstufen.Remove(stufe);
                    }
                }
            }

            UpdateListen();
        }

        private void cmdLoeschenDauerModellregen_Click(object sender, RoutedEventArgs e)
        {
            // Rain-model counterpart of cmdLoeschenDauer_Click. It uses the same minimum of one
            // remaining step, but casts Tag directly to Dauer.
            var selectedItems = lvDauerstufenModellregen.SelectedItems;
            if (m_SchemaModellregen.Dauerstufen.Count - selectedItems.Count < 1)
            {
                MessageBox.Show(
                    "Es muss mindestens eine Dauerstufe definiert sein.");
                return;
            }

            foreach (var ditem in selectedItems)
            {

                if (ditem == null) continue;

                var item = ditem as ListBoxItem;
                var dauer = (Dauer)item.Tag;
                var stufe =
                    m_SchemaModellregen.Dauerstufen.First(dauerstufe => dauerstufe.Wert == dauer.DauerMinuten);

                m_SchemaModellregen.Dauerstufen.Remove(stufe);
            }

            UpdateListen();
        }

        private void cmdLoeschenJahr_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrSchema == null)
            {
                MessageBox.Show("Bitte wählen Sie zunächst ein Schema.");
                return;
            }

            var selectedItems = lvJaerlichkeiten.SelectedItems;

            // At least one return period must remain, checked the same way as for duration steps.
            if (m_CurrSchema.Wiederkehrzeiten.Count() - selectedItems.Count < 1)
            {
                MessageBox.Show(
                    "Es muß mindestens eine Wiederkehrzeit definiert sein.");
                return;
            }

            // The return periods are replaced as a whole array, so removals happen on a list copy
            // that is then assigned back. Each List.Remove drops only the first equal value.
            var temp = new List<double>();
            temp.AddRange(m_CurrSchema.Wiederkehrzeiten);
            for (var i = 0; i < selectedItems.Count; i++)
            {
                var item = selectedItems[i];
                if (item != null)
                {
                    var lbItem = item as ListBoxItem;
                    {
                        if (lbItem != null)
                        {
                            if (lbItem.Tag is Wiederkehrzeit @in)
                            {
                                temp.Remove(@in.Jahre);
                            }
                        }
                    }
                }
            }

            m_CurrSchema.Wiederkehrzeiten = temp.ToArray();

            UpdateListen();
        }

        private void cmdLoeschenJahrModellregen_Click(object sender, RoutedEventArgs e)
        {
            // Rain-model counterpart of cmdLoeschenJahr_Click, with a direct cast of Tag to
            // Wiederkehrzeit.
            var selectedItems = lvJaerlichkeitenModellregen.SelectedItems;

            if (m_SchemaModellregen.Wiederkehrzeiten.Count() - selectedItems.Count < 1)
            {
                MessageBox.Show(
                    "Es muß mindestens eine Wiederkehrzeit definiert sein.");
                return;
            }

            var temp = new List<double>();
            temp.AddRange(m_SchemaModellregen.Wiederkehrzeiten);
            for (var i = 0; i < selectedItems.Count; i++)
            {
                var item = selectedItems[i];

                if (item != null)
                {
                    Wiederkehrzeit @in = (Wiederkehrzeit)(item as ListBoxItem).Tag;
                    temp.Remove(@in.Jahre);
                }
            }

            m_SchemaModellregen.Wiederkehrzeiten = temp.ToArray();

            UpdateListen();
        }

        private void btHilfe_Click(object sender, RoutedEventArgs e)
        {
            Help.Instance.ShowHelp(HelpIds.EintellungenDialog);
        }

        private void ListBoxItem_Selected(object sender, RoutedEventArgs e) { }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each entry of the navigation list carries the name of its panel as a string Tag. The
            // matching panel is made visible and the others Hidden, so they still reserve layout
            // space. A Tag with no case leaves all panels as they are.
            var lbItem = ((sender as ListBox).SelectedItem as ListBoxItem).Tag as string;
            if (lbItem != null)
            {
                switch (lbItem)
                {
                    case "panelAllgemein":
                        panelAllgemein.Visibility = Visibility.Visible;
                        panelTabellenschema.Visibility = Visibility.Hidden;
                        panelBericht.Visibility = Visibility.Hidden;
                        panelDIN.Visibility = Visibility.Hidden;
                        panelOnlinedienste.Visibility = Visibility.Hidden;
                        panelModellregen.Visibility = Visibility.Hidden;
                        panelSRI.Visibility = Visibility.Hidden;
                        break;
                    case "panelTabellenschema":
                        panelAllgemein.Visibility = Visibility.Hidden;
                        panelTabellenschema.Visibility = Visibility.Visible;
                        panelBericht.Visibility = Visibility.Hidden;
                        panelDIN.Visibility = Visibility.Hidden;
                        panelOnlinedienste.Visibility = Visibility.Hidden;
                        panelModellregen.Visibility = Visibility.Hidden;
                        panelSRI.Visibility = Visibility.Hidden;
                        break;
                    case "panelBericht":
                        panelAllgemein.Visibility = Visibility.Hidden;
                        panelTabellenschema.Visibility = Visibility.Hidden;
                        panelBericht.Visibility = Visibility.Visible;
                        panelDIN.Visibility = Visibility.Hidden;
                        panelOnlinedienste.Visibility = Visibility.Hidden;
                        panelModellregen.Visibility = Visibility.Hidden;
                        panelSRI.Visibility = Visibility.Hidden;
                        break;
                    case "panelDIN":
                        panelAllgemein.Visibility = Visibility.Hidden;
                        panelTabellenschema.Visibility = Visibility.Hidden;
                        panelBericht.Visibility = Visibility.Hidden;
                        panelDIN.Visibility = Visibility.Visible;
                        panelOnlinedienste.Visibility = Visibility.Hidden;
                        panelModellregen.Visibility = Visibility.Hidden;
                        panelSRI.Visibility = Visibility.Hidden;
                        break;
                    case "panelModellregenschema":
                        panelAllgemein.Visibility = Visibility.Hidden;
                        panelTabellenschema.Visibility = Visibility.Hidden;
                        panelBericht.Visibility = Visibility.Hidden;
                        panelDIN.Visibility = Visibility.Hidden;
                        panelOnlinedienste.Visibility = Visibility.Hidden;
                        panelModellregen.Visibility = Visibility.Hidden;
                        panelSRI.Visibility = Visibility.Hidden;
                        break;
                    case "panelOnlinedienste":
                        panelAllgemein.Visibility = Visibility.Hidden;
                        panelTabellenschema.Visibility = Visibility.Hidden;
                        panelBericht.Visibility = Visibility.Hidden;
                        panelDIN.Visibility = Visibility.Hidden;
                        panelOnlinedienste.Visibility = Visibility.Visible;
                        panelModellregen.Visibility = Visibility.Hidden;
                        panelSRI.Visibility = Visibility.Hidden;
                        break;
                    case "panelModellregen":
                        panelAllgemein.Visibility = Visibility.Hidden;
                        panelTabellenschema.Visibility = Visibility.Hidden;
                        panelBericht.Visibility = Visibility.Hidden;
                        panelDIN.Visibility = Visibility.Hidden;
                        panelOnlinedienste.Visibility = Visibility.Hidden;
                        panelModellregen.Visibility = Visibility.Visible;
                        panelSRI.Visibility = Visibility.Hidden;
                        break;
                    case "panelSRI":
                        panelAllgemein.Visibility = Visibility.Hidden;
                        panelTabellenschema.Visibility = Visibility.Hidden;
                        panelBericht.Visibility = Visibility.Hidden;
                        panelDIN.Visibility = Visibility.Hidden;
                        panelOnlinedienste.Visibility = Visibility.Hidden;
                        panelModellregen.Visibility = Visibility.Hidden;
                        panelSRI.Visibility = Visibility.Visible;
                        break;

                }
            }
        }

        /// <summary>
        /// Native style bits. The extended context-help bit puts a question-mark button in the
        /// title bar, which Windows shows only when the window has no minimize or maximize box.
        /// </summary>
        private const uint WS_EX_CONTEXTHELP = 0x00000400;
        private const uint WS_MINIMIZEBOX = 0x00020000;
        private const uint WS_MAXIMIZEBOX = 0x00010000;

        /// <summary>
        /// Indices passed to GetWindowLong and SetWindowLong to read or write the normal and the
        /// extended style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;

        /// <summary>
        /// SetWindowPos flags: keep size, position and z-order, and only redraw the frame with the
        /// new styles.
        /// </summary>
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, uint newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height,
            uint flags);

        /// <summary>
        /// OnSourceInitialized is the first point where the window has a native handle, so the
        /// styles can be changed here before the window is shown.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Get window handle for further native calls
            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            // Change the window's style to show a help button.
            uint style = GetWindowLong(hwnd, GWL_STYLE);
            // Removing both boxes is what allows the context-help button set below to appear.
            style &= ~(WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
            SetWindowLong(hwnd, GWL_STYLE, style);

            uint exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            exStyle |= WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle);


            // Update the window's non-client area to reflect the changes
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);

            // Attach a WndProc hook
            HwndSource src = (HwndSource)PresentationSource.FromVisual(this);
            // From now on HelpHook sees every message sent to this window.
            src.AddHook(HelpHook);
        }

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CONTEXTHELP = 0xF180;

        /// <summary>
        /// Clicking the question-mark button sends WM_SYSCOMMAND with SC_CONTEXTHELP. The system
        /// uses the low four bits of wParam internally, hence the 0xFFF0 mask. Setting handled to
        /// true skips the default help mode with its question-mark cursor and opens the help page
        /// instead. All other messages pass through unhandled.
        /// </summary>
        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSCOMMAND && ((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
            {
                // Start context-sensitive help 
                btHilfe_Click(null, null);
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void cmdLetzteOrte_Click(object sender, RoutedEventArgs e)
        {
            // Like the bound edits, this becomes permanent only when OK saves, and Cancel's reload
            // restores the previous list.
            Properties.Settings.Default.LetzteEntityIds = new List<int>();
        }

        /// <summary>
        /// Saved immediately, together with any other pending edits, so Cancel does not undo the
        /// revocation.
        /// </summary>
        private void cmdEinwilligungWiderrufen(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.DSGVOEingewilligt = false;
            Properties.Settings.Default.Save();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 opens the same help page as the help button and the title-bar question mark.
            switch (e.Key)
            {
                case Key.F1:
                    btHilfe_Click(null, null);
                    break;
            }
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog. Only OK stores the path, and like other edits it
        /// is persisted by the dialog's OK and undone by Cancel.
        /// </summary>
        private void BtnDurchsuchenExportPfad_OnClick(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.ShowNewFolderButton = true;

            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            Properties.Settings.Default.ExportPfad = dlg.SelectedPath;
        }
    }
}
