using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.ImportExport.Adapters
{
    /// <summary>
    /// Der Regenschreiber (die Station) einer Regenreihe
    /// </summary>
    public class RegenschreiberAdapter
    {
        public string Kommentar { get; set; }
        public string Name { get; set; }
        public string Station { get; set; }

        /// <summary>
        /// Gauß-Krüger-Rechtswert
        /// </summary>
        public double XKoordinate { get; set; }

        /// <summary>
        /// Gauß-Krüger-Hochwert
        /// </summary>
        public double YKoordinate { get; set; }
    }

    /// <summary>
    /// Eine Regenreihe: Beginn jedes Intervalls mit seiner Niederschlagshöhe in mm
    /// </summary>
    public class RegenreiheAdapter
    {
        public string Kommentar { get; set; }
        public string Station { get; set; }
        public List<EvdaniaKeyValuePair<DateTime, double?>> Niederschlag { get; set; } = new List<EvdaniaKeyValuePair<DateTime, double?>>();

        /// <summary>
        /// Breite der Intervalle in Minuten
        /// </summary>
        public int Intervallbreite { get; set; }
    }
}

namespace Evdania.ImportExport.MD
{
    using Evdania.ImportExport.Adapters;

    /// <summary>
    /// Schreibt eine Regenreihe als Textdatei (.dat oder .reg): Kommentarzeilen mit "#", die Kopfdaten des
    /// Regenschreibers und der Reihe als "Schlüssel: Wert", dann je Intervall zwischen Beginn und Ende eine
    /// Zeile "TT.MM.JJJJ HH:MM;Höhe [mm]". Intervalle ohne Wert werden mit 0 geschrieben.
    /// </summary>
    public class ExportRegenMdCore
    {
        private static readonly CultureInfo Kultur = CultureInfo.InvariantCulture;

        private readonly RegenschreiberAdapter _schreiber;
        private readonly RegenreiheAdapter _reihe;
        private readonly DateTime _beginn;
        private readonly DateTime _ende;
        private readonly string _datei;

        public ExportRegenMdCore(RegenschreiberAdapter schreiber, RegenreiheAdapter reihe, DateTime beginn, DateTime ende, string datei)
        {
            _schreiber = schreiber;
            _reihe = reihe;
            _beginn = beginn;
            _ende = ende;
            _datei = datei;
        }

        public void WriteFile()
        {
            if (_reihe.Intervallbreite <= 0)
                throw new InvalidOperationException("Die Intervallbreite der Regenreihe muss größer als 0 sein.");

            var text = new StringBuilder();
            foreach (var zeile in Zeilen(_schreiber.Kommentar).Concat(Zeilen(_reihe.Kommentar)).Distinct())
                text.AppendLine("# " + zeile);
            text.AppendLine("Name: " + _schreiber.Name);
            text.AppendLine("Station: " + (_reihe.Station ?? _schreiber.Station));
            text.AppendLine(string.Format(Kultur, "Rechtswert: {0:0.00}", _schreiber.XKoordinate));
            text.AppendLine(string.Format(Kultur, "Hochwert: {0:0.00}", _schreiber.YKoordinate));
            text.AppendLine("Intervallbreite [min]: " + _reihe.Intervallbreite);
            text.AppendLine("Beginn: " + _beginn.ToString("dd.MM.yyyy HH:mm", Kultur));
            text.AppendLine("Ende: " + _ende.ToString("dd.MM.yyyy HH:mm", Kultur));

            var werte = _reihe.Niederschlag.GroupBy(n => n.Key).ToDictionary(g => g.Key, g => g.Sum(n => n.Value ?? 0));
            for (var zeit = _beginn; zeit < _ende; zeit = zeit.AddMinutes(_reihe.Intervallbreite))
            {
                werte.TryGetValue(zeit, out var hoehe);
                text.AppendLine(string.Format(Kultur, "{0:dd.MM.yyyy HH:mm};{1:0.000}", zeit, hoehe));
            }
            File.WriteAllText(_datei, text.ToString(), Encoding.UTF8);
        }

        private static IEnumerable<string> Zeilen(string kommentar) =>
            (kommentar ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
    }
}
