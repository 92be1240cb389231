/*
 * Declares four static WPF routed UI commands for command bindings to reference. Each one is given
 * the same text and name string, so the commands are told apart by instance and not by name.
 */
using System.Windows.Input;

namespace Evdania.Kostra.AlvoRio
{
    public class KostraCommands
    {
        public static RoutedUICommand Apply = new RoutedUICommand("KostraCommands", "KostraCommands", typeof(KostraCommands));
        public static RoutedUICommand Reset = new RoutedUICommand("KostraCommands", "KostraCommands", typeof(KostraCommands));
        public static RoutedUICommand XMLOutput = new RoutedUICommand("KostraCommands", "KostraCommands", typeof(KostraCommands));
        public static RoutedUICommand Grundwerte = new RoutedUICommand("KostraCommands", "KostraCommands", typeof(KostraCommands));
    }
}
