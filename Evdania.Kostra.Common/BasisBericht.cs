/*
 * Base class for report writers that produce a report through abstract start, end and write calls.
 * WriteTable is the shared routine. It writes the column headers from an EvdaniaHeaderDescripition
 * and then one row per DataGrid item. Each cell is read by column name, either from a DataRowView
 * or from a public property of the item. The value is formatted with the report's culture and
 * aligned by the column type. Derived classes supply only the output for each call and receive the
 * calls in a fixed nested order.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evdania.Kostra.Common
{
    /// <summary>
    /// Grundlage der Textberichte: WriteTable geht die Zeilen eines DataGrids durch und ruft für Kopf,
    /// Zeilen und Zellen die Methoden der abgeleiteten Klasse auf.
    /// </summary>
    public abstract class BasisBericht
    {
        protected BasisBericht(CultureInfo culture)
        {
            // Used for every cell value WriteTable formats.
            Culture = culture;
        }

        protected CultureInfo Culture { get; }

        public abstract bool Open();
        public abstract void Close();
        public abstract void Start(string reportName);
        public abstract void End(string reportName);
        public abstract void StartSection(string sectionName);
        public abstract void EndSection(string sectionName);
        public abstract void WriteContent(string name, string content, string attrName, string attrContent);
        public abstract void WriteComment(string comment);
        public abstract void WriteNoValueContent(string content);

        protected abstract void StartTable(string tableName, EvdaniaHeaderDescripition headerDescription);
        protected abstract void EndTable(string tableName);
        protected abstract void StartTableHeader();
        protected abstract void EndTableHeader();
        protected abstract void StartRow();
        protected abstract void EndRow();
        protected abstract void WriteColumnHeader(EvdaniaColumnDescripition desc);
        protected abstract void WriteCell(EvdaniaColumnDescripition desc, string content, HorizontalAlignment alignment);

        /// <summary>
        /// Schreibt die Tabelle mit den Spalten der Beschreibung und den Zeilen des DataGrids.
        /// </summary>
        public void WriteTable(string tableName, EvdaniaHeaderDescripition headerDescription, DataGrid dataGrid)
        {
            // The order is fixed: StartTable, the header block, each row bracketed by StartRow and
            // EndRow, then EndTable.
            StartTable(tableName, headerDescription);
            StartTableHeader();
            foreach (var desc in headerDescription)
                WriteColumnHeader(desc);
            EndTableHeader();
            foreach (var item in dataGrid.Items)
            {
                // The placeholder for the new-row line of an editable grid is skipped, so no empty
                // row is written.
                if (item == CollectionView.NewItemPlaceholder)
                    continue;
                StartRow();
                foreach (var desc in headerDescription)
                    WriteCell(desc, FormatValue(desc, ReadValue(item, desc.ColumnName)), GetAlignement(desc));
                EndRow();
            }
            EndTable(tableName);
        }

        /// <summary>
        /// Zahlen rechtsbündig, Texte linksbündig
        /// </summary>
        protected HorizontalAlignment GetAlignement(EvdaniaColumnDescripition desc)
        {
            // Only string columns go left; every other type, such as int, double or DateTime, goes
            // right.
            return desc.ColumnType == typeof(string) ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        }

        private static object ReadValue(object item, string columnName)
        {
            // A DataRowView without the column yields null instead of throwing. Other items are
            // read by reflection through a public property of that name, and a missing property
            // also yields null.
            if (item is DataRowView rowView)
                return rowView.Row.Table.Columns.Contains(columnName) ? rowView[columnName] : null;
            return item.GetType().GetProperty(columnName)?.GetValue(item, null);
        }

        private string FormatValue(EvdaniaColumnDescripition desc, object value)
        {
            // Null and DBNull both become an empty cell.
            if (value == null || value == DBNull.Value)
                return string.Empty;
            // desc.Format is used as a composite format, so it must contain {0}; for example,
            // {0:F1} with a German culture turns 12.345 into 12,3. Without a Format,
            // Convert.ToString still applies Culture.
            return string.IsNullOrEmpty(desc.Format) ? Convert.ToString(value, Culture) : string.Format(Culture, desc.Format, value);
        }
    }
}
