/*
 * Wraps a return period in years as an immutable value whose equality, hash and ordering depend
 * only on the year count. Two separately created instances therefore count as the same key, and
 * DEFAULT_WIEDERKEHRZEITEN_41 lists the table's periods in ascending order.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Evdania.Libs.KOSTRA2020.Core
{
    /// <summary>
    /// Wiederkehrzeit T in Jahren; gleich, wenn die Jahre gleich sind.
    /// </summary>
    public sealed class Wiederkehrzeit : IEquatable<Wiederkehrzeit>, IComparable<Wiederkehrzeit>, IComparable
    {
        /// <summary>
        /// Die Wiederkehrzeiten der KOSTRA-DWD-2020-Tabellen
        /// </summary>
        public static readonly Wiederkehrzeit[] DEFAULT_WIEDERKEHRZEITEN_41 = new[] { 1.0, 2, 3, 5, 10, 20, 30, 50, 100 }.Select(Create).ToArray();

        private Wiederkehrzeit(double jahre)
        {
            Jahre = jahre;
        }

        public static Wiederkehrzeit Create(double jahre) => new Wiederkehrzeit(jahre);

        public double Jahre { get; }

        /// <summary>
        /// German formatting with up to three decimals: 1.0 gives "1 a" and 2.5 gives "2,5 a".
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.GetCultureInfo("de-DE"), "{0:0.###} a", Jahre);

        /// <summary>
        /// Years are compared exactly as doubles, with no tolerance.
        /// </summary>
        public bool Equals(Wiederkehrzeit other) => other is not null && other.Jahre == Jahre;

        public override bool Equals(object obj) => Equals(obj as Wiederkehrzeit);

        public override int GetHashCode() => Jahre.GetHashCode();

        /// <summary>
        /// A null Wiederkehrzeit sorts before every non-null one.
        /// </summary>
        public int CompareTo(Wiederkehrzeit other) => other is null ? 1 : Jahre.CompareTo(other.Jahre);

        public int CompareTo(object obj) => CompareTo(obj as Wiederkehrzeit);
    }
}
