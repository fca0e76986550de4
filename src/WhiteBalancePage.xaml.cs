/*
 * Connects the white-balance settings in UvcLib.WhiteBalance to this page's controls: a mode combo
 * box, gain, speed and dead-zone sliders, and a resizable region drawn over the camera view. Each
 * Loaded handler copies the current camera value into its control, and each change handler writes
 * the user's new value back. Loaded handlers set AreCameraControlsLocked while they assign values,
 * so the change events those assignments raise are not sent back to the camera. The region is
 * stored in a 120 by 68 grid and converted to and from the camera frame's on-screen size in both
 * directions.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using System;
using System.Drawing;
using System.Linq;
using Size = System.Drawing.Size;

namespace Gui
{
    public sealed partial class WhiteBalancePage : Page
    {
        /// <summary>
        /// True only while code, not the user, is setting control values. Change handlers return
        /// early while it is set.
        /// </summary>
        private bool AreCameraControlsLocked = false;
        /// <summary>
        /// Both the region and the camera view are shared singletons, so any handler this page
        /// attaches to them outlives the page unless it is detached.
        /// </summary>
        private ResizableRectangle region => ResizableRectangle.Singleton;
        private Camera cameraPanel => Camera.Singleton;

        public WhiteBalancePage(){
            this.InitializeComponent();
            this.region.SizeChanged += Region_SizeChanged;
            // Called directly with null arguments so the region is placed as soon as the page is
            // built. The handler does not use either argument.
            this.cameraPanel_Loaded(null, null);
        }

        private void cameraPanel_Loaded(object sender, RoutedEventArgs e)
        {
            this.AreCameraControlsLocked = true;

            // The camera keeps the region in a fixed 120 by 68 frame, which is scaled here to the
            // camera view's current pixel size. Convert.ToInt32 rounds these sizes, while
            // Region_SizeChanged truncates them with casts.
            var initRect = UvcLib.WhiteBalance.Region;
            var initFrame = new Rectangle(0, 0, 120, 68);
            var nextFrame = new Rectangle(0, 0, Convert.ToInt32(cameraPanel.Frame.ActualWidth), Convert.ToInt32(cameraPanel.Frame.ActualHeight));
            var nextRect = ResizableRectangle.ToCoordinateSystem(initRect, initFrame, nextFrame);
            this.Region_Loaded(this.region, nextRect);

            this.AreCameraControlsLocked = false;
        }

        /// <summary>
        /// Applies a rectangle already in screen coordinates to the region control. No scaling is
        /// done here.
        /// </summary>
        public void Region_Loaded(ResizableRectangle c, Rectangle r)
        {
            c.Position = new Point(r.X, r.Y);
            c.Width = r.Width;
            c.Height = r.Height;
        }

        /// <summary>
        /// Runs after the user finishes dragging or resizing the region. It maps the region from
        /// the view's pixel size back to the camera's 120 by 68 frame and stores it.
        /// </summary>
        private void Region_SizeChanged(object sender, DragCompletedEventArgs e)
        {
            var c = sender as ResizableRectangle;
            // Width and Height are truncated to whole pixels before the conversion.
            var initRect = new Rectangle(c.Position, new Size((int)c.Width, (int)c.Height));
            var initFrame = new Rectangle(0, 0, (int)cameraPanel.Frame.ActualSize.X, (int)cameraPanel.Frame.ActualSize.Y);
            var nextFrame = new Rectangle(0, 0, 120, 68);
            UvcLib.WhiteBalance.Region = ResizableRectangle.ToCoordinateSystem(initRect, initFrame, nextFrame);
        }

        private void ModeComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.AreCameraControlsLocked = true;
            string mode = UvcLib.WhiteBalance.Mode;
            // Selects the item whose text equals the camera's mode string. ElementAt(0) throws if
            // no item's text matches.
            this.modeComboBox.SelectedItem = this.modeComboBox.Items.Where(i => i.ToString() == mode).ElementAt(0);
            // Every mode other than "Manual" counts as automatic.
            this.ShowControls(this.modeComboBox.SelectedItem.ToString() != "Manual");
            this.AreCameraControlsLocked = false;
        }
        private void ModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.AreCameraControlsLocked) return;
            // The camera gets the newly added item, and visibility is then computed from
            // SelectedItem.
            UvcLib.WhiteBalance.Mode = e.AddedItems[0].ToString();
            this.ShowControls(this.modeComboBox.SelectedItem.ToString() != "Manual");
        }

        /// <summary>
        /// In automatic modes the region and auto panel are shown; in Manual only the manual panel
        /// is shown.
        /// </summary>
        private void ShowControls(bool isAutoOn)
        {
            this.region.Visibility = isAutoOn ? Visibility.Visible : Visibility.Collapsed;
            this.autoPanel.Visibility = isAutoOn ? Visibility.Visible : Visibility.Collapsed;
            this.manualPanel.Visibility = isAutoOn ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// The gain sliders follow the same pattern: Loaded reads under the lock, and ValueChanged
        /// writes unless the lock is set.
        /// </summary>
        private void RedGainSlider_Loaded(object sender, RoutedEventArgs e)
        {
            this.AreCameraControlsLocked = true;
            this.redGainSlider.Value = UvcLib.WhiteBalance.RedGain;
            this.AreCameraControlsLocked = false;
        }
        private void RedGainSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            if (this.AreCameraControlsLocked) return;
            UvcLib.WhiteBalance.RedGain = e.NewValue;
        }
        private void GreenGainSlider_Loaded(object sender, RoutedEventArgs e)
        {
            this.AreCameraControlsLocked = true;
            this.greenGainSlider.Value = UvcLib.WhiteBalance.GreenGain;
            this.AreCameraControlsLocked = false;
        }
        private void GreenGainSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            if (this.AreCameraControlsLocked) return;
            UvcLib.WhiteBalance.GreenGain = e.NewValue;
        }
        private void BlueGainSlider_Loaded(object sender, RoutedEventArgs e)
        {
            this.AreCameraControlsLocked = true;
            this.blueGainSlider.Value = UvcLib.WhiteBalance.BlueGain;
            this.AreCameraControlsLocked = false;
        }
        private void BlueGainSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            if (this.AreCameraControlsLocked) return;
            UvcLib.WhiteBalance.BlueGain = e.NewValue;
        }

        /// <summary>
        /// Reads the value through sender, not a named field, so sender must be a SeparatedSlider.
        /// </summary>
        public void SpeedSlider_Loaded(object sender, RoutedEventArgs e)
        {
            this.AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.WhiteBalance.Speed;
            this.AreCameraControlsLocked = false;
        }
        private void SpeedSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            if (this.AreCameraControlsLocked) return;
            UvcLib.WhiteBalance.Speed = e.NewValue;
        }
        private void DeadZoneSlider_Loaded(object sender, RoutedEventArgs e)
        {
            this.AreCameraControlsLocked = true;
            (sender as SeparatedSlider).Value = UvcLib.WhiteBalance.Deadzone;
            this.AreCameraControlsLocked = false;
        }
        private void DeadZoneSlider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            if (this.AreCameraControlsLocked) return;
            UvcLib.WhiteBalance.Deadzone = e.NewValue;
        }

        /// <summary>
        /// Detaches from the singleton region so a page that is gone no longer rewrites the camera
        /// region, and repeated page loads do not stack handlers.
        /// </summary>
        private void Unloaded(object sender, RoutedEventArgs e)
        {
            this.region.SizeChanged -= this.Region_SizeChanged;
        }

    }
}
