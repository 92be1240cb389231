/*
 * Wraps a rainfall duration in minutes as an immutable value whose equality, hash and ordering
 * depend on the minutes alone. Two separately created instances can therefore serve as the same
 * dictionary key or sort position. ToString and TableName give the display and file-name forms of
 * the same number.
 */
using System;
using System.Linq;

namespace Evdania.Libs.KOSTRA2020.Core
{
    /// <summary>
    /// Dauerstufe D in Minuten; gleich, wenn die Minuten gleich sind.
    /// </summary>
    public sealed class Dauer : IEquatable<Dauer>, IComparable<Dauer>, IComparable
    {
        public const int MIN_DAUER = 5;
        public const int MAX_DAUER = 10080;

        /// <summary>
        /// Die Dauerstufen der KOSTRA-DWD-2020-Tabellen
        /// </summary>
        public static readonly Dauer[] DEFAULT_DAUERSTUFEN_41 = new[]
            { 5, 10, 15, 20, 30, 45, 60, 90, 120, 180, 240, 360, 540, 720, 1080, 1440, 2880, 4320, 5760, 7200, 8640, 10080 }
            .Select(Create).ToArray();

        private Dauer(int minuten)
        {
            DauerMinuten = minuten;
        }

        public static Dauer Create(int minuten) => new Dauer(minuten);

        public int DauerMinuten { get; }

        /// <summary>
        /// Teil der Dateinamen der Farbkarten, z. B. "D00060"
        /// </summary>
        public string TableName => $"D{DauerMinuten:00000}";

        /// <summary>
        /// Whole hours from 60 minutes on are shown in hours, all else in minutes: 30 gives "30
        /// min", 90 gives "90 min" and 120 gives "2 h".
        /// </summary>
        public override string ToString() => DauerMinuten < 60 || DauerMinuten % 60 != 0 ? $"{DauerMinuten} min" : $"{DauerMinuten / 60} h";

        public bool Equals(Dauer other) => other is not null && other.DauerMinuten == DauerMinuten;

        public override bool Equals(object obj) => Equals(obj as Dauer);

        public override int GetHashCode() => DauerMinuten;

        /// <summary>
        /// A null Dauer sorts before every non-null one.
        /// </summary>
        public int CompareTo(Dauer other) => other is null ? 1 : DauerMinuten.CompareTo(other.DauerMinuten);

        public int CompareTo(object obj) => CompareTo(obj as Dauer);
    }
}
