/*
 * Loads plugins through Mainframe, adds one button per plugin name, and on a click shows that
 * plugin's control alone in stkCanvas with its data as the window's DataContext, keeping txtTotal
 * equal to the canvas child count.
 */
using System.Windows;
using System.Windows.Controls;

namespace Main
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        Mainframe mainframe = null;

        public Window1()
        {
            InitializeComponent();

            mainframe = new Mainframe();
            // LoadPlugins must run before AddPluginNames, or PluginNames is still empty and no
            // buttons appear.
            mainframe.LoadPlugins();

            AddPluginNames();
        }

        public void AddPluginNames()
        {
            foreach (string pluginName in mainframe.PluginNames)
            {
                Button btnPlugin = new Button();
                btnPlugin.Content = pluginName;
                btnPlugin.Click += new RoutedEventHandler(btnShow_Click);
                stkControl.Children.Add(btnPlugin);
            }
        }

        void btnShow_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button text is the lookup key, so a name Mainframe never stored makes the
            // dictionary lookup throw.
            string pluginName = btn.Content.ToString();
            UserControl ucPlugin = mainframe.SelectControl(pluginName);

            object data = mainframe.SelectPluginData(pluginName);

            // Clearing first keeps at most one plugin on the canvas.
            btnHide_Click(null, null);

            if (stkCanvas.Children.Count == 0 && ucPlugin != null)
            {
                stkCanvas.Children.Add(ucPlugin);

                // Child controls inherit this DataContext, so the plugin's bindings resolve
                // against data.
                this.DataContext = data;
                
                UpdateTotalWindows();

            }
        }

        void btnHide_Click(object sender, RoutedEventArgs e)
        {
            stkCanvas.Children.Clear();

            UpdateTotalWindows();
        }

        private void UpdateTotalWindows()
        {
            txtTotal.Text = stkCanvas.Children.Count.ToString();
        }
    }
}
