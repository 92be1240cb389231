using System;
using System.IO;
using System.Text;

namespace Evdania.IO
{
    /// <summary>
    /// Liest Textdateien zeilenweise: entweder die rohen Zeilen (ReadLine) oder die Felder der aktuellen
    /// Zeile nacheinander (ReadString, ReadInt64; NextLine geht zur nächsten Zeile). Nach dem Öffnen ist
    /// die erste Zeile die aktuelle.
    /// </summary>
    public class CSVReader
    {
        public enum SeparatorType
        {
            SEMICOLON,
            TAB
        }

        private readonly TextReader _reader;
        private string _current;
        private string[] _fields;
        private int _fieldIndex;

        public CSVReader(Stream stream) : this(new StreamReader(stream, Encoding.UTF8))
        {
        }

        public CSVReader(string path, Encoding encoding) : this(new StreamReader(path, encoding))
        {
        }

        private CSVReader(TextReader reader)
        {
            _reader = reader;
            _current = _reader.ReadLine();
        }

        public SeparatorType Separator { get; set; } = SeparatorType.SEMICOLON;

        /// <summary>
        /// Gibt die aktuelle Zeile unverändert zurück und geht zur nächsten; null am Dateiende.
        /// </summary>
        public string ReadLine()
        {
            var line = _current;
            NextLine();
            return line;
        }

        /// <summary>
        /// Geht zur nächsten Zeile; false am Dateiende.
        /// </summary>
        public bool NextLine()
        {
            _current = _reader.ReadLine();
            _fields = null;
            return _current != null;
        }

        public string ReadString()
        {
            if (_fields == null)
            {
                if (_current == null)
                    throw new EndOfStreamException("Keine weitere Zeile vorhanden.");
                _fields = _current.Split(Separator == SeparatorType.TAB ? '\t' : ';');
                _fieldIndex = 0;
            }
            if (_fieldIndex >= _fields.Length)
                throw new FormatException($"Die Zeile \"{_current}\" hat nur {_fields.Length} Felder.");
            return _fields[_fieldIndex++].Trim('"');
        }

        public long ReadInt64()
        {
            return Convert.ToInt64(ReadString());
        }
    }

    /// <summary>
    /// Protokoll der Ein- und Ausgabe; schreibt in das Protokoll des Programms.
    /// </summary>
    public class Logger
    {
        public static Logger Log { get; } = new Logger();

        public void Message(string message)
        {
            Evdania.Kostra.Common.Logger.Log.Info(message);
        }

        public void Message(Exception ex)
        {
            Evdania.Kostra.Common.Logger.Log.Error(ex.Message, ex);
        }
    }
}
