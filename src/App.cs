using System.Windows;

namespace Proxy_Grabber_scrapper_WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
