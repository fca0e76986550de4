/*
 * Binds the page's exposure controls to the matching `Exposure` properties in both directions.
 * Each `Loaded` handler copies the current `Exposure` value into its control while
 * `AreControlsLocked` is set, so the change event that the assignment raises does not write the
 * same value straight back. Once loaded, each `ValueChanged` or `Toggled` handler pushes the
 * user's new value into `Exposure`. The automatic-exposure switch chooses which of two panels is
 * shown. The fine-shutter switch chooses between a stepped shutter slider, whose index is shown as
 * a fraction through `ShutterSpeedRelation`, and a fine slider.
 */
namespace Gui {
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;
    using Microsoft.UI.Xaml.Controls.Primitives;
    using Microsoft.UI.Xaml.Media;
    using Microsoft.UI.Xaml.Media.Imaging;

    using static UvcLib;

    /// <summary>
    /// An empty page that can be used on its own or navigated to within a Frame.
    /// </summary>
    /// <seealso cref="Microsoft.UI.Xaml.Controls.Page" />
    /// <seealso cref="Microsoft.UI.Xaml.Markup.IComponentConnector" />
    public sealed partial class ExposurePage : Page {

        #region Constants and Private Members
        /// <summary>
        /// The control flag
        /// True -> controls are locked while updating
        /// False -> controls are not locked (user can interact with controls)
        /// </summary>
        private bool AreControlsLocked = false;
        /// <summary>
        /// The shutter speed relation
        /// Converts the index selected to a valid shutter speed
        /// </summary>
        static Dictionary<int, string> ShutterSpeedRelation = new Dictionary<int, string> {
            { 0, "1/25" },
            { 1, "1/30" },
            { 2, "1/40" },
            { 3, "1/45" },
            { 4, "1/50" },
            { 5, "1/60" },
            { 6, "1/70" },
            { 7, "1/75" },
            { 8, "1/80" },
            { 9, "1/90" },
            { 10, "1/100" },
            { 11, "1/120" },
            { 12, "1/125" },
            { 13, "1/150" },
            { 14, "1/200" },
            { 15, "1/250" },
            { 16, "1/300" },
            { 17, "1/400" },
            { 18, "1/500" },
            { 19, "1/600" },
            { 20, "1/700" },
            { 21, "1/750" },
            { 22, "1/800" },
            { 23, "1/900" },
            { 24, "1/1.000" },
            { 25, "1/2.000" },
            { 26, "1/3.000" },
            { 27, "1/4.000" },
            { 28, "1/5.000" },
            { 29, "1/6.000" },
            { 30, "1/7.000" },
            { 31, "1/8.000" },
            { 32, "1/9.000" },
            { 33, "1/10.000" },
            { 34, "1/20.000" },
            { 35, "1/30.000" },
            { 36, "1/40.000" },
            { 37, "1/50.000" },
        };
        /// <summary>
        /// Each read returns the shared `Camera.Singleton`, so this page holds no camera instance
        /// of its own.
        /// </summary>
        private Camera cameraPanel { get { return Camera.Singleton; } }
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="ExposurePage">ExposurePage</see> class.
        /// </summary>
        public ExposurePage() {
            // Creates the named controls (`autoPanel`, `manualPanel`, `shutterSpeedSlider`,
            // `fineExposure` and the rest) that the handlers below reference directly.
            this.InitializeComponent();
        }


