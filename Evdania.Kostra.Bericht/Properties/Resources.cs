using System.Drawing;

namespace Evdania.Kostra.Bericht.Properties
{
    /// <summary>
    /// Texte und Bilder der Berichte
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Quellenangabe der Hintergrundkarte; {0} ist das Jahr.
        /// </summary>
        internal static string AttributionTopPlusOpen => "Kartendarstellung: © Bundesamt für Kartographie und Geodäsie ({0}), TopPlusOpen";

        internal static Bitmap logo => Load("logo.png");

        internal static Bitmap solnerexLogo => Load("solnerexLogo.png");

        private static Bitmap Load(string name) => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Evdania.Kostra.Bericht.Images." + name));
    }
}
