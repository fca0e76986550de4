/*
 * Exposes camera image settings to managed code as static properties that forward each read and
 * write to the native UvcCommandsLib.dll through P/Invoke. Plain properties pass a VideoProperty
 * code and a single double to GetProperty or SetProperty. The rest go through GetPropertyExtended
 * and SetPropertyExtended, which exchange an ExtendedVideoProperty code and a double array
 * marshalled as a SAFEARRAY. Wrappers convert between that array and the caller's type: bools
 * become 0 or 1, rectangles and points spread over consecutive elements, the white-balance mode
 * maps to names, and colour gains split into two bytes. Nothing is cached, and the nested
 * Exposure, WhiteBalance and LensShading classes only group related properties.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Gui
{
    public static class UvcLib
    {
        /// <summary>
        /// Returns the native result directly; no member of this class calls Initialize or checks
        /// its value before making the other native calls.
        /// </summary>
        [DllImport("UvcCommandsLib.dll")]
        public static extern bool Initialize();
        
        /// <summary>
        /// Private, so callers reach it only through the double properties below, each of which
        /// passes its own fixed VideoProperty code.
        /// </summary>
        [DllImport("UvcCommandsLib.dll")]
        private static extern void SetProperty(VideoProperty propertyId, double value);

        [DllImport("UvcCommandsLib.dll")]
        private static extern double GetProperty(VideoProperty propertyId);

        /// <summary>
        /// The native SAFEARRAY of doubles arrives as a managed array. The wrappers index into it
        /// without checking its length, so an array shorter than a wrapper expects throws
        /// IndexOutOfRangeException.
        /// </summary>
        [DllImport("UvcCommandsLib.dll")]
        [return: MarshalAs(UnmanagedType.SafeArray)]
        public static extern double[] GetPropertyExtended(ExtendedVideoProperty propertyId);

        /// <summary>
        /// Takes the whole value as one array: single-valued settings send one element, regions
        /// send four, points and green ratios send two, and colour gains send two bytes.
        /// </summary>
        [DllImport("UvcCommandsLib.dll")]
        public static extern void SetPropertyExtended(ExtendedVideoProperty propertyId, [MarshalAs(UnmanagedType.SafeArray)] double[] value);

        [DllImport("UvcCommandsLib.dll")]
        public static extern void SaveSettings();

        [DllImport("UvcCommandsLib.dll")]
        public static extern void ResetSettings();

        /// <summary>
        /// Returns an int that SetFactorySettings below discards.
        /// </summary>
        [DllImport("UvcCommandsLib.dll")]
        public static extern int SetRegister(int address, int value);

        [DllImport("UvcCommandsLib.dll")]
        private static extern bool SetPassword(StringBuilder password);
        /// <summary>
        /// Copies the string into a StringBuilder so the private native overload can receive the
        /// text as a character buffer; its bool result is passed back unchanged.
        /// </summary>
        public static bool SetPassword(string password)
        {
            return SetPassword(new StringBuilder(password));
        }
        /// <summary>
        /// Codes start at 0 and run consecutively, Brightness 0 through Gain 9. These numbers are
        /// what the native GetProperty and SetProperty receive, so inserting or reordering members
        /// changes which setting each property reaches.
        /// </summary>
        protected enum VideoProperty
        {
            Brightness = 0,
            Contrast,
            Hue,
            Saturation,
            Sharpness,
            Gamma,
            ColorEnable,
            WhiteBalance,
            BacklightCompensation,
            Gain
        }

        /// <summary>
        /// Starts at 1 rather than 0, so Mirror is 1, Flip 2 and Reboot 4. As with VideoProperty,
        /// the numeric value is the code sent to the native extended calls, so every member must
        /// keep its position.
        /// </summary>
        public enum ExtendedVideoProperty
        {
            Mirror = 1,
            Flip,
            I2c,
            Reboot,
            NoiseReduction,
            Password,
            DeadPixelCorrection,
            AutoExposure,
            ExposureReference,
            AnalogGainLimit,
            DigitalGainLimit,
            UpSpeed,
            DownSpeed,
            Hysteresis,
            AutoShutterSpeed,
            ShutterSpeed,
            FineShutter,
            AnalogGain,
            DigitalGain,
            BacklightCompensationRegion,
            WhiteBalanceRegion,
            WhiteBalanceMode,
            RedGain,
            GreenGain,
            BlueGain,
            WhiteBalanceSpeed,
            WhiteBalanceDeadzone,
            GammaBrightLight,
            GammaBlackCorrection,
            LowLightGamma,
            LowLightGammaBlackCorrection,
            SharpnessEdgeThreshold,
            SharpnessEdge,
            LensShading,
            LensShadingRedRatio,
            LensShadingGreenRatios,
            LensShadingBlueRatio,
            LensShadingScale,
            LensShadingPosition
        }
        /// <summary>
        /// Each getter and setter makes one native call with nothing cached, so a read straight
        /// after a write returns whatever the native side now reports.
        /// </summary>
        public static double Brightness
        {
            get => GetProperty(VideoProperty.Brightness);
            set => SetProperty(VideoProperty.Brightness, value);
        }
        public static double Contrast
        {
            get => GetProperty(VideoProperty.Contrast);
            set => SetProperty(VideoProperty.Contrast, value);
        }
        public static double Hue
        {
            get => GetProperty(VideoProperty.Hue);
            set => SetProperty(VideoProperty.Hue, value);
        }
        public static double Gamma
        {
            get => GetProperty(VideoProperty.Gamma);
            set => SetProperty(VideoProperty.Gamma, value);
        }
        public static double Saturation
        {
            get => GetProperty(VideoProperty.Saturation);
            set => SetProperty(VideoProperty.Saturation, value);
        }
        public static double Sharpness
        {
            get => GetProperty(VideoProperty.Sharpness);
            set => SetProperty(VideoProperty.Sharpness, value);
        }
        public static double BacklightCompensation
        {
            get => GetProperty(VideoProperty.BacklightCompensation);
            set => SetProperty(VideoProperty.BacklightCompensation, value);
        }
        public static bool IsMirrored
        {
            get => Convert.ToBoolean(GetPropertyExtended(ExtendedVideoProperty.Mirror)[0]);
            set => SetPropertyExtended(ExtendedVideoProperty.Mirror, new double[] { Convert.ToDouble(value) });
        }
        public static bool IsFlipped
        {
            get => Convert.ToBoolean(GetPropertyExtended(ExtendedVideoProperty.Flip)[0]);
            set => SetPropertyExtended(ExtendedVideoProperty.Flip, new double[] { Convert.ToDouble(value) });
        }
        /// <summary>
        /// Single-valued extended settings read element 0 of the returned array and write a
        /// one-element array.
        /// </summary>
        public static double NoiseReduction
        {
            get => GetPropertyExtended(ExtendedVideoProperty.NoiseReduction)[0];
            set => SetPropertyExtended(ExtendedVideoProperty.NoiseReduction, new double[] { value });
        }
        public static double DeadPixelCorrection
        {
            get => GetPropertyExtended(ExtendedVideoProperty.DeadPixelCorrection)[0];
            set => SetPropertyExtended(ExtendedVideoProperty.DeadPixelCorrection, new double[] { value });
        }
        public static double LowLightGamma
        {
            get => GetPropertyExtended(ExtendedVideoProperty.LowLightGamma)[0];
            set => SetPropertyExtended(ExtendedVideoProperty.LowLightGamma, new double[] { value });
        }
        public static double LowLightGammaBlackCorrection
        {
            get => GetPropertyExtended(ExtendedVideoProperty.LowLightGammaBlackCorrection)[0];
            set => SetPropertyExtended(ExtendedVideoProperty.LowLightGammaBlackCorrection, new double[] { value });
        }
        public static double SharpnessEdgeThreshold
        {
            get => GetPropertyExtended(ExtendedVideoProperty.SharpnessEdgeThreshold)[0];
            set => SetPropertyExtended(ExtendedVideoProperty.SharpnessEdgeThreshold, new double[] { value });
        }
        public static bool IsSharpnessEdgeOn
        {
            get => Convert.ToBoolean(GetPropertyExtended(ExtendedVideoProperty.SharpnessEdge)[0]);
            set => SetPropertyExtended(ExtendedVideoProperty.SharpnessEdge, new double[] { Convert.ToDouble(value) });
        }
        public static double GammaBrightLight
        {
            get => GetPropertyExtended(ExtendedVideoProperty.GammaBrightLight)[0];
            set => SetPropertyExtended(ExtendedVideoProperty.GammaBrightLight, new double[] { value });
        }
        public static double GammaBlackCorrection
        {
            get => GetPropertyExtended(ExtendedVideoProperty.GammaBlackCorrection)[0];
            set => SetPropertyExtended(ExtendedVideoProperty.GammaBlackCorrection, new double[] { value });
        }
        /// <summary>
        /// The array order is X, Y, Width, Height. Convert.ToInt32 rounds each double to the
        /// nearest integer, with halves going to the even neighbour, so 2.5 becomes 2 and 3.5
        /// becomes 4.
        /// </summary>
        public static Rectangle BacklightCompensationRegion
        {
            get
            {
                var coords = GetPropertyExtended(ExtendedVideoProperty.BacklightCompensationRegion);
                return new Rectangle(Convert.ToInt32(coords[0]), Convert.ToInt32(coords[1]), Convert.ToInt32(coords[2]), Convert.ToInt32(coords[3]));
            }
            // The setter sends the four integer fields in the same X, Y, Width, Height order the
            // getter reads them.
            set => SetPropertyExtended(ExtendedVideoProperty.BacklightCompensationRegion, new double[] { value.X, value.Y, value.Width, value.Height });
        }

        public static void SetFactorySettings()
        {
            // Writes the value 6 to register 240 and ignores the int that SetRegister returns.
            SetRegister(240, 6);
        }
        
        public static void Reboot()
        {
            // Sends a one-element array whose only element is 0.0.
            SetPropertyExtended(ExtendedVideoProperty.Reboot, new double[1]);
        }

        /// <summary>
        /// A non-static class holding only static members. It groups exposure settings, and each
        /// property calls the enclosing class's extended methods with its own code.
        /// </summary>
        public class Exposure
        {
            public static bool IsAutomatic
            {
                // Any nonzero value reads as automatic; the setter writes 1.0 or 0.0.
                get => Convert.ToBoolean(GetPropertyExtended(ExtendedVideoProperty.AutoExposure)[0]);
                set => SetPropertyExtended(ExtendedVideoProperty.AutoExposure, new double[] { Convert.ToDouble(value) });
            }
            public static double Reference
            {
                get => GetPropertyExtended(ExtendedVideoProperty.ExposureReference)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.ExposureReference, new double[] { value });
            }
            public static double AnalogGainLimit
            {
                get => GetPropertyExtended(ExtendedVideoProperty.AnalogGainLimit)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.AnalogGainLimit, new double[] { value });
            }
            public static double DigitalGainLimit
            {
                get => GetPropertyExtended(ExtendedVideoProperty.DigitalGainLimit)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.DigitalGainLimit, new double[] { value });
            }
            public static double UpSpeed
            {
                get => GetPropertyExtended(ExtendedVideoProperty.UpSpeed)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.UpSpeed, new double[] { value });
            }
            public static double DownSpeed
            {
                get => GetPropertyExtended(ExtendedVideoProperty.DownSpeed)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.DownSpeed, new double[] { value });
            }
            public static double Hysteresis
            {
                get => GetPropertyExtended(ExtendedVideoProperty.Hysteresis)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.Hysteresis, new double[] { value });
            }
            public static double FineShutter
            {
                get => GetPropertyExtended(ExtendedVideoProperty.FineShutter)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.FineShutter, new double[] { value });
            }
            public static double AnalogGain
            {
                get => GetPropertyExtended(ExtendedVideoProperty.AnalogGain)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.AnalogGain, new double[] { value });
            }
            public static double DigitalGain
            {
                get => GetPropertyExtended(ExtendedVideoProperty.DigitalGain)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.DigitalGain, new double[] { value });
            }
            /// <summary>
            /// Same bool encoding as IsAutomatic, using the AutoShutterSpeed code.
            /// </summary>
            public static bool IsAutomaticShutterSpeed
            {
                get => Convert.ToBoolean(GetPropertyExtended(ExtendedVideoProperty.AutoShutterSpeed)[0]);
                set => SetPropertyExtended(ExtendedVideoProperty.AutoShutterSpeed, new double[] { Convert.ToDouble(value) });
            }

            public static double ShutterSpeed
            {
                get => GetPropertyExtended(ExtendedVideoProperty.ShutterSpeed)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.ShutterSpeed, new double[] { value });
            }
        }
        public class WhiteBalance
        {
            /// <summary>
            /// Uses the same four-element X, Y, Width, Height layout and rounding as
            /// BacklightCompensationRegion, but with the WhiteBalanceRegion code.
            /// </summary>
            public static Rectangle Region
            {
                get
                {
                    var coords = GetPropertyExtended(ExtendedVideoProperty.WhiteBalanceRegion);
                    return new Rectangle(Convert.ToInt32(coords[0]), Convert.ToInt32(coords[1]), Convert.ToInt32(coords[2]), Convert.ToInt32(coords[3]));
                }
                set => SetPropertyExtended(ExtendedVideoProperty.WhiteBalanceRegion, new double[] { value.X, value.Y, value.Width, value.Height });
            }
            public static string Mode
            {
                // Codes 0 to 4 map to names. Any other value, including a fractional one such as
                // 1.5, matches no case and returns an empty string.
                get { switch (GetPropertyExtended(ExtendedVideoProperty.WhiteBalanceMode)[0]) { case 0: return "Auto"; case 1: return "Manual"; case 2: return "Push to white"; case 3: return "Push to white set"; case 4: return "Push to white manual"; default: return ""; } }
                set
                {
                    double wbVal;
                    // Names must match exactly, including case. An unrecognised string returns
                    // before any native call, so the device setting stays as it was.
                    switch (value)
                    {
                        case "Auto": wbVal = 0; break;
                        case "Manual": wbVal = 1; break;
                        case "Push to white": wbVal = 2; break;
                        case "Push to white set": wbVal = 3; break;
                        case "Push to white manual": wbVal = 4; break;
                        default: return;
                    }
                    SetPropertyExtended(ExtendedVideoProperty.WhiteBalanceMode, new double[] { wbVal });
                }
            }
            public static double RedGain
            {
                get
                {
                    // Each element is rounded to a UInt16, and Convert.ToUInt16 throws
                    // OverflowException for negatives or values above 65535. The later cast to
                    // byte keeps only the low 8 bits of each.
                    var values = GetPropertyExtended(ExtendedVideoProperty.RedGain).Select(Convert.ToUInt16).ToArray();
                    // On a little-endian machine BitConverter takes the first byte as the low one,
                    // so element 1 becomes the low byte and element 0 the high byte. For example,
                    // elements [1, 44] give bytes {44, 1}, which read as 1*256+44 = 300. Results
                    // of 0x8000 and above come out negative because ToInt16 is signed.
                    return BitConverter.ToInt16(new byte[] { (byte)values[1], (byte)values[0] });
                }
                set
                {
                    // Convert.ToUInt16 rounds value and throws OverflowException outside 0 to
                    // 65535. On a little-endian machine GetBytes puts the low byte first, so 300
                    // becomes {44, 1} and the array sent is [44, 1].
                    byte[] bytes = BitConverter.GetBytes(Convert.ToUInt16(value));
                    SetPropertyExtended(ExtendedVideoProperty.RedGain, new double[] { bytes[0], bytes[1] });
                }
            }
            public static double GreenGain
            {
                get
                {
                    // Decodes the two returned elements the same way as RedGain, with element 1 as
                    // the low byte.
                    var values = GetPropertyExtended(ExtendedVideoProperty.GreenGain).Select(Convert.ToUInt16).ToArray();
                    return BitConverter.ToInt16(new byte[] { (byte)values[1], (byte)values[0] });
                }
                set
                {
                    // Encodes the value the same way as the RedGain setter, low byte first on a
                    // little-endian machine.
                    byte[] bytes = BitConverter.GetBytes(Convert.ToUInt16(value));
                    SetPropertyExtended(ExtendedVideoProperty.GreenGain, new double[] { bytes[0], bytes[1] });
                }
            }
            public static double BlueGain
            {
                get
                {
                    // Decodes the two returned elements the same way as RedGain.
                    var values = GetPropertyExtended(ExtendedVideoProperty.BlueGain).Select(Convert.ToUInt16).ToArray();
                    return BitConverter.ToInt16(new byte[] { (byte)values[1], (byte)values[0] });
                }
                set
                {
                    // Encodes the value the same way as the RedGain setter.
                    byte[] bytes = BitConverter.GetBytes(Convert.ToUInt16(value));
                    SetPropertyExtended(ExtendedVideoProperty.BlueGain, new double[] { bytes[0], bytes[1] });
                }
            }
            public static double Speed
            {
                get => GetPropertyExtended(ExtendedVideoProperty.WhiteBalanceSpeed)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.WhiteBalanceSpeed, new double[] { value });
            }
            public static double Deadzone
            {
                get => GetPropertyExtended(ExtendedVideoProperty.WhiteBalanceDeadzone)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.WhiteBalanceDeadzone, new double[] { value });
            }
        }

        /// <summary>
        /// Groups the lens shading switch, ratios, scale and position under one non-static class
        /// that holds only static properties.
        /// </summary>
        public class LensShading
        {
            public static bool IsOn
            {
                // Any nonzero value reads as on; the setter writes 1.0 or 0.0.
                get => Convert.ToBoolean(GetPropertyExtended(ExtendedVideoProperty.LensShading)[0]);
                set => SetPropertyExtended(ExtendedVideoProperty.LensShading, new double[] { Convert.ToDouble(value) });
            }
            public static double RedRatio
            {
                get => GetPropertyExtended(ExtendedVideoProperty.LensShadingRedRatio)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.LensShadingRedRatio, new double[] { value });
            }
            /// <summary>
            /// The two values travel together: element 0 becomes Item1 and element 1 becomes Item2,
            /// and the setter sends them back in that same order.
            /// </summary>
            public static (double, double) GreenRatios
            {
                get
                { var ratios = GetPropertyExtended(ExtendedVideoProperty.LensShadingGreenRatios); return (ratios[0], ratios[1]); }
                set => SetPropertyExtended(ExtendedVideoProperty.LensShadingGreenRatios, new double[] { value.Item1, value.Item2 });
            }
            public static double BlueRatio
            {
                get => GetPropertyExtended(ExtendedVideoProperty.LensShadingBlueRatio)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.LensShadingBlueRatio, new double[] { value });
            }
            public static double Scale
            {
                get => GetPropertyExtended(ExtendedVideoProperty.LensShadingScale)[0];
                set => SetPropertyExtended(ExtendedVideoProperty.LensShadingScale, new double[] { value });
            }
            public static Point Position
            {
                get
                {
                    // Element 0 is X and element 1 is Y, each rounded to the nearest integer by
                    // Convert.ToInt32 as for the regions.
                    var coords = GetPropertyExtended(ExtendedVideoProperty.LensShadingPosition);
                    return new Point(Convert.ToInt32(coords[0]), Convert.ToInt32(coords[1]));
                }
                set => SetPropertyExtended(ExtendedVideoProperty.LensShadingPosition, new double[] { value.X, value.Y });
            }
        }
    }
}
