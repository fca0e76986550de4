/*
 * Shows details of the first attached HID device that matches a fixed vendor and product id, and
 * starts an external firmware updater after a password check. The constructor hides the shared
 * Camera.Singleton view and the Unloaded handler shows it again, so the two must stay paired. Each
 * Loaded handler enumerates devices on its own and appends text to its label. The update path runs
 * from the password check through a file picker to launching the update executable, and pressing
 * Enter in the password box takes the same path.
 */
using CommunityToolkit.WinUI.UI;
using HidLibrary;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace Gui
{
    public sealed partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            this.InitializeComponent();

            // Hidden while this page is shown and restored in Unloaded.
            Camera.Singleton.Visibility = Visibility.Collapsed;
        }
        private void CameraModelText_Loaded(object sender, RoutedEventArgs e)
        {
            int vendorId = 0x1BBD;
            int[] productIds = { 0x024C };
            HidDevice[] devices = HidDevices.Enumerate(vendorId, productIds).ToArray();
            // With no matching device attached, the label keeps only its markup text.
            if (devices.Length == 0)
                return;
            HidDevice dev = devices[0];
            // The value is appended, so the label's existing text acts as a prefix.
            cameraModel.Text += GetProductString(dev);
        }
        private static string GetProductString(HidDevice d)
        {
            d.ReadProduct(out byte[] data);
            string product = "";
            foreach (byte datum in data)
            {
                // Zero padding bytes are skipped and each other byte becomes one char, so bytes
                // 0x43, 0x00 give "C".
                if (datum > 0)
                    product += (char)datum;
            }
            return product;
        }
        private void SerialNumberText_Loaded(object sender, RoutedEventArgs e)
        {
            int vendorId = 0x1BBD;
            int[] productIds = { 0x024C };
            HidDevice[] devices = HidDevices.Enumerate(vendorId, productIds).ToArray();
            if (devices.Length == 0)
                return;
            HidDevice dev = devices[0];

            dev.ReadSerialNumber(out byte[] data);
            data = data.Where(val => val != 0).ToArray();
            string serialNumber = Encoding.Default.GetString(data);
            // Adds a space after each full group of four characters, so "ABCD1234XY" becomes "ABCD
            // 1234 XY".
            this.serialNumber.Text += Regex.Replace(serialNumber, ".{4}", "$0 ");
        }
        private void VersionText_Loaded(object sender, RoutedEventArgs e)
        {
            int vendorId = 0x1BBD;
            int[] productIds = { 0x024C };
            HidDevice[] devices = HidDevices.Enumerate(vendorId, productIds).ToArray();
            if (devices.Length == 0)
                return;
            HidDevice dev = devices[0];
            // The version attribute is scaled by 0.01 and formatted with a dot in any locale, so
            // 123 shows as "1.23".
            version.Text += (0.01 * dev.Attributes.Version).ToString("0.00",
                System.Globalization.CultureInfo.InvariantCulture);
        }
        private async void FirmwareUpdateButton_Clicked(Object sender, RoutedEventArgs e)
        {
            if (UvcLib.SetPassword(passworBoxWithRevealmode.Password) == false)
            {
                passwordResult_Text.Visibility = Visibility.Visible;
                return;
            }
            passwordResult_Text.Visibility = Visibility.Collapsed;
            var picker = new FileOpenPicker();
            picker.ViewMode = PickerViewMode.List;
            picker.FileTypeFilter.Add(".img");
            var window = (Application.Current as App)?.Window as MainWindow;
            IntPtr hwnd = WindowNative.GetWindowHandle(window);
            // In a desktop WinUI app the picker has to be tied to the owner window handle before
            // it can be shown.
            InitializeWithWindow.Initialize(picker, hwnd);
            StorageFile file = await picker.PickSingleFileAsync();
            if (file == null) // user cancel
                return;

            // The path is quoted so that spaces stay within one argument, and the working
            // directory is the app's base directory.
            var startInfo = new ProcessStartInfo()
            {
                FileName = "pixelhd_update.exe",
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                Arguments = $"\"{file.Path}\"",
                UseShellExecute = true
            };
            using var process = new Process() { StartInfo = startInfo };
            // The updater is not awaited, and the result of Start is only logged.
            bool ret = process.Start();
            App.Log($"SettingsPage::FirmwareUpdateButton_Clicked(sender, RoutedEventArgs e) - process.Start() = {ret}");
        }
        private void RevealModeCheckbox_Changed(object sender, RoutedEventArgs e)
        {
            if (revealModeCheckBox.IsChecked ?? false)
                passworBoxWithRevealmode.PasswordRevealMode = PasswordRevealMode.Visible;
            else
                passworBoxWithRevealmode.PasswordRevealMode = PasswordRevealMode.Hidden;
        }
        private void PasswordKeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter)
                FirmwareUpdateButton_Clicked(sender, e);
        }
        private void Unloaded(object sender, RoutedEventArgs e)
        {
            Camera.Singleton.Visibility = Visibility.Visible;
        }
    }
}
