using System;

namespace Communication
{
    /// <summary>
    /// Numeric values passed to native USB driver and device-setup calls. Their exact values and
    /// widths must match what those calls expect.
    /// </summary>
    public static class UsbNativeConstants
    {
        public enum UsbioRequestRecipient
        {
            RecipientDevice = 0,
            RecipientInterface = 1,
            RecipientEndpoint = 2,
            RecipientOther = 3,
            /// <summary>
            /// Forces the enum to a 32-bit underlying size for interop.
            /// </summary>
            RecipientForce32BitEnum = 2000000000
        }

        /// <summary>Policy type</summary>
        public enum PolicyType : int
        {
            ShortPacketTerminate = 1,
            AutoClearStall = 2,
            PipeTransferTimeout = 3,
            IgnoreShortPackets = 4,
            AllowPartialReads = 5,
            AutoFlush = 6,
            RawIo = 7
        }

        /// <summary>Pipe type</summary>
        public enum UsbdPipeType : int
        {
           UsbdPipeTypeControl = 0,
    UsbdPipeTypeIsochronous = 1,
    UsbdPipeTypeBulk = 2,
    UsbdPipeTypeInterrupt = 3
        }

        /// <summary>Descriptor type: configuration</summary>
        public const int UsbConfigurationDescriptorType = 0x02;

        private const uint MethodBuffered = 0;
        private const uint MethodOutDirect = 2;
        private const uint UsbioIoctlBase = 0x800;
        private const uint FileAnyAccess = 0;
        private const uint FileDeviceUsbio = 0x00008094;

        public const uint FileAttributeNormal = 0x00000080;
        public const Int32 FileFlagOverlapped = 0x40000000;
        /// <summary>Device share mode: file cannot be shared</summary>
        public const UInt16 FileShareNone = 0x00000000;
        /// <summary>Device share mode: file can be shared to read</summary>
        public const UInt16 FileShareRead = 0x00000001;
        /// <summary>Device share mode: file can be shared to write</summary>
        public const UInt16 FileShareWrite = 0x00000002;

        public const uint GenericRead = 0x80000000;
        public const uint GenericWrite = 0x40000000;
        public const uint OpenExisting = 3;


        /// <summary>
        /// Packs a device I/O control code: device type in bits 16 and up, access in bits 14-15,
        /// function in bits 2-13 and method in bits 0-1.
        /// </summary>
        private static uint CtlCode(uint deviceType, uint function, uint method, uint access)
        {
            return (deviceType << 16) | (access << 14) | (function << 2) | method;
        }

        /// <summary>
        /// Driver-specific functions are offset by 0x800. Example: function 9 with buffered method
        /// gives 0x8094 &lt;&lt; 16 | 0x809 &lt;&lt; 2 | 0 = 0x80942024.
        /// </summary>
        private static uint UsbioIoctlCode(uint function, uint method)
        {
            return CtlCode(FileDeviceUsbio, UsbioIoctlBase + function, method, FileAnyAccess);
        }

        /// <summary>
        /// USB specific request - Set configuration
        /// I/O control code
        /// </summary>
        public static uint IoctlUsbioSetConfiguration = UsbioIoctlCode(9, MethodBuffered);

        /// <summary>USB specific request - Get descriptor</summary>
        public static uint IoctlUsbioGetDescriptor = UsbioIoctlCode(1, MethodOutDirect);

        /// <summary>USB specific request - Bind pipe</summary>
        public static uint IoctlUsbioBindPipe = UsbioIoctlCode(30, 0);

        /// <summary>Number of available pipes in a selected interface</summary>
        public const int UsbioMaxInterfaces = 32;

        /// <summary>Index to be used to access the USB configuration descriptor</summary>
        public const UInt16 ConfigIndex = 0;
        /// <summary>Number of interfaces to be accessed in the USB configuration descriptor</summary>
        public const Int32 ConfigNbOfInterfaces = 1;
        /// <summary>Index of the interface to be accessed in the USB configuration descriptor</summary>
        public const Int32 ConfigInterface = 0;
        /// <summary>Alternate setting for the interface to be accessed in the USB configuration descriptor</summary>
        public const Int32 ConfigAltSetting = 0;
        /// <summary>Buffer size for configuration descriptor</summary>
        public const Int32 ConfigTranSize = 0x1000;

        public static Int32 ErrorNoMoreFiles = 0x103;
        public static Int32 LineLen = 256;
        public static Int64 UsbioErrSuccess = 0;
        public const int DefaultSize = 4096;

        public static int DigcfDefault = 0x00000001;
        public static uint DigcfPresent = 0x00000002;
        public static int DigcfAllclasses = 0x00000004;
        public static int DigcfProfile = 0x00000008;
        public static uint DigcfDeviceinterface = 0x00000010;


        public static Int32 SpintActive = 0x00000001;
        public static Int32 SpintDefault = 0x00000002;
        public static Int32 SpintRemoved = 0x00000004;

        /// <summary>Infinite timeout (transaction will not timeout)</summary>
        public static uint INFINITE = 0xFFFFFFFF;
        /// <summary>Default size of I/O buffer</summary>
        public static Int32 BufferSize = 4096;
        /// <summary>Error code: error I/O pending</summary>
        public static Int64 ErrorIoPending = 997;
        /// <summary>
        /// Written in unchecked form so the value with the high bit set fits the unsigned type.
        /// </summary>
        public static uint ErrAlreadyConfigured = unchecked((uint)(0xe0001005));

        /// <summary>Error code: pipe already bound</summary>
        public static UInt64 UsbioErrAlreadyBound = unchecked((UInt64) (0xFFFFFFFFE0001008));
        /// <summary>Error code: invalid descriptor</summary>
        public static Int64 UsbioErrInvalidDescriptor = unchecked((uint)(0xe0001108));
        /// <summary>Error code: endpoint halted</summary>
        public static Int64 UsbioErrEndpointHalted = unchecked((uint)(0xe0000030));

        /// <summary>Timeout return code for <code>WaitForSingelObject</code></summary>
        public static Int64 WaitTimeout = 0x102;
    }
}
