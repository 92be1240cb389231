using System.Windows.Controls;
using System.Windows;

namespace Evdania.Kostra.AlvoRio.Controls
{
    /// <summary>
    /// Interaktionslogik für KOSTRARibbon.xaml
    /// </summary>
    public partial class KOSTRARibbon : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KOSTRARibbon"/> class.
        /// </summary>
        public KOSTRARibbon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// nur Zahlen werden angenommen
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void CheckIsNumeric(object sender, RoutedEventArgs e)
        {
            // für Einfügen und Entfernen von Zeichen, die Textbox
            var txtBox = sender as TextBox;

            // Cursorposition merken
            var selectionStart = txtBox.SelectionStart;
            // Only the start is restored later, clamped to the filtered length; it is not shifted
            // back by characters removed in front of it.
            var selectionLength = txtBox.SelectionLength;

            // NEUER Msg-Text
            var newText = string.Empty;

            // Anzahl der Kommata und Punkte
            // d. h. kommt ""-, "," ,"."   nur ein vor
            var i = 0;
            // i counts commas and k dots, so only the first of each survives: "1,2,3.4.5" becomes
            // "1,23.45".
            var k = 0;

            // jedes Zeichen
            foreach (var ch in txtBox.Text.ToCharArray())
            {
                // verketten nur, wenn Int
                if (char.IsDigit(ch) || char.IsControl(ch) || (ch == ',' && i == 0 || ch == '.' && k < 1))
                {
                    newText += ch;
                    if (ch == ',') i++;       // wenn, dann nur einmal
                    if (ch == '.') k++;       // wenn, dann nur einmal
                }
            }
            // nur Int-Werte werden zugewiesen
            txtBox.Text = newText;
            // neue Curserposition setzen
            txtBox.SelectionStart = selectionStart <= txtBox.Text.Length ? selectionStart : txtBox.Text.Length;
        }
        /// <summary>
        /// Handles the TextChanged event of the tbKoordinateX control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void tbKoordinateX_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filter first so the value remembered below is already cleaned; the Text assignment
            // inside raises this handler again when characters were dropped, and the second pass
            // changes nothing.
            CheckIsNumeric(sender, e);
            var txtBox = sender as TextBox;
            // An empty box gets its last non-empty value back, so the field cannot be cleared;
            // before the first entry that value is null.
            if (txtBox.Text.Length > 0)
            {
                m_oldKoordX = txtBox.Text;
            }
            else
            {
                txtBox.Text = m_oldKoordX;
            }
        }
        /// <summary>
        /// Monitors the koord y.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void tbKoordinateY_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckIsNumeric(sender, e);
            var txtBox = sender as TextBox;
            if (txtBox.Text.Length > 0)
            {
                m_oldKoordY = txtBox.Text;
            }
            else
            {
                txtBox.Text = m_oldKoordY;
            }
        }

        /// <summary>
        /// Monitors the koord xy.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void tbKoordinateXY_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Unlike X and Y, this box is not filtered to numbers; only the empty-restore rule
            // applies.
            var txtBox = sender as TextBox;
            if (txtBox.Text.Length > 0)
            {
                m_oldKoordXY = txtBox.Text;
            }
            else
            {
                txtBox.Text = m_oldKoordXY;
            }
        }

        /// <summary>
        /// alte Y-Koords
        /// </summary>
        private string m_oldKoordY;

        /// <summary>
        /// alte X-Koords
        /// </summary>
        private string m_oldKoordX;

        /// <summary>
        /// alte X,Y-Koords
        /// </summary>
        private string m_oldKoordXY;
    }
}
