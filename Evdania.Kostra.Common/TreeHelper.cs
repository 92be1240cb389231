/*
 * Walks the WPF logical tree depth-first and lazily yields every descendant of type T, each match
 * before its own descendants; the parent passed in is never yielded itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evdania.Kostra.Common
{
    public static class TreeHelper
    {
        /// <summary>
        /// Alle Nachfahren des Typs T im logischen Baum, in Dokumentreihenfolge.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            // Only DependencyObject children are followed, so plain strings or other content
            // objects in the logical tree are skipped.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (child is T found)
                    yield return found;
                foreach (var descendant in FindChildren<T>(child))
                    yield return descendant;
            }
        }
    }
}
