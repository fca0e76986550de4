using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;

namespace Gui
{
    public sealed partial class MainWindow : Window
    {
        public MainWindow()
        {
            App.Log("MainWindow::MainWindow()");
            this.InitializeComponent();

            // Camera's own events, which hide FrameworkElement.Loaded, so they are joined here and
            // not in XAML. Connected only fires once Loaded has a subscriber.
            camera.Loaded += Camera_Loaded;
            camera.Connected += Camera_Connected;
            camera.Disconnected += Camera_Disconnected;
        }

        /// <summary>
        /// The first picture is laid out, so the pages can read its size: opens the first page.
        /// </summary>
        private void Camera_Loaded(object sender, EventArgs e)
        {
            navigationView.SelectedItem = navigationView.MenuItems[0];
        }

        private void Camera_Connected(object sender, EventArgs e)
        {
            navigationView.IsEnabled = true;
        }

        /// <summary>
        /// Raised off the UI thread, from MediaCapture.Failed.
        /// </summary>
        private void Camera_Disconnected(object sender, EventArgs e)
        {
            DispatcherQueue.TryEnqueue(() => navigationView.IsEnabled = false);
        }

        private void NavigationView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
        {
            if (args.IsSettingsSelected)
            {
                contentFrame.Navigate(typeof(SettingsPage));
            }
            else if (args.SelectedItemContainer is NavigationViewItem item)
            {
                contentFrame.Navigate(Type.GetType((string)item.Tag));
            }
        }
    }
}
