namespace Gui {
    using System.Runtime.CompilerServices;

    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;
    using Microsoft.UI.Xaml.Media;
    using Microsoft.UI.Xaml.Controls.Primitives;
    using Microsoft.UI.Xaml.Input;
    using Microsoft.UI.Xaml.Navigation;
    using Microsoft.UI.Text;
    using Microsoft.UI.Xaml.Media.Imaging;




    /// <summary>
    /// An empty page that can be used on its own or navigated to within a Frame.
    /// </summary>
    /// <seealso cref="Microsoft.UI.Xaml.Controls.Page" />
    /// <seealso cref="Microsoft.UI.Xaml.Markup.IComponentConnector" />
    public sealed partial class ExtraControlsPage : Page {
    #region Private Members
        /// <summary>
        /// The control flag
        /// True -> controls are locked while updating
        /// False -> controls are not locked (user can interact with controls)
        /// </summary>
        private bool AreCameraControlsLocked = false;

    /// <summary>
    /// Reads Camera.Singleton on every access rather than holding its own reference.
    /// </summary>
    private Camera cameraPanel { get { return Camera.Singleton; } }
    #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtraControlsPage">ExtraControlsPage</see> class.
        /// </summary>
        public ExtraControlsPage() {
            // Logged before InitializeComponent, so the entry appears even if building the
            // controls throws.
            App.Log("ExtraControlsPage::ExtraControlsPage()");
            this.InitializeComponent();  
        }

        #region Sharpness Edge Detection
        /// <summary>
        /// Sharpnesses the edge checkbox_ loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SharpnessEdgeCheckbox_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // Logged before any change to the lock, so every load of the switch is recorded.
            App.Log("ExtraControlsPage::SharpnessEdgeCheckbox_Loaded(sender, e)");
            // Assigning IsOn raises Toggled. The lock stops that event from writing the value just
            // read back to UvcLib.
            AreCameraControlsLocked = true;
            (sender as ToggleSwitch).IsOn = UvcLib.IsSharpnessEdgeOn;
            // Records the state as read from UvcLib, after the assignment.
            App.Log("ExtraControlsPage::SharpnessEdgeCheckbox_Loaded(sender, e) - IsOn = " + (sender as ToggleSwitch).IsOn.ToString());
            AreCameraControlsLocked = false;
        }
        /// <summary>
        /// Sharpnesses the edge checkbox_ toggle.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SharpnessEdgeCheckbox_Toggled(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // This call sits above the lock check, so it also records the Toggled raised by the
            // Loaded handler.
            App.Log("ExtraControlsPage::SharpnessEdgeCheckbox_Toggle(sender, e)");
            if (AreCameraControlsLocked) { return; }
            // Goes straight to UvcLib with no confirmation step.
            UvcLib.IsSharpnessEdgeOn = (sender as ToggleSwitch).IsOn;
            // Reached only for user changes, after the write to UvcLib.
            App.Log("ExtraControlsPage::SharpnessEdgeCheckbox_Toggled(sender, e) - IsOn = " + (sender as ToggleSwitch).IsOn.ToString());
        }


        /// <summary>
        /// Sharpnesses the edge threshold_ loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SharpnessEdgeThreshold_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // One flag guards every control on this page. Each Loaded handler sets it and clears
            // it around a single assignment, so it is never left set after a handler returns.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.SharpnessEdgeThreshold;
            AreCameraControlsLocked = false;
        }
        /// <summary>
        /// Skips the change made by the Loaded handler. Every other value goes straight to UvcLib.
        /// </summary>
        private void SharpnessEdgeThreshold_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            if (AreCameraControlsLocked) { return; }
            UvcLib.SharpnessEdgeThreshold = e.NewValue;
        }
        #endregion


        #region Noise Reduction
        /// <summary>
        /// Noises the reduction slider_ loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void NoiseReductionSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // Locks so that copying the camera value into the slider is not sent back.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.NoiseReduction;
            AreCameraControlsLocked = false;
        }
        private void NoiseReductionSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            // Skips the change made by the Loaded handler.
            if (AreCameraControlsLocked) { return; }
            UvcLib.NoiseReduction = e.NewValue;
        }
        #endregion


        #region Dead Pixel Correction
        /// <summary>
        /// Deads the pixel correction slider_ loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeadPixelCorrectionSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // Locks so that copying the camera value into the slider is not sent back.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.DeadPixelCorrection;
            AreCameraControlsLocked = false;
        }
        private void DeadPixelCorrection_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            // Skips the change made by the Loaded handler.
            if (AreCameraControlsLocked) { return; }
            UvcLib.DeadPixelCorrection = e.NewValue;
        }
        #endregion


        #region Gamma
        /// <summary>
        /// Gammas the bright light slider_ loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void GammaBrightLightSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // Locks so that copying the camera value into the slider is not sent back.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.GammaBrightLight;
            AreCameraControlsLocked = false;
        }
        /// <summary>
        /// Gammas the bright light slider_ value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RangeBaseValueChangedEventArgs"/> instance containing the event data.</param>
        private void GammaBrightLightSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            // Skips the change made by the Loaded handler.
            if (AreCameraControlsLocked) { return; }
            UvcLib.GammaBrightLight = e.NewValue;
        }
        private void LowLightGammaSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // Locks so that copying the camera value into the slider is not sent back.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LowLightGamma;
            AreCameraControlsLocked = false;
        }
        /// <summary>
        /// Low light gamma slider_ value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RangeBaseValueChangedEventArgs"/> instance containing the event data.</param>
        private void LowLightGammaSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            // Skips the change made by the Loaded handler.
            if (AreCameraControlsLocked) { return; }
            UvcLib.LowLightGamma = e.NewValue;
        }
        private void LowLightGammaBlackCorrectionSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // Locks so that copying the camera value into the slider is not sent back.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.LowLightGammaBlackCorrection;
            AreCameraControlsLocked = false;
        }
        private void LowLightGammaBlackCorrectionSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            // Skips the change made by the Loaded handler.
            if (AreCameraControlsLocked) { return; }
            UvcLib.LowLightGammaBlackCorrection = e.NewValue;
        }
        /// <summary>
        /// Gammas the black correction slider_ loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void GammaBlackCorrectionSlider_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            // Locks so that copying the camera value into the slider is not sent back.
            AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.GammaBlackCorrection;
            AreCameraControlsLocked = false;
        }
        /// <summary>
        /// Gammas the black correction slider_ value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RangeBaseValueChangedEventArgs"/> instance containing the event data.</param>
        private void GammaBlackCorrectionSlider_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e) {
            // Skips the change made by the Loaded handler.
            if (AreCameraControlsLocked) { return; }
            UvcLib.GammaBlackCorrection = e.NewValue;
        }
        #endregion
    }
}
