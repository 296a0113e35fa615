using System.Windows;
using System.Windows.Controls;

namespace Galbenix.UI
{
    /// <summary>
    /// Interaction logic for GalbenixBrowser.xaml
    /// </summary>
    public partial class GalbenixBrowser : UserControl
    {
        public GalbenixBrowser()
        {
            // Only loads the XAML; the OK and Cancel buttons have no handlers attached.
            InitializeComponent();
        }

    }
}
