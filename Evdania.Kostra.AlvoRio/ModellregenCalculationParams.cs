/*
 * Holds the settings for a model rain calculation as a bindable view model: rain type, return
 * period, duration, number of intervals and the interval holding the peak. Setting Dauer
 * recomputes the largest allowed interval count and resets the count to it. Lowering the count can
 * pull SpitzeBei down with it. GetErrorForProperty warns when the duration does not divide evenly
 * into the chosen intervals.
 */
using System;
using System.ComponentModel;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core.Location;

namespace Evdania.Kostra.AlvoRio
{
	public class ModellregenCalculationParams : EvdaniaViewModel, IDataErrorInfo
	{
		const int MinimaleRegendauerMinuten = 5;
		int _anzahlIntervalle;
		int _spitzeBei;
		Evdania.Libs.KOSTRA2020.Core.Wiederkehrzeit _wiederkehrzeit;
		Evdania.Libs.KOSTRA2020.Core.Dauer _dauer;

		public Evdania.Libs.KOSTRA2020.KOSTRA2020 KOSTRA { get; private set; }
		public Evdania.Libs.KOSTRA2020.Core.Location.KOSTRALocationProvider KostraLocationProvider { get; private set; }
		public global::AlvoRio.Data.Location Location { get; private set; }

		bool PropertyChangedEnabled { get; set; } = true;

		public ModellregenCalculationParams(KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider, global::AlvoRio.Data.Location location)
		{
			KOSTRA = kostra;
			KostraLocationProvider = kostraLocationProvider;
			Location = location;
			ModelRegenTyp = ModelRegenTyp.EulerTyp1;
			Wiederkehrzeit = Evdania.Libs.KOSTRA2020.Core.Wiederkehrzeit.Create(1);
			// A Dauer of 60 minutes gives 12 intervals of 5 minutes through UpdateDauer, so the
			// later AnzahlIntervalle assignment finds the same value and changes nothing.
			Dauer = Evdania.Libs.KOSTRA2020.Core.Dauer.Create(60);
			SpitzeBei = 1;
			AnzahlIntervalle = CalcAnzahl(Dauer);
			MaxAnzahlIntervalle = AnzahlIntervalle;
		}

		public int MaxAnzahlIntervalle { get; private set; }

		public int MinAnzahlIntervalle => (ModelRegenTyp.Equals(ModelRegenTyp.DVWK)) ? 3 : 1;

		public int AnzahlIntervalle
		{
			get => _anzahlIntervalle;
			set
			{
				// Values outside 1 to MaxAnzahlIntervalle are ignored without any notification,
				// which keeps the count at least 1 for the division in Intervallbreite.
				if ((value > MaxAnzahlIntervalle) || (value < 1)) return;

				UpdateAnzahl(value);
			}
		}

		public int SpitzeBei
		{
			get => _spitzeBei;

			set
			{
				_spitzeBei = value;
				OnPropertyChanged(nameof(SpitzeBei));
			}
		}

		public bool CustomSpitzeAllowed
		{
			get
			{
				if (ModelRegenTyp == ModelRegenTyp.EulerTyp1 ||
						ModelRegenTyp == ModelRegenTyp.EulerTyp2 ||
						ModelRegenTyp == ModelRegenTyp.DVWK)
					return false;
				return true;
			}
		}

		public Evdania.Libs.KOSTRA2020.Core.Wiederkehrzeit Wiederkehrzeit
		{
			get => _wiederkehrzeit;

			set
			{
				_wiederkehrzeit = value;
				OnPropertyChanged(nameof(Wiederkehrzeit));
			}
		}

		public Evdania.Libs.KOSTRA2020.Core.Dauer Dauer
		{
			get => _dauer;

			set { UpdateDauer(value); }
		}

		/// <summary>
		/// Integer division drops the remainder: 60 minutes with 7 intervals gives 8.
		/// </summary>
		public int Intervallbreite => Dauer.DauerMinuten / AnzahlIntervalle;

		ModelRegenTyp _modelRegenTyp;
		public ModelRegenTyp ModelRegenTyp
		{
			get => _modelRegenTyp;

			set
			{
				_modelRegenTyp = value;
				OnPropertyChanged(nameof(ModelRegenTyp));
				OnPropertyChanged(nameof(CustomSpitzeAllowed));
				OnPropertyChanged(nameof(MinAnzahlIntervalle));
			}
		}


		void UpdateDauer(Evdania.Libs.KOSTRA2020.Core.Dauer dauer)
		{
			_dauer = dauer;
			var anzahl = CalcAnzahl(dauer);
			// The maximum is stored before UpdateAnzahl, and the count is then set to that
			// maximum, so any count chosen earlier is replaced.
			MaxAnzahlIntervalle = anzahl;
			UpdateAnzahl(anzahl);
			OnPropertyChanged(nameof(MaxAnzahlIntervalle));
			OnPropertyChanged(nameof(AnzahlIntervalle));
			OnPropertyChanged(nameof(Dauer));
		}

		void UpdateAnzahl(int anzahl)
		{
			if (_anzahlIntervalle == anzahl)
				return;
			_anzahlIntervalle = anzahl;
			// Only rain types with a free peak position clamp the peak. With SpitzeBei 10 and a
			// new count of 6, SpitzeBei becomes 6.
			if (CustomSpitzeAllowed && AnzahlIntervalle < SpitzeBei)
			{
				SpitzeBei = AnzahlIntervalle;
			}
			OnPropertyChanged(nameof(AnzahlIntervalle));
		}

		/// <summary>
		/// Allows one interval per 5 minutes, rounded down and at least 1: 60 gives 12, 17 gives 3
		/// and 3 gives 1.
		/// </summary>
		static int CalcAnzahl(Evdania.Libs.KOSTRA2020.Core.Dauer dauer)
		{
			int anzahl;
			if (dauer.DauerMinuten < MinimaleRegendauerMinuten)
			{
				anzahl = 1;
			}
			else
			{
				anzahl = dauer.DauerMinuten / MinimaleRegendauerMinuten;
			}
			return anzahl;
		}

		public override string GetErrorForProperty(string propertyName)
		{
			Error = "";
			if (propertyName == "AnzahlIntervalle")
			{
				// A non-zero remainder means the duration is not a whole multiple of the interval
				// count, as with 60 and 7. A value of 60 with 12 gives 0 and no message.
				var rest = Math.IEEERemainder(Dauer.DauerMinuten, AnzahlIntervalle);
				if (rest != 0)
				{
					Error = "Bei Nutzung nicht-ganzzahliger Intervallbreiten können Fehler bei der Regensumme auftreten.";
					return Error;
				}
			}
			return string.Empty;
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			// Notifications pass only while PropertyChangedEnabled is true, which is its starting
			// value.
			if (PropertyChangedEnabled)
				base.OnPropertyChanged(propertyName);
		}
	}
}
