/*
 * Holds two rain yields for one area type and one rain duration, looked up once in a KOSTRATabelle
 * when the object is built, together with texts for showing them. The constructor wraps the
 * duration and each return period into the library's Dauer and Wiederkehrzeit values and keeps
 * only the Spende of each lookup. The text properties are built on each read from the stored
 * integers.
 */
using Evdania.Kostra.AlvoRio.Enums;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Die zwei Berechnungsregenspenden einer Fläche nach DIN 1986-100 für eine Regendauer: oben die
    /// Bemessung r(D,T1), unten die Jahrhundertregen- (Dach) oder Überflutungsprüfung (Grundstück) r(D,T2).
    /// </summary>
    public class DIN1986ViewModel
    {
        /// <summary>
        /// tabelle is used only in the constructor and is not kept; the two yields are stored as
        /// plain doubles.
        /// </summary>
        public DIN1986ViewModel(KOSTRATabelle tabelle, KOSTRALocationProvider kostraLocationProvider, FlaechenTyp flaechenTyp, int dauer, int wiederkehrzeitOben, int wiederkehrzeitUnten)
        {
            KostraLocationProvider = kostraLocationProvider;
            FlaechenTyp = flaechenTyp;
            Dauer = dauer;
            WiederkehrzeitOben = wiederkehrzeitOben;
            WiederkehrzeitUnten = wiederkehrzeitUnten;
            // Both lookups use the same duration and differ only in the return period. The library
            // namespace is written out because the int property Dauer hides the type name inside
            // this class.
            SpendeOben = tabelle.GetNiederschlag(Libs.KOSTRA2020.Core.Dauer.Create(dauer), Wiederkehrzeit.Create(wiederkehrzeitOben)).Spende;
            SpendeUnten = tabelle.GetNiederschlag(Libs.KOSTRA2020.Core.Dauer.Create(dauer), Wiederkehrzeit.Create(wiederkehrzeitUnten)).Spende;
        }

        public KOSTRALocationProvider KostraLocationProvider { get; }
        public FlaechenTyp FlaechenTyp { get; }
        public int Dauer { get; }
        public int WiederkehrzeitOben { get; }
        public int WiederkehrzeitUnten { get; }

        public string DescriptionOben => "Bemessung";
        /// <summary>
        /// Every area type other than Dach gets the flooding-check label.
        /// </summary>
        public string DescriptionUnten => FlaechenTyp == FlaechenTyp.Dach ? "Jahrhundertregen" : "Überflutungsprüfung";
        /// <summary>
        /// Example: with Dauer 5 and WiederkehrzeitOben 2 this reads r(5,2), and DPOben reads D = 5
        /// min, T = 2 a.
        /// </summary>
        public string ParameterOben => $"r({Dauer},{WiederkehrzeitOben})";
        public string ParameterUnten => $"r({Dauer},{WiederkehrzeitUnten})";
        public string DPOben => $"D = {Dauer} min, T = {WiederkehrzeitOben} a";
        public string DPUnten => $"D = {Dauer} min, T = {WiederkehrzeitUnten} a";

        /// <summary>
        /// Regenspende r(D,T1) in l/(s·ha)
        /// </summary>
        public double SpendeOben { get; }

        /// <summary>
        /// Regenspende r(D,T2) in l/(s·ha)
        /// </summary>
        public double SpendeUnten { get; }
    }
}
