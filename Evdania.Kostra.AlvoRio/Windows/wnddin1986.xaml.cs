namespace Evdania.Kostra.AlvoRio.Windows
{
	/// <summary>
	/// Interaction logic for wnddin1986.xaml
	/// </summary>
	public partial class NiederschlagsspendenDin1986Dialog
	{
	}
}
