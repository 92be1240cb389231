/*
 * Dialog for choosing an XML export format: XmlExport starts as the KOSTRA 2020 format and is
 * overwritten from the checked radio button only when OK is pressed, with DialogResult telling OK
 * from cancel.
 */
using System.Windows;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    ///     Interaction logic for WndXMLFormat.xaml
    /// </summary>
    public partial class WndXMLFormat
    {
        public Evdania.Kostra.AlvoRio.Enums.EXMLExport XmlExport { get; set; }

        public WndXMLFormat()
        {
            // Set before InitializeComponent, so OK with neither radio button checked keeps this
            // format.
            this.XmlExport = Evdania.Kostra.AlvoRio.Enums.EXMLExport.FormatKOSTRA2020;
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.rbFormat2020.IsChecked == true)
            {
                this.XmlExport = Evdania.Kostra.AlvoRio.Enums.EXMLExport.FormatKOSTRA2020;
            }
            else if (this.rbFormatLegacy.IsChecked == true)
            {
                this.XmlExport = Evdania.Kostra.AlvoRio.Enums.EXMLExport.FormatLegacy;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves XmlExport at its prior value.
            this.DialogResult = false;
            this.Close();
        }
    }
}
