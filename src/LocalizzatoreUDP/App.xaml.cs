using System.Windows;

namespace LocalizzatoreUDP
{
	/// <summary>
	/// Logica di interazione per App.xaml
	/// </summary>
	public partial class App : Application
	{
	}
}
