using System;
using System.Runtime.InteropServices;

namespace Communication
{
    /// <summary>
    /// Marshalled layouts of the USB descriptors and the USBIO driver requests. Sizes and field
    /// order must match the driver: the USB descriptors are byte-packed.
    /// </summary>
    public static class UsbNativeStructures
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public int bInheritHandle;
        }

        /// <summary>
        /// DescriptorType is marshalled as one byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct USBIO_DESCRIPTOR_REQUEST
        {
            public UsbNativeConstants.UsbioRequestRecipient Recipient;
            public char DescriptorType;
            public byte DescriptorIndex;
            public ushort LanguageId;
        }

        /// <summary>9 bytes.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USB_CONFIGURATION_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public ushort wTotalLength;
            public byte bNumInterfaces;
            public byte bConfigurationValue;
            public byte iConfiguration;
            public byte bmAttributes;
            public byte MaxPower;
        }

        /// <summary>9 bytes.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USB_INTERFACE_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public byte bInterfaceNumber;
            public byte bAlternateSetting;
            public byte bNumEndpoints;
            public byte bInterfaceClass;
            public byte bInterfaceSubClass;
            public byte bInterfaceProtocol;
            public byte iInterface;
        }

        /// <summary>7 bytes.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UsbEndpointDescriptor
        {
            public byte bLength;
            public byte bDescriptorType;
            public byte bEndpointAddress;
            public byte bmAttributes;
            public ushort wMaxPacketSize;
            public byte bInterval;
        }

        /// <summary>
        /// The two endpoint descriptors (IN and OUT) that follow the interface descriptor.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UsbEndpointDescriptorArray
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UsbEndpointDescriptor[] EndPoints;
        }

        /// <summary>
        /// Configuration, interface and two endpoint descriptors: 9 + 9 + 14 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InConfBuffer
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] InBuffer1;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DescrBuffer
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] InBuffer1;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EndPointBuffer
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] InBuffer1;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USBIO_INTERFACE_SETTING
        {
            public ushort InterfaceIndex;
            public ushort AlternateSettingIndex;
            public uint MaximumTransferSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USBIO_SET_CONFIGURATION
        {
            public ushort ConfigurationIndex;
            public ushort NbOfInterfaces;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UsbNativeConstants.UsbioMaxInterfaces)]
            public USBIO_INTERFACE_SETTING[] InterfaceList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct UsbioBindPipe
        {
            public byte EndpointAddress;
        }
    }
}
