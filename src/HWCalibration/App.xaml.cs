using System.Windows;
using System.Windows.Controls;

namespace HWCalibration
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

    }
}
