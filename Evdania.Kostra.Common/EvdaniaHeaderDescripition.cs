/*
 * Describes table columns once and applies them to two targets. FillTableColumns adds the
 * described columns to a DataTable. FillGridColumns rebuilds a DataGrid with one bound text column
 * each. EvdaniaColumnDescripition holds the name, type, heading, format, width in characters and
 * style keys. The list order is the column order used by both targets and by
 * BasisBericht.WriteTable. Grid bindings use ColumnName as their path, so the names must match the
 * DataTable columns or the properties of the items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evdania.Kostra.Common
{
    /// <summary>
    /// Beschreibung einer Tabellenspalte: Name in der Datentabelle, Typ, Überschrift, Format, Breite in Zeichen und Stile.
    /// </summary>
    public class EvdaniaColumnDescripition
    {
        /// <summary>
        /// The parameterless constructor leaves the type as string and all other fields null or
        /// zero.
        /// </summary>
        private Type columnType = typeof(string);
        private string columnName;
        private string header;
        private string format;
        private int width;
        private string cellStyle;
        private string headerStyle;

        public EvdaniaColumnDescripition()
        {
        }

        public EvdaniaColumnDescripition(string columnName, Type columnType, string header, string format, int width, string cellStyle, string headerStyle)
        {
            this.columnName = columnName;
            this.columnType = columnType;
            this.header = header;
            this.format = format;
            this.width = width;
            this.cellStyle = cellStyle;
            this.headerStyle = headerStyle;
        }

        /// <summary>
        /// The properties are virtual, so a subclass can compute values instead of using the stored
        /// fields.
        /// </summary>
        public virtual Type ColumnType => columnType;

        public virtual string ColumnName => columnName;

        public virtual string Header => header;

        public virtual string Format => format;

        public virtual int Width => width;

        public virtual string CellStyle => cellStyle;

        public virtual string HeaderStyle => headerStyle;
    }

    /// <summary>
    /// Die Spalten einer Tabelle, für die Datentabelle und das DataGrid.
    /// </summary>
    public class EvdaniaHeaderDescripition : List<EvdaniaColumnDescripition>
    {
        /// <summary>
        /// Pixel je Zeichen der Spaltenbreite
        /// </summary>
        private const double PixelProZeichen = 7;

        public void AddColumnDescription(string columnName, Type columnType, string header, string format, int width, string cellStyle, string headerStyle)
        {
            Add(new EvdaniaColumnDescripition(columnName, columnType, header, format, width, cellStyle, headerStyle));
        }

        /// <summary>
        /// Legt die fehlenden Spalten in der Datentabelle an.
        /// </summary>
        public void FillTableColumns(DataTable table)
        {
            foreach (var desc in this)
            {
                // Existing columns are left as they are, even if their type differs, so a second
                // call adds nothing.
                if (!table.Columns.Contains(desc.ColumnName))
                    table.Columns.Add(desc.ColumnName, desc.ColumnType);
            }
        }

        /// <summary>
        /// Ersetzt die Spalten des DataGrids; die Stile werden in den Ressourcen des Besitzers gesucht.
        /// </summary>
        public void FillGridColumns(FrameworkElement owner, DataGrid grid)
        {
            // Turning off generation and clearing first makes the grid show exactly the described
            // columns, in list order.
            grid.AutoGenerateColumns = false;
            grid.Columns.Clear();
            foreach (var desc in this)
            {
                var binding = new Binding(desc.ColumnName);
                // Without a Format, the cell shows the value's default text.
                if (!string.IsNullOrEmpty(desc.Format))
                    binding.StringFormat = desc.Format;
                // Example: width 10 gives 70 pixels. A style key not found in the owner's
                // resources, or one naming something other than a Style, yields null and the
                // default style.
                grid.Columns.Add(new DataGridTextColumn
                {
                    Header = desc.Header,
                    Binding = binding,
                    Width = new DataGridLength(desc.Width * PixelProZeichen),
                    ElementStyle = desc.CellStyle != null ? owner.TryFindResource(desc.CellStyle) as Style : null,
                    HeaderStyle = desc.HeaderStyle != null ? owner.TryFindResource(desc.HeaderStyle) as Style : null
                });
            }
        }
    }
}
