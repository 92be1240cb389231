/*
 * DataTable base for result tables whose derived classes find rows by the text in a key column and
 * write or read cells by column name. Absent columns are tolerated: a write to a missing column is
 * logged as a warning, FindRow and FindColumn return null, and ReadValue reports false for an
 * empty field.
 */
using System;
using System.Data;
using System.Linq;

namespace Evdania.Kostra.Common
{
    /// <summary>
    /// Ergebnistabelle, deren Zeilen über den Wert einer Schlüsselspalte gefunden werden.
    /// </summary>
    public class EvdaniaResultTable : DataTable
    {
        public EvdaniaResultTable(string tableName) : base(tableName)
        {
        }

        protected void UpdateValue(DataRow row, string columnName, object value)
        {
            if (Columns.Contains(columnName))
                row[columnName] = value;
            else
                Logger.Log.Warn($"Spalte {columnName} in Tabelle {TableName} nicht gefunden");
        }

        protected DataRow FindRow(string columnName, string value)
        {
            // The cell is compared as a string, so a non-string cell never matches a text. With
            // several matches the first row wins. A null value matches the first row whose cell is
            // DBNull or not a string.
            return Columns.Contains(columnName) ? Rows.Cast<DataRow>().FirstOrDefault(r => Equals(r[columnName] as string, value)) : null;
        }

        protected DataColumn FindColumn(string columnName)
        {
            return Columns.Contains(columnName) ? Columns[columnName] : null;
        }

        /// <summary>
        /// Liest einen Zahlenwert; ein leeres Feld lässt value unverändert.
        /// </summary>
        protected bool ReadValue(DataRow row, DataColumn column, ref double value)
        {
            if (row.IsNull(column))
                return false;
            value = Convert.ToDouble(row[column]);
            return true;
        }
    }
}
