// Replacement for the HidLibrary package (not served here), with only the members the program
// calls. It hands on to HidSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace HidLibrary
{
    public static class HidDevices
    {
        /// <summary>
        /// The connected HID devices with the vendor id and any of the product ids.
        /// </summary>
        public static IEnumerable<HidDevice> Enumerate(int vendorId, params int[] productIds)
        {
            return productIds
                .SelectMany(productId => HidSharp.DeviceList.Local.GetHidDevices(vendorId, productId))
                .Select(device => new HidDevice(device));
        }
    }

    public class HidDevice
    {
        private readonly HidSharp.HidDevice device;

        internal HidDevice(HidSharp.HidDevice device)
        {
            this.device = device;
            Attributes = new HidDeviceAttributes(device.ReleaseNumberBcd);
        }

        public HidDeviceAttributes Attributes { get; }

        /// <summary>
        /// The product string as UTF-16LE bytes, as the Windows HID API hands it.
        /// </summary>
        public bool ReadProduct(out byte[] data) => ReadString(device.GetProductName, out data);

        /// <summary>
        /// The serial number as UTF-16LE bytes, as the Windows HID API hands it.
        /// </summary>
        public bool ReadSerialNumber(out byte[] data) => ReadString(device.GetSerialNumber, out data);

        private static bool ReadString(Func<string> read, out byte[] data)
        {
            try
            {
                data = Encoding.Unicode.GetBytes(read());
                return true;
            }
            catch (IOException)
            {
                data = new byte[0];
                return false;
            }
        }
    }

    public class HidDeviceAttributes
    {
        internal HidDeviceAttributes(int version)
        {
            Version = version;
        }

        /// <summary>
        /// The device's release number as it reports it.
        /// </summary>
        public int Version { get; }
    }
}
