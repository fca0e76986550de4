/*
 * Binds the lens shading controls on this page to the shared UvcLib.LensShading settings in both
 * directions. Each control's Loaded handler copies the current setting into the control, and its
 * change handler writes the user's edits back. The AreCameraControlsLocked flag is raised around
 * each load, so the change events fired by those programmatic assignments return early instead of
 * writing the same values back. The on/off switch also enables or disables the sliders in the
 * enabled panel and shows or hides the main window's crosshair.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Drawing;
using CommunityToolkit.WinUI.UI;
using System.Linq;
using Windows.Graphics.Imaging;
using Microsoft.UI.Xaml.Input;

namespace Gui
{
    public sealed partial class LensShadingPage : Page
    {
        /// <summary>
        /// True only while a Loaded handler is assigning a stored setting to a control; the change
        /// handlers check it and then skip writing to UvcLib.LensShading. It is a plain flag, so
        /// each Loaded handler sets and clears it within its own call.
        /// </summary>
        private bool AreCameraControlsLocked = false;

        public LensShadingPage()
        {
            InitializeComponent();
        }

        private void LensShading_Loaded(object sender, RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as ToggleSwitch).IsOn = UvcLib.LensShading.IsOn;
            // Only children whose runtime type is exactly SeparatedSlider are matched, so derived
            // slider types are left alone; ToList is needed because ForEach is a List method, not
            // a LINQ one.
            lensShadingEnabledPanel.FindChildren().Where(i => i.GetType() == typeof(SeparatedSlider)).ToList().ForEach(i => (i as SeparatedSlider).IsEnabled = (sender as ToggleSwitch).IsOn);

            // Show crosshair only while lens shading is on
            ((App.Current as App)?.Window as MainWindow).Crosshair.Visibility = (sender as ToggleSwitch).IsOn ? Visibility.Visible : Visibility.Collapsed;

            AreCameraControlsLocked = false;
        }

        private void LensShading_Toggled(object sender, RoutedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // The setting is written first, then slider enablement and the crosshair are updated
            // the same way as in the Loaded handler, so the page looks the same after a toggle as
            // after a reload.
            UvcLib.LensShading.IsOn = (sender as ToggleSwitch).IsOn;
            lensShadingEnabledPanel.FindChildren().Where(i => i.GetType() == typeof(SeparatedSlider)).ToList().ForEach(i => (i as SeparatedSlider).IsEnabled = (sender as ToggleSwitch).IsOn);

            // Show crosshair only while lens shading is on
            ((App.Current as App)?.Window as MainWindow).Crosshair.Visibility = (sender as ToggleSwitch).IsOn ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RedRatioSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigning Value raises ValueChanged, which the raised flag turns into a no-op.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LensShading.RedRatio;
            AreCameraControlsLocked = false;
        }

        private void RedRatioSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            UvcLib.LensShading.RedRatio = e.NewValue;
        }

        private void GreenRatio1Slider_Loaded(object sender, RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LensShading.GreenRatios.Item1;
            AreCameraControlsLocked = false;
        }

        private void GreenRatio1Slider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if(AreCameraControlsLocked)
                return;

            // GreenRatios is set as a pair, so the second item is taken from the other slider's
            // current position; for example, moving this slider to 1.2 while the second shows 0.9
            // stores (1.2, 0.9).
            UvcLib.LensShading.GreenRatios = (e.NewValue, greenRatio2Slider.Value);
        }

        private void GreenRatio2Slider_Loaded(object sender, RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LensShading.GreenRatios.Item2;
            AreCameraControlsLocked = false;
        }

        private void GreenRatio2Slider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // Same as the first green handler, except that the first item here comes from
            // greenRatio1Slider.
            UvcLib.LensShading.GreenRatios = (greenRatio1Slider.Value, e.NewValue);
        }

        private void BlueRatioSlider_Loaded(object sender, RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LensShading.BlueRatio;
            AreCameraControlsLocked = false;
        }

        private void BlueRatioSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            UvcLib.LensShading.BlueRatio = e.NewValue;
        }

        private void ScaleSlider_Loaded(object sender, RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LensShading.Scale;
            AreCameraControlsLocked = false;
        }

        private void ScaleSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            UvcLib.LensShading.Scale = e.NewValue;
        }

        private void PositionXSlider_Loaded(object sender, RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LensShading.Position.X;
            AreCameraControlsLocked = false;
        }

        private void PositionXSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            // Point takes integers, so slider values are rounded by Convert.ToInt32, which rounds
            // halves to the even number: 10.5 becomes 10 and 11.5 becomes 12. Y comes from the
            // other slider because both coordinates are replaced together.
            UvcLib.LensShading.Position = new Point(Convert.ToInt32(e.NewValue), Convert.ToInt32(positionYSlider.Value));
        }

        private void PositionYSlider_Loaded(object sender, RoutedEventArgs e)
        {
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LensShading.Position.Y;
            AreCameraControlsLocked = false;
        }

        private void PositionYSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (AreCameraControlsLocked)
                return;

            UvcLib.LensShading.Position = new Point(Convert.ToInt32(positionXSlider.Value), Convert.ToInt32(e.NewValue));
        }

        /// <summary>
        /// Routed event argument that carries one double value, set in the constructor.
        /// </summary>
        private class NumericRoutedEventArgs : RoutedEventArgs
        {
            public double Value;

            public NumericRoutedEventArgs(double n)
            {
                Value = n;
            }
        }
    }
}
