using System.Windows.Controls;

namespace UI
{
    /// <summary>
    /// Shows the host's plug-in data, which it reaches only through data binding.
    /// </summary>
    public partial class PluginDataView : UserControl
    {
        public PluginDataView()
        {
            InitializeComponent();
        }
    }
}
