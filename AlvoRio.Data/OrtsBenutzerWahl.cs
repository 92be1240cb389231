/*
 * Keeps rain values per numbered row and maps population counts to place stages.
 * ModellRegenTabelle looks rows up by Nummer: UpdateSpanne updates a row's span or appends a new
 * row, while UpdateWert only changes existing rows. Each ModelRegenZeile raises PropertyChanged
 * only when a value moves by more than 0.001. The table's total is computed on read and announced
 * only when Refresh is called, so callers call Refresh after changing heights. OrtsStufe turns a
 * population into an index into a fixed ascending threshold array and builds a German label for
 * each index.
 */
using System;
using System.Globalization;
using System.Linq;

namespace AlvoRio.Data
{
    public class ModellRegenTabelle : System.Collections.ObjectModel.ObservableCollection<ModelRegenZeile>, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ModellRegenTabelle()
        { }

        public void UpdateSpanne(
            int nummer, 
            double start, 
            double ende
            )
        {
            // FirstOrDefault takes the first row with this number, so if duplicates exist, only
            // the earliest is changed.
            ModelRegenZeile modelRegenZeile = this.FirstOrDefault(z => nummer == z.Nummer);
            if (modelRegenZeile != null)
            {
                modelRegenZeile.UpdateSpanne(
                    start, 
                    ende
                    );
            }
            else
            {
                // A new row starts with height 0.0, and Add raises the collection's change
                // notification.
                this.Add(new ModelRegenZeile(
                    nummer, 
                    start, 
                    ende
                    ));
            }
        }

        public bool UpdateWert(
            int nummer, 
            double wert
            )
        {
            bool bErfolg = false;
            // An unknown number adds no row; the false result tells the caller the value was
            // dropped.
            ModelRegenZeile modelRegenZeile = this.FirstOrDefault(z => nummer == z.Nummer);
            if (modelRegenZeile != null)
            {
                modelRegenZeile.UpdateWert(wert);
                bErfolg = true;
            }
            return bErfolg;
        }

        /// <summary>
        /// Die Summe der Regenhöhen aller Zeilen einer CSV-Tabelle
        /// </summary>
        public double GesamtregenHoehe
        {
            get
            {
                // An empty table sums to 0.0.
                return this.Select(z => z.Hoehe).Sum();
            }
        }

        /// <summary>
        /// Die Anzeige der UI zum Aktualisieren anstossen.
        /// </summary>
        public void Refresh()
        {
            // Row height changes do not reach this property on their own, so this explicit
            // notification is the only way listeners learn the new total.
            OnPropertyChanged("GesamtregenHoehe");
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class ModelRegenZeile : System.ComponentModel.INotifyPropertyChanged
    {
        private int nummer;
        private double start;
        private double ende;
        private double hoehe;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ModelRegenZeile(
            int nummer, 
            double start, 
            double ende
            )
        {
            this.nummer = nummer;
            this.start = start;
            this.ende = ende;
            // Height stays 0.0 until UpdateWert sets it, so a fresh row adds nothing to the table
            // total.
            this.hoehe = 0.0;
        }

        public int Nummer { get { return this.nummer; } }

        public double Start { get { return this.start; } }

        public double Ende { get { return this.ende; } }

        public double Hoehe { get { return this.hoehe; } }

        public void UpdateSpanne(
            double start, 
            double ende
            )
        {
            // Start and Ende are compared and raised independently, so one call can fire zero, one
            // or two events.
            if (Changed(start, this.start))
            {
                this.start = start;
                OnPropertyChanged("Start");
            }
            if (Changed(ende, this.ende))
            {
                this.ende = ende;
                OnPropertyChanged("Ende");
            }
        }

        public void UpdateWert(
            double hoehe
            )
        {
            // The difference is taken as an absolute value, so argument order does not matter.
            // Going from 1.0 to 1.0005 is ignored, and both the field and the event stay
            // unchanged.
            if (Changed(this.hoehe, hoehe))
            {
                this.hoehe = hoehe;
                OnPropertyChanged("Hoehe");
            }
        }

        public override string ToString()
        {
            // The numbers use the current culture, so a row might read "3 1.5 - 2.0  0.25" or use
            // commas as decimal separators.
            return string.Format(
                "{0} {1:0.0} - {2:0.0}  {3:0.00}", 
                nummer, 
                start, 
                ende, 
                hoehe
                );
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        static bool Changed(
            double newValue, 
            double oldValue
            )
        {
            return Math.Abs(newValue - oldValue) > 0.001;
        }
    }

    public class OrtsStufe : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gewähltes Stadium als einfacher Index
        /// </summary>
        public int Stufe { get; private set; }

        /// <summary>
        /// With the 15 thresholds, the highest stage is index 14.
        /// </summary>
        public bool IsHighest { get { return Stufe == arrEinwohnerZahlen.Length - 1; } }

        public string Description { get { return ToString(); } }

        public bool IsLowest { get { return Stufe == 0; } }

        public int EinwohnerZahl { get { return arrEinwohnerZahlen[Stufe]; } }

        public override string ToString()
        {
            if (IsLowest)
            {
                return "Geografischer Punkt";
            }
            if (Stufe == 1)
            {
                return "Orte < 100";
            }
            // These special texts are checked before the generic format. With the 15 entries,
            // Stufe 13 and 14 take them; they name the thresholds 250000 and 500000.
            if (Stufe == NumberOfStufen - 2)
            {
                return "Orte über 250.000";
            }
            if (IsHighest)
            {
                return "Orte über 500.000";
            }
            // The de-DE culture groups thousands with dots, so stage 5 reads "Orte über 1.000".
            return string.Format(
                CultureInfo.GetCultureInfo("de-DE"),
                "Orte über {0:#,0}", 
                EinwohnerZahl
                );
        }

        public static int NUM_STUFEN = 15;

        /// <summary>
        /// Die Anzahl der Stufen, auch von aussen zu erfahren.
        /// </summary>
        public static int NumberOfStufen { get { return arrEinwohnerZahlen.Length; } }

        readonly static int[] arrEinwohnerZahlen = new[]
            {
                // zuerst die geographischen Punkte
                0,
                1,
                100, 200, 500,
                1000, 2000, 3000, 5000,
                10000, 20000, 50000, 100000, 250000, 500000
            };


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public static int OrtsStufeAusEinwohnerzahl(long lAnzahl)
        {
            // The loop walks down from the top and returns the first index whose threshold is
            // strictly exceeded. For example, 150 gives 2, exactly 100 gives 1, and 600000 gives
            // 14. Index 0 is never tested, so 0, 1 and negative counts all return 0.
            for (int i = arrEinwohnerZahlen.Length - 1; i > 0; i--)
            {
                if (lAnzahl > arrEinwohnerZahlen[i])
                    return i;
            }
            return 0;
        }
    }
}
