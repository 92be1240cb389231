/*
 * Holds rain values in a result table named "Regenwerte". The table has one row per duration
 * level, keyed by the duration's string in the "Dauerstufe" column, and one column per group and
 * return period. AddRows must run first so that each duration has a row whose double columns start
 * at 0.0. SetRegenwerte then fills the Hoehe and Spende cells for one duration and return period,
 * and GetSpende reads a Spende cell back. Column names come from GetColumnName and GetIndex, so
 * writers and readers match only while both use this naming scheme.
 */
using System.Collections.Generic;
using System.Data;
using Evdania.Kostra.Common;
using Evdania.Libs.KOSTRA2020.Core;

namespace AlvoRio.Data.AlvoRio.Data
{

    public class RegenwerteTabelle: EvdaniaResultTable
    {
        public RegenwerteTabelle() : base("Regenwerte")
        {
            
        }

        /// <summary>
        /// Column names combine the group and the return period, e.g. Hoehe and 2.5 years give "Hoehe_2_5".
        /// </summary>
        public static string GetColumnName(Gruppe gruppe, Wiederkehrzeit wiederkehrzeit)
        {
            return gruppe.ToString() + GetIndex(wiederkehrzeit);
        }


        public void AddRows(System.Collections.Generic.IEnumerable<Dauer> lstDauerstufen)
        {
            foreach (var dauer in lstDauerstufen)
            {
                AddRow(dauer);
            }
        }

        private void AddRow(Dauer dauer)
        {
            // Double columns are zeroed so that a duration never given values reads as 0.0 rather
            // than empty.
            DataRow row = NewRow();
            UpdateValue(row, "Dauerstufe", dauer.ToString());

            foreach (DataColumn dc in Columns)
            {
                if (dc.DataType == typeof(double))
                {
                    UpdateValue(row, dc.ColumnName, 0.0);
                }
            }
            Rows.Add(row);
        }

        public void SetRegenwerte(Dauer dauer, Wiederkehrzeit wiederkehrzeit, double spende, double hoehe )
        {
            // If no row carries this duration's text, the call does nothing and logs nothing.
            DataRow row = FindRow("Dauerstufe", dauer.ToString());
            if (row != null)
            {
                string index = GetIndex(wiederkehrzeit);
                foreach (DataColumn dc in Columns)
                {
                    string columnName = dc.ColumnName;
                    // Only Hoehe and Spende columns are matched, so the Beschreibung branch below is never reached
                    // through this condition.
                    if ((columnName == Gruppe.Hoehe.ToString() + index)
                        || (columnName == Gruppe.Spende.ToString() + index))
                    {
                        if (columnName.StartsWith(Gruppe.Beschreibung.ToString()))
                            UpdateValue(row, columnName, $"{hoehe:####0.0} {spende:####0.0}");
                        else if (columnName.StartsWith(Gruppe.Hoehe.ToString()))
                            UpdateValue(row, columnName, hoehe);
                        else if (columnName.StartsWith(Gruppe.Spende.ToString()))
                            UpdateValue(row, columnName, spende);
                        else
                            Logger.Log.Warn(columnName + " kann nicht updated werden !");
                    }
                }
            }
        }

        public double GetSpende(Dauer dauer, Wiederkehrzeit wiederkehrzeit)
        {
            // Returns -1 when either the duration row or the Spende column for this return period
            // is absent; only the missing column is logged.
            double retVal = -1;
            var row = FindRow("Dauerstufe", dauer.ToString());
            if (row != null)
            {
                var colName = GetColumnName(Gruppe.Spende, wiederkehrzeit);
                var col = FindColumn(colName);
                if (col != null)
                    ReadValue(row, col, ref retVal);
                else
                    Logger.Log.Warn(colName + " in Tabelle nicht gefunden");
            }
            return retVal;
        }

        private static string GetIndex(Wiederkehrzeit wiederkehrzeit)
        {
            // "0.###" rounds to at most three decimals and drops trailing zeros, so 2 years gives
            // "2" and 2.5 gives "2.5" or "2,5" depending on the current culture. Only a comma is
            // turned into an underscore, so "_2_5" results only where the culture's decimal
            // separator is a comma.
            var indexString = string.Format("{0:0.###}", wiederkehrzeit.Jahre);
            return "_" + indexString.Replace(',', '_');
        }
    }

}
