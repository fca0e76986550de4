using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Gui
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Null until OnLaunched runs.
        /// </summary>
        private Window? m_window;
        public Window? Window { get { return m_window; } }

        /// <summary>
        /// Initializes the singleton application object. This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            // Logs before InitializeComponent, so the entry is written even if XAML setup throws.
            Log("App::App()");
            this.InitializeComponent();
        }

        /// <summary>
        /// Invoked when the application is launched.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            Log("App::OnLaunched(args)");
            m_window = new MainWindow();
			m_window.Activate();
        }

        public static void Log(String logMessage)
        {
            // Opens the file per call and disposes it at once, so each entry is flushed before Log
            // returns and no handle stays open between calls. The path is built on the current
            // user's desktop folder and the file is created if absent.
            using (StreamWriter w = File.AppendText(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/log.txt"))
            {
                // The leading line break puts a blank line before each entry. Time and date both
                // come from the local clock.
                w.WriteLine($"\r\n{DateTime.Now.ToLongTimeString()} {DateTime.Now.ToShortDateString()}: {logMessage}");
            }
        }
    }
}
