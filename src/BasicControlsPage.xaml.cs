/*
 * Keeps the page's toggle switches and sliders in step with camera settings held as static
 * properties on UvcLib. Each control has a Loaded handler that copies the current UvcLib value
 * into the control, and a change handler that writes the user's new value back to UvcLib. The
 * AreCameraControlsLocked flag is shared by all handlers and is raised only while a Loaded handler
 * assigns a value, so the change event that this assignment raises does not write the same value
 * straight back.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Win32;

using HidLibrary;
using System.Numerics;

using System.Text.Json;
using Windows.Security.Cryptography.Core;
using Microsoft.UI.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace Gui
{
    public sealed partial class BasicControlsPage : Page
    {
        /// <summary>
        /// True only while a Loaded handler is setting a control's value; every change handler
        /// returns early while it is set, since the assignment raises the change event before the
        /// Loaded handler clears the flag.
        /// </summary>
        private bool AreCameraControlsLocked = false;

        /// <summary>
        /// Reads Camera.Singleton on every access instead of keeping its own reference.
        /// </summary>
        private Camera cameraPanel => Camera.Singleton;

        public BasicControlsPage()
        {
            App.Log("BasicControlsPage::BasicControlsPage()");
            this.InitializeComponent();
        }


        private void MirrorButton_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            App.Log($"BasicControlsPage::MirrorButton_Loaded(sender, e)");

            // Raised before the assignment so that MirrorButton_Toggled, fired by setting IsOn,
            // returns without touching UvcLib.
            AreCameraControlsLocked = true;
            (sender as ToggleSwitch).IsOn = UvcLib.IsMirrored;
            // Cleared afterwards so that later taps by the user reach UvcLib; if IsOn already
            // matched, no event fired and clearing is harmless.
            AreCameraControlsLocked = false;
        }

        private void MirrorButton_Toggled(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            App.Log($"BasicControlsPage::MirrorButton_Toggled(sender, e)");

            // Skips the write when the toggle was set from code during loading rather than by the
            // user.
            if (AreCameraControlsLocked)
                return;

            // Whatever state the switch now shows becomes UvcLib's mirror setting.
            UvcLib.IsMirrored = (sender as ToggleSwitch).IsOn;
        }

        private void FlipButton_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            App.Log($"BasicControlsPage::FlipButton_Loaded(sender, e)");

            // Same lock pattern as the mirror switch, for the flip setting.
            AreCameraControlsLocked = true;
            (sender as ToggleSwitch).IsOn = UvcLib.IsFlipped;
            AreCameraControlsLocked = false;
        }

        private void FlipButton_Toggled(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            App.Log($"BasicControlsPage::FlipButton_Toggled(sender, e)");

            if (AreCameraControlsLocked)
                return;

            // Whatever state the switch now shows becomes UvcLib's flip setting.
            UvcLib.IsFlipped = (sender as ToggleSwitch).IsOn;

        }

        private void BrightnessSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            App.Log("BasicControlsPage::BrightnessSlider_Loaded(sender, e)");

            // Setting Value raises BrightnessSlider_ValueChanged, which the lock turns into a
            // no-op.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.Brightness;
            AreCameraControlsLocked = false;
        }

        private void BrightnessSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            App.Log("BasicControlsPage::BrightnessSlider_ValueChanged(sender, e)");

            if (AreCameraControlsLocked)
                return;

            // e.NewValue is the slider's new value; for example, dragging to 40 stores 40 in
            // UvcLib.Brightness.
            UvcLib.Brightness = e.NewValue;
        }

        private void ContrastSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            App.Log("BasicControlsPage::ContrastSlider_Loaded(sender, e)");

            // Each remaining slider repeats the brightness pattern: lock, copy the UvcLib value
            // in, unlock.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.Contrast;
            AreCameraControlsLocked = false;
        }

        private void ContrastSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            // Unlike the brightness handler, this one writes no log entry before the lock check.
            if (AreCameraControlsLocked)
                return;

            UvcLib.Contrast = e.NewValue;
        }

        private void HueSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.Hue;
            AreCameraControlsLocked = false;
        }

        private void HueSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // Hue takes the slider's value unchanged, with no rounding or range check here.
            UvcLib.Hue = e.NewValue;
        }

        private void GammaSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.Gamma;
            AreCameraControlsLocked = false;
        }

        private void GammaSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // Gamma takes the slider's value unchanged.
            UvcLib.Gamma = e.NewValue;
        }

        private void SaturationSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.Saturation;
            AreCameraControlsLocked = false;
        }

        private void SaturationSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // Saturation takes the slider's value unchanged.
            UvcLib.Saturation = e.NewValue;
        }

        private void SharpnessSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.Sharpness;
            AreCameraControlsLocked = false;
        }

        private void SharpnessSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // Sharpness takes the slider's value unchanged.
            UvcLib.Sharpness = e.NewValue;
        }

        private void BacklightCompensationSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Lock is held only for this one assignment, as in every Loaded handler on this page.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.BacklightCompensation;
            AreCameraControlsLocked = false;
        }

        private void BacklightCompensationSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // Backlight compensation takes the slider's value unchanged, the last of the UvcLib
            // settings this page drives.
            UvcLib.BacklightCompensation = e.NewValue;
        }

    }
}
