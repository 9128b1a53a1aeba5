using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Communication
{
    /// <summary>
    /// Finds the receivers plugged in over USB (vendor id 1A46, the id UsbPort expects) through the
    /// Windows SetupAPI. Windows only.
    /// </summary>
    public static class UsbUtilities
    {
        /// <summary>
        /// GUID_DEVINTERFACE_USB_DEVICE: every USB device exposes it, and its path opens the
        /// device's driver stack.
        /// </summary>
        private static Guid _usbDeviceInterface = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        private const string ReceiverVendorId = "VID_1A46";

        /// <summary>
        /// Device instance id (e.g. "USB\VID_1A46&amp;PID_0000\SN123") mapped to the device path
        /// that CreateFile opens; refreshed by GetAvailableDravirixOrTopconUsbReceivers.
        /// </summary>
        public static IDictionary<string, string> PresentDevicesList { get; private set; } =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Rebuilds PresentDevicesList from the receivers present now.
        /// </summary>
        public static void GetAvailableDravirixOrTopconUsbReceivers()
        {
            var devices = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var deviceSet = SetupDiGetClassDevs(ref _usbDeviceInterface, IntPtr.Zero, IntPtr.Zero,
                UsbNativeConstants.DigcfPresent | UsbNativeConstants.DigcfDeviceinterface);
            if (deviceSet == IntPtr.Zero || deviceSet == new IntPtr(-1))
            {
                PresentDevicesList = devices;
                return;
            }
            try
            {
                var interfaceData = new SpDeviceInterfaceData { cbSize = Marshal.SizeOf(typeof(SpDeviceInterfaceData)) };
                for (uint index = 0; SetupDiEnumDeviceInterfaces(deviceSet, IntPtr.Zero, ref _usbDeviceInterface, index, ref interfaceData); index++)
                {
                    var infoData = new SpDevinfoData { cbSize = Marshal.SizeOf(typeof(SpDevinfoData)) };
                    uint size = 0;
                    // The first call only reports the size of the detail block.
                    SetupDiGetDeviceInterfaceDetail(deviceSet, ref interfaceData, IntPtr.Zero, 0, ref size, ref infoData);
                    if (size == 0)
                        continue;
                    var detail = Marshal.AllocHGlobal((int) size);
                    try
                    {
                        // cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA_W: 8 on 64-bit, 6 on 32-bit.
                        Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                        if (!SetupDiGetDeviceInterfaceDetail(deviceSet, ref interfaceData, detail, size, ref size, ref infoData))
                            continue;
                        var devicePath = Marshal.PtrToStringUni(new IntPtr(detail.ToInt64() + 4));
                        var instanceId = new StringBuilder(UsbNativeConstants.LineLen);
                        int required;
                        if (!SetupDiGetDeviceInstanceId(deviceSet, ref infoData, instanceId, instanceId.Capacity, out required))
                            continue;
                        var id = instanceId.ToString();
                        if (id.IndexOf(ReceiverVendorId, StringComparison.OrdinalIgnoreCase) >= 0)
                            devices[id] = devicePath;
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(detail);
                    }
                }
            }
            finally
            {
                SetupDiDestroyDeviceInfoList(deviceSet);
            }
            PresentDevicesList = devices;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SpDeviceInterfaceData
        {
            public int cbSize;
            public Guid InterfaceClassGuid;
            public int Flags;
            public IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SpDevinfoData
        {
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, uint flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData,
            ref Guid interfaceClassGuid, uint memberIndex, ref SpDeviceInterfaceData deviceInterfaceData);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet,
            ref SpDeviceInterfaceData deviceInterfaceData, IntPtr deviceInterfaceDetailData,
            uint deviceInterfaceDetailDataSize, ref uint requiredSize, ref SpDevinfoData deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref SpDevinfoData deviceInfoData,
            StringBuilder deviceInstanceId, int deviceInstanceIdSize, out int requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
    }
}
