/*
 * Builds a model rain series from KOSTRA precipitation values and writes it into a table.
 * Calculate first gets one precipitation value per interval from a Regenstatistik, then rebuilds
 * the table's time spans, writes the values into it and refreshes it. For the DVWK type, a single
 * precipitation for the full duration feeds a RegenstatistikDVWK. Every other type uses one
 * precipitation per cumulative duration step. The EulerTyp2 and Sonderform types then pass that
 * statistic through their Umkehrung step, and Sonderform also passes SpitzeBei.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Evdania.Kostra.Common;
using AlvoRio.Calculation;
using AlvoRio.Data;
using Evdania.Libs.KOSTRA2020.Core;

#endregion

namespace Evdania.Kostra.AlvoRio
{
	public class ModellregenCalculator
	{
		private readonly ModellRegenTabelle _tabelle;
		private readonly ModellregenCalculationParams _params;
		private DIN1986Params _din1986Params;

		public ModellregenCalculator(ModellRegenTabelle tabelle, ModellregenCalculationParams pars, DIN1986Params din1986Params)
		{
			_tabelle = tabelle;
			_params = pars;
            _din1986Params = din1986Params;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string info)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
		}	

		public void Calculate()
		{
			var reihe = CalculateModelregen();

			UpdateTabelle(reihe);
		}

		/// <summary>
		/// Clears the table and splits the total duration into equal spans. For example, 60 minutes
		/// in 12 intervals gives 0–5, 5–10 and so on up to 55–60. The double cast keeps fractional
		/// widths, so 60 minutes in 7 intervals gives spans of about 8.57 minutes.
		/// </summary>
		private void InitTabelle()
		{
            _tabelle.Clear();

			var intervalWeite = (double)_params.Dauer.DauerMinuten / _params.AnzahlIntervalle;

			var startMinute = 0.0;

			for (var i = 1; i <= _params.AnzahlIntervalle; i++)
			{
				var endMinute = startMinute + intervalWeite;

                _tabelle.UpdateSpanne(i, startMinute, endMinute);

				startMinute = endMinute;
			}
		}

		/// <summary>
		/// Every call rebuilds the table before writing, so nothing from an earlier calculation is
		/// kept. Values go into 1-based interval numbers from the 0-based series. The series must
		/// have at least AnzahlIntervalle entries.
		/// </summary>
		private void UpdateTabelle(double[] reihe)
		{
			InitTabelle();

			for (var i = 1; i <= _params.AnzahlIntervalle; i++)
			{
                _tabelle.UpdateWert(i, reihe[i - 1]);
			}

            _tabelle.Refresh();
		}

		private double[] CalculateModelregen()
		{
			Regenstatistik regenstatistik = null;

			if (_params.ModelRegenTyp.Equals(ModelRegenTyp.DVWK))
			{
				regenstatistik = CreateRegenstatistikDVWK();
			}
			else
			{
				// Euler oder Euler2 oder Sonderform
				regenstatistik = CreateRegenstatistik();

                // Plain Euler takes neither branch and keeps the statistic's order unchanged.
                if (_params.ModelRegenTyp.Equals(ModelRegenTyp.EulerTyp2))
                {
                    regenstatistik.UmkehrungEuler2();
                }
                else if (_params.ModelRegenTyp.Equals(ModelRegenTyp.Sonderform))
                {
                    regenstatistik.UmkehrungSonderform(_params.SpitzeBei);
                }
			}

			return regenstatistik.NiederschlagPerIntervall;
		}

		private Regenstatistik CreateRegenstatistik()
		{
            var niederschlaege = new List<Niederschlag>();
			
			var dauerstufen = CreateNotwendigeRegenhoehenDauerstufen();

			foreach (var dauerstufe in dauerstufen)
			{
                niederschlaege.Add(_params.KOSTRA.GetNiederschlagEinzel(dauerstufe, _params.Wiederkehrzeit, _params.KostraLocationProvider, _din1986Params));
			}

			var regenstatistik = new Regenstatistik(niederschlaege, _params.Dauer, _params.Intervallbreite);

			return regenstatistik;
		}

        private Regenstatistik CreateRegenstatistikDVWK()
		{
			// Fetches only one value, for the whole duration, rather than one per step.
			var niederschlag = _params.KOSTRA.GetNiederschlagEinzel(_params.Dauer, _params.Wiederkehrzeit, _params.KostraLocationProvider, _din1986Params);

            var regenstatistik = new RegenstatistikDVWK(niederschlag, _params.Dauer, _params.Intervallbreite);

			return regenstatistik;
		}

        private IEnumerable<Dauer> CreateNotwendigeRegenhoehenDauerstufen()
		{
            var dauerstufen = new List<Dauer>();

            // This gives one cumulative duration per interval on the same spans as the table, for
            // example a width of 5 with 12 intervals gives 5, 10 … 60 minutes, and 60 minutes in 7
            // intervals gives 9, 17 … 60 minutes.
            for (int i = 1; i <= _params.AnzahlIntervalle; i++)
            {
                // Math.Round rounds midpoints to even. For example, 30 minutes in 4 intervals
                // gives 7.5 → 8, then 15, then 22.5 → 22, then 30.
                var dauerstufe = Dauer.Create((int)Math.Round(i * (double)_params.Dauer.DauerMinuten / _params.AnzahlIntervalle));

                dauerstufen.Add(dauerstufe);
            }
            
			return dauerstufen.ToArray();
		}
	}
}
