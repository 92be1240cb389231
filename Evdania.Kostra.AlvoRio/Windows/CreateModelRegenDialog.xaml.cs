/*
 * Asks for the date and time at which a generated rain series starts, and accepts only a time of
 * day that falls on a multiple of the interval width. The constructor shows the file and interval
 * and preselects today. OK validates the input and, on success, sets StartTime before DialogResult
 * closes the dialog.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Fragt den Beginn der Regenreihe ab; die Uhrzeit muss auf dem Raster der Intervallbreite liegen.
    /// </summary>
    public partial class CreateModelRegenDialog : Window
    {
        private readonly int _intervallbreite;

        public CreateModelRegenDialog(int intervallbreite, string datei)
        {
            InitializeComponent();
            _intervallbreite = intervallbreite;
            txtDatei.Text = datei;
            txtIntervall.Text = $"Intervallbreite {intervallbreite} min";
            dpDatum.SelectedDate = DateTime.Today;
        }

        public DateTime StartTime { get; private set; }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // The exact pattern needs two digits for hours and minutes, so 09:05 passes and 9:05
            // fails. The backslash escapes the colon for TimeSpan formats.
            if (dpDatum.SelectedDate == null || !TimeSpan.TryParseExact(txtUhrzeit.Text, @"hh\:mm", CultureInfo.InvariantCulture, out var uhrzeit))
            {
                txtFehler.Text = "Bitte geben Sie Datum und Uhrzeit (HH:MM) ein.";
                return;
            }
            // Example with width 15: 09:45 is 585 minutes and 585 % 15 = 0, so it is accepted;
            // 09:50 is 590 with remainder 5, so it is rejected. A width of zero makes this modulo
            // throw.
            if ((int)uhrzeit.TotalMinutes % _intervallbreite != 0)
            {
                txtFehler.Text = $"Die Uhrzeit muss ein Vielfaches von {_intervallbreite} Minuten sein.";
                return;
            }
            // Date drops any time part of the picked day before the parsed time of day is added.
            StartTime = dpDatum.SelectedDate.Value.Date + uhrzeit;
            DialogResult = true;
        }
    }
}
