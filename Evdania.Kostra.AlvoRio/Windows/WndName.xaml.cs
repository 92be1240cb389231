/*
 * Text input dialog whose OK button passes the window itself to a check supplied by the caller. A
 * null result closes the dialog with true; any other string is shown as the error and keeps the
 * dialog open. An optional unit box chooses minutes or hours for durations.
 */
using System;
using System.Windows;
using Evdania.Libs.KOSTRA2020.Core.Enums;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Fragt einen Namen oder Wert ab; OK schließt nur, wenn der Prüfer keinen Fehlertext liefert.
    /// </summary>
    public partial class WndName : Window
    {
        private readonly Func<WndName, string> _validator;

        public WndName(string value, string title, Func<WndName, string> validator)
        {
            InitializeComponent();
            txtName.Text = value;
            Title = title;
            _validator = validator;
        }

        public string Value => txtName.Text;

        /// <summary>
        /// Einheit einer eingegebenen Dauer
        /// </summary>
        public EDauerUnit DauerUnit => cmbUnit.SelectedIndex == 1 ? EDauerUnit.Stunde : EDauerUnit.Minute;

        /// <summary>
        /// Collapsed rather than Hidden, so the hidden unit box takes no layout space.
        /// </summary>
        public bool IsUnitVisible
        {
            get => cmbUnit.Visibility == Visibility.Visible;
            set => cmbUnit.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // Without a validator, fehler is null and OK always accepts. An empty string from the
            // validator still counts as an error: it blocks closing but shows no text.
            var fehler = _validator?.Invoke(this);
            txtFehler.Text = fehler ?? string.Empty;
            if (fehler == null)
                DialogResult = true;
        }
    }
}
