/*
 * Sets the DeveloperMode application property when a specific command-line argument is passed at
 * startup.
 */
using System;
using System.Linq;
using System.Windows;

namespace WPFGUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Contains("/7294c8e0-955f-11e0-9ea9-0002a5d5c51b"))
            {
                Properties["DeveloperMode"] = true;
            }
        }
    }
}
