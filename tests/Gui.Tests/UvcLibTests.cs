/*
 * Checks that UvcLib's static camera controls keep their values: one test sets each control and
 * reads it back, the other saves, changes and then resets.
 */
using Gui;
using Xunit;

namespace Gui.Tests
{
    // One class, so the tests that share the stand-in camera's state run one after another.
    public class UvcLibTests
    {
        [Fact]
        public void BasicControlsReadBackTheirOwnValues()
        {
            // Each test calls Initialize itself, so neither needs the other to have run first.
            Assert.True(UvcLib.Initialize());

            // Each control gets its own value, so reading one control's value through another
            // fails.
            UvcLib.Brightness = 11;
            UvcLib.Contrast = 22;
            UvcLib.Hue = 33;
            UvcLib.Saturation = 44;
            UvcLib.Sharpness = 55;
            UvcLib.Gamma = 66;
            UvcLib.BacklightCompensation = 77;

            Assert.Equal(11, UvcLib.Brightness);
            Assert.Equal(22, UvcLib.Contrast);
            Assert.Equal(33, UvcLib.Hue);
            Assert.Equal(44, UvcLib.Saturation);
            Assert.Equal(55, UvcLib.Sharpness);
            Assert.Equal(66, UvcLib.Gamma);
            Assert.Equal(77, UvcLib.BacklightCompensation);
        }

        [Fact]
        public void ResetSettingsGoesBackToTheSavedValues()
        {
            Assert.True(UvcLib.Initialize());
            UvcLib.Contrast = 5;
            UvcLib.SaveSettings();
            // Changed after saving, so the check only passes if reset gives back the saved 5, not
            // the last-set 9.
            UvcLib.Contrast = 9;

            UvcLib.ResetSettings();

            Assert.Equal(5, UvcLib.Contrast);
        }
    }
}