        #region AutoExposure
        private void AutoExposure_Loaded(object sender, RoutedEventArgs e) {
            // Setting `IsOn` below raises `Toggled`; with the lock set, `AutoExposure_Toggled`
            // returns early instead of writing the value it was just given back to `Exposure`.
            AreControlsLocked = true;

            (sender as ToggleSwitch).IsOn = Exposure.IsAutomatic;
            // Sets the initial panel visibility here, because the locked `Toggled` handler skips
            // its own call to `ShowControls`.
            ShowControls((sender as ToggleSwitch).IsOn);

            AreControlsLocked = false;
        }
        private void AutoExposure_Toggled(object sender, RoutedEventArgs e) {
            // Ignores the toggle caused by `AutoExposure_Loaded` initialising the switch.
            if (AreControlsLocked) { return; }

            Exposure.IsAutomatic = (sender as ToggleSwitch).IsOn;
            ShowControls((sender as ToggleSwitch).IsOn);
        }
        /// <summary>
        /// Exactly one of the two panels is visible: `autoPanel` when automatic exposure is on,
        /// `manualPanel` otherwise.
        /// </summary>
        private void ShowControls(bool isAutoOn) {
            autoPanel.Visibility = isAutoOn ? Visibility.Visible : Visibility.Collapsed;
            manualPanel.Visibility = isAutoOn ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion


        #region AutoExposure Sliders
        /// <summary>
        /// Each automatic-exposure slider follows the same pattern: its `Loaded` handler copies the
        /// `Exposure` value in under the lock, and its `ValueChanged` handler writes `e.NewValue`
        /// back.
        /// </summary>
        private void ReferenceSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.Reference;
            AreControlsLocked = false;
        }
        /// <summary>
        /// Writes the raw slider value without conversion, so the slider's range must match what
        /// `Exposure.Reference` accepts.
        /// </summary>
        private void ReferenceSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.Reference = e.NewValue;
        }
        private void AnalogGainLimitSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.AnalogGainLimit;
            AreControlsLocked = false;
        }
        private void AnalogGainLimitSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.AnalogGainLimit = e.NewValue;
        }
        private void DigitalGainLimitSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.DigitalGainLimit;
            AreControlsLocked = false;
        }
        private void DigitalGainLimitSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.DigitalGainLimit = e.NewValue;
        }
        private void UpSpeedSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.UpSpeed;
            AreControlsLocked = false;
        }
        private void UpSpeedSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.UpSpeed = e.NewValue;
        }
        private void DownSpeedSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.DownSpeed;
            AreControlsLocked = false;
        }
        private void DownSpeedSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.DownSpeed = e.NewValue;
        }
        private void HysteresisSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.Hysteresis;
            AreControlsLocked = false;
        }
        private void HysteresisSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.Hysteresis = e.NewValue;
        }
        #endregion


        #region Manual Exposure
        /// <summary>
        /// Hides the stepped shutter panel when `fineExposure` is on at load time, then shows the
        /// stored index as a fraction.
        /// </summary>
        private void ShutterSpeedSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            ((sender as Slider).Parent as StackPanel).Visibility = fineExposure.IsOn ? Visibility.Collapsed : Visibility.Visible;
            shutterSpeedSlider.Value = Exposure.ShutterSpeed;
            // The slider value is an index, not a time: `Convert.ToInt32` rounds it to the nearest
            // key, so a value of 5 shows "1/60". The slider must stay within keys 0 to 37, or the
            // dictionary lookup throws.
            shutterSpeedLabel.Text = ShutterSpeedRelation[Convert.ToInt32(shutterSpeedSlider.Value)];
            AreControlsLocked = false;
        }
        /// <summary>
        /// Unlike the other handlers, this one also refreshes the label, because the slider itself
        /// only holds an index.
        /// </summary>
        private void ShutterSpeedSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.ShutterSpeed = e.NewValue;
            // For example, `NewValue` 24 gives "1/1.000". Halfway values round to even under
            // `Convert.ToInt32`, so 4.5 shows index 4, "1/50".
            shutterSpeedLabel.Text = ShutterSpeedRelation[Convert.ToInt32(e.NewValue)];
        }
        /// <summary>
        /// Only sets the switch position; the visibility of the two shutter controls is set by
        /// their own `Loaded` handlers.
        /// </summary>
        private void FineShutterToggle_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as ToggleSwitch).IsOn = Exposure.IsAutomaticShutterSpeed;
            AreControlsLocked = false;
        }
        /// <summary>
        /// Turning the switch on enables `IsAutomaticShutterSpeed`, which swaps the stepped shutter
        /// panel for the fine slider.
        /// </summary>
        private void FineShutterToggle_Toggled(object sender, RoutedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.IsAutomaticShutterSpeed = (sender as ToggleSwitch).IsOn;

            // Reads `fineExposure.IsOn` rather than the sender, so both visibilities follow that
            // control; the two assignments always leave exactly one shutter control visible.
            shutterSpeedPanel.Visibility = fineExposure.IsOn ? Visibility.Collapsed : Visibility.Visible;
            fineShutterSlider.Visibility = fineExposure.IsOn ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// The visibility rule is the reverse of `ShutterSpeedSlider_Loaded`: this slider is
        /// visible only when `fineExposure` is on.
        /// </summary>
        private void FineShutterSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Visibility = fineExposure.IsOn ? Visibility.Visible : Visibility.Collapsed;
            (sender as SeparatedSlider).Value = Exposure.FineShutter;
            AreControlsLocked = false;
        }
        /// <summary>
        /// Writes `FineShutter` only; `ShutterSpeed` keeps its last stepped value.
        /// </summary>
        private void FineShutterSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.FineShutter = e.NewValue;
        }
        /// <summary>
        /// The manual gain sliders follow the same locked-load and write-back pattern as the
        /// automatic-exposure sliders.
        /// </summary>
        private void AnalogGainSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.AnalogGain;
            AreControlsLocked = false;
        }
        /// <summary>
        /// Passes the value through unchanged; any limit set by `AnalogGainLimitSlider` is not
        /// applied here.
        /// </summary>
        private void AnalogGainSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.AnalogGain = e.NewValue;
        }
        /// <summary>
        /// Loads the stored digital gain under the lock so that initialising the slider does not
        /// trigger a write.
        /// </summary>
        private void DigitalGainSlider_Loaded(object sender, RoutedEventArgs e) {
            AreControlsLocked = true;
            (sender as SeparatedSlider).Value = Exposure.DigitalGain;
            AreControlsLocked = false;
        }
        /// <summary>
        /// Writes the raw slider value straight to `Exposure.DigitalGain`.
        /// </summary>
        private void DigitalGainSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            if (AreControlsLocked) { return; }
            Exposure.DigitalGain = e.NewValue;
        }
        #endregion

        #region Close Button
        /// <summary>
        /// Page_s the unloaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Page_Unloaded(object sender, RoutedEventArgs e) {
        }
        #endregion
    }
}
