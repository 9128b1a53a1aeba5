using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using Utilities;
using LocalResources.Properties;

namespace Communication.Transport
{
    /// <summary>
    /// Класс для работы с USB для кабелей TOPCON или PelveLor
    /// </summary>
    public class UsbTransport : TransportBase
    {
        #region Variables

        /// <summary>
        /// Serializes SendBulk calls. The lock is taken per chunk, so the chunks of two concurrent
        /// SendSync calls can interleave.
        /// </summary>
        private readonly object _sendLocker = new object();

        private readonly string _id;

        /// <summary>
        /// Read and write use separate handles, each opened with FileShareNone. Each handle gets
        /// its own SetConfiguration and BindPipe call for its direction.
        /// </summary>
        private SafeFileHandle _usbIoFileRead;

        private SafeFileHandle _usbIoFileWrite;

        private readonly byte[] _buffer = new byte[4096];

        /// <summary>
        /// Non-null while a read loop runs: AsyncRead will not start a second loop, and
        /// ReadCompleted starts the next read only while this is set.
        /// </summary>
        private FileStream _fsDeviceRead;

        /// <summary>
        /// Replaced on each AsyncRead. ReadCompleted cancels it when the loop stops or on an
        /// IOException, and faults it on any other exception.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletion;

        private bool _disposed;
        #endregion

        #region .ctor

        public UsbTransport(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Конструктор для создания подключения по USB для переданного подключения
        /// </summary>
        /// <param name="properties">настройки</param>
        public UsbTransport(UsbProperties properties)
            : this(properties.Id)
        {
        }

        #endregion

        #region Base transport realization

        /// <summary>
        /// Completes synchronously; the device is set up on the calling thread.
        /// </summary>
        public override Task<bool> OpenAsync()
        {
            var res = IsOpen;
            if (!IsOpen)
                res = Initialize();
            return Task.FromResult(res);
        }

        public override bool Open()
        {
            try
            {
                if (!IsOpen)
                    IsOpen = Initialize();
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
            }
            return IsOpen;
        }

        /// <summary>
        /// After Dispose(bool) has run this always returns false, so a disposed instance cannot be
        /// reopened.
        /// </summary>
        public bool Initialize()
        {
            if (_disposed)
                return false;
            IsOpen = InitializeUsbReceiverHandleById(_id);
            return IsOpen;
        }

        /// <summary>
        /// Blocks until every chunk has been handed to WriteFile. Chunks are at most 4096 bytes.
        /// </summary>
        public override void SendBytes(byte[] bytes)
        {
            SendSync(bytes);
        }

        /// <summary>
        /// Starts the continuous read loop. The returned task ends only when the loop stops.
        /// </summary>
        public override async Task AsyncRead()
        {
            // radio is already started, skip
            if (_disposed)
                return;
            if (_fsDeviceRead != null)
                return;


            // isAsync must be true because the read handle was opened with the overlapped flag
            // (0x40000000, FILE_FLAG_OVERLAPPED).
            _fsDeviceRead = new FileStream(_usbIoFileRead, FileAccess.Read, 4096, true);
            // Created before the first read, since ReadCompleted may complete it.
            _taskCompletion = new TaskCompletionSource<bool>();
            BeginAsyncRead(ref _fsDeviceRead, 4096);
            try
            {
                using ((new CancellationTokenSource()).Token.Register(() => _taskCompletion.TrySetCanceled()))
                {
                    await _taskCompletion.Task;
                    Target.Complete();
                }
            }
            catch (TaskCanceledException ex)
            {
                // A loop stopped by cancellation (stream closed or I/O error) arrives here. Close
                // then releases the stream.
                Logger.TraceError(ex);
                Close();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
                Close();
            }
        }

        /// <summary>
        /// Closing the stream ends the pending read, and nulling it stops ReadCompleted from
        /// starting another. The device handles stay open until Dispose.
        /// </summary>
        public override void Close()
        {
            if (_fsDeviceRead != null)
            {
                _fsDeviceRead.Close();
                _fsDeviceRead = null;
            }
            IsOpen = false;
            base.Close();
        }
        #endregion

        #region Usb realization

        /// <summary>
        /// Allocates a new buffer on each call. The state object carries the stream and buffer to
        /// ReadCompleted.
        /// </summary>
        public IAsyncResult BeginAsyncRead(ref FileStream fs, int iBufLen)
        {
            var obj = new SyncObjT { Fs = fs, Buf = new byte[iBufLen] };
            return fs.BeginRead(obj.Buf, 0, iBufLen, ReadCompleted, obj);
        }

        /// <summary>
        /// Runs as the BeginRead callback. The next read starts only after ProduceAsync has
        /// finished, so at most one read is outstanding and chunks are produced in arrival order.
        /// Because this is async void, every exception must be caught here.
        /// </summary>
        protected async void ReadCompleted(IAsyncResult iResult)
        {
            if (_disposed)
                return;
            var syncObj = (SyncObjT) iResult.AsyncState;
            try
            {
                var rc = syncObj.Fs.EndRead(iResult);
                // rc can be less than the buffer length, so only the bytes actually received are
                // passed on.
                var buffer = syncObj.Buf.Take(rc).ToArray();
                await ProduceAsync(buffer);
                //Если объект не освобождён и поток чтения открыт, то запускаем заново
                if (!_disposed && _fsDeviceRead != null)
                {
                    BeginAsyncRead(ref syncObj.Fs, syncObj.Buf.Length);
                }
                else
                {
                    // Ends AsyncRead through cancellation.
                    _taskCompletion.SetCanceled();
                }
            }
            catch (IOException e)
            {
                Logger.TraceError(e);

                // An I/O error is treated as a lost device: the loop ends and AsyncRead closes the
                // transport.
                _taskCompletion.SetCanceled();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
                // Any other error faults the task. AsyncRead logs it and closes.
                _taskCompletion.SetException(ex);
            }
        }

        /// <summary>
        /// Инициализация дескриптора устройства для передачи данных
        /// </summary>
        public bool InitializeUsbReceiverHandleById(string receverId)
        {
            // Every failure returns false. Error is set only for an unknown id or a failed device
            // setup; exceptions are swallowed without setting it.
            try
            {
                if (string.IsNullOrEmpty(receverId))
                    throw new ArgumentNullException();

                // Refreshes PresentDevicesList before the lookup. receverId must be a key of that
                // list.
                UsbUtilities.GetAvailableDravirixOrTopconUsbReceivers();
                string deviceName;
                if (!UsbUtilities.PresentDevicesList.TryGetValue(receverId, out deviceName))
                {
                    Error = Resources.UsbNotConnectedString;
                    return false;
                }
                _usbIoFileWrite = GetWriteDeviceHandle(deviceName);
                _usbIoFileRead = GetReadDeviceHandle(deviceName);

                var result = InitializeDevice();
                if (result == UsbNativeConstants.UsbioErrSuccess)
                    return true;

                // Any nonzero code other than UsbioErrAlreadyBound gives the generic message
                // naming the id.
                var errStr = string.Format(Resources.UsbConnectionError, _id);
                if (result == (long) UsbNativeConstants.UsbioErrAlreadyBound)
                    errStr = Resources.PortBusyString;

                Dispose();

                Error = errStr;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Инициализация устройства. Конфигурирование и установка пайпов
        /// </summary>
        private long InitializeDevice()
        {
            // Order matters: the configuration is set first, then descriptors are read, then pipes
            // are bound. The first failing code is returned.
            try
            {
                var result = SetConfiguration();
                if (result != UsbNativeConstants.UsbioErrSuccess)
                    return result;

                // Descriptor type 2 is the configuration descriptor in the USB standard.
                var requestDescriptor = new UsbNativeStructures.USBIO_DESCRIPTOR_REQUEST
                {
                    Recipient = UsbNativeConstants.UsbioRequestRecipient.RecipientDevice,
                    DescriptorType = (char)UsbNativeConstants.UsbConfigurationDescriptorType
                };

                var configDescriptor = new UsbNativeStructures.USB_CONFIGURATION_DESCRIPTOR();
                // 32 bytes holds a configuration descriptor (9), one interface descriptor (9) and
                // two endpoint descriptors (2 × 7): 9 + 9 + 14 = 32.
                var buffer = new UsbNativeStructures.InConfBuffer { InBuffer1 = new byte[32] };

                result = GetConfigurationDescriptor(ref requestDescriptor, ref configDescriptor, ref buffer);
                if (result != UsbNativeConstants.UsbioErrSuccess)
                    return result;

                var interfaceDescriptor = GetInterfaceDescriptor(buffer, configDescriptor);

                if (result != UsbNativeConstants.UsbioErrSuccess)
                    return result;

                UsbNativeStructures.UsbEndpointDescriptorArray endPointsArray;
                result = GetEndPointsArray(configDescriptor, interfaceDescriptor, buffer, out endPointsArray);
                if (result != UsbNativeConstants.UsbioErrSuccess)
                    return result;

                byte endpointAddressWrite;
                byte endpointAddressRead;

                // Picks the bulk IN address for reading and the bulk OUT address for writing.
                result = GetEndPoints(interfaceDescriptor.bNumEndpoints, endPointsArray, out endpointAddressWrite,
                    out endpointAddressRead);

                if (result != UsbNativeConstants.UsbioErrSuccess)
                    return result;

                result = BindPipes(endpointAddressRead, endpointAddressWrite);

                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opened without the overlapped flag, so WriteFile on this handle completes synchronously.
        /// </summary>
        internal static SafeFileHandle GetWriteDeviceHandle(string devicePathName)
        {
            var securityAttributes = new UsbNativeStructures.SECURITY_ATTRIBUTES();
            return UsbNativeUtilities.CreateFile(
                devicePathName,
                UsbNativeConstants.GenericWrite, //тип доступа к файлу
                UsbNativeConstants.FileShareNone,//режим совместного доступа к файлу
                ref securityAttributes,//указатель на структуру SECURITY_ATTRIBUTES
                UsbNativeConstants.OpenExisting, //действие, которое нужно произвести 
                // атрибуты и флаги файла
                0,//Файл без всяких атрибутов
                IntPtr.Zero
                );
        }

        /// <summary>
        /// Opened overlapped so that FileStream can read it asynchronously.
        /// </summary>
        internal static SafeFileHandle GetReadDeviceHandle(string devicePathName)
        {
           var securityAttributes = new UsbNativeStructures.SECURITY_ATTRIBUTES();
            securityAttributes.nLength = Marshal.SizeOf(securityAttributes);

            return UsbNativeUtilities.CreateFile(
                devicePathName,
                UsbNativeConstants.GenericRead, //тип доступа к файлу
                UsbNativeConstants.FileShareNone, //режим совместного доступа к файлу
                ref securityAttributes, //указатель на структуру SECURITY_ATTRIBUTES
                UsbNativeConstants.OpenExisting, //действие, которое нужно произвести
                // атрибуты и флаги файла
                UsbNativeConstants.FileFlagOverlapped,//использовать перекрываемый ввод-вывод с возможностью распаралелливания различных I/O операций.
                IntPtr.Zero
                );

        }

        /// <summary>
        /// Sends the same configuration through both handles. If only the first call fails, its
        /// error is kept; if the second fails, its error replaces the first. A device that reports
        /// it is already configured counts as success.
        /// </summary>
        private long SetConfiguration()
        {
            long result = UsbNativeConstants.UsbioErrSuccess;

            var setConfiguration = new UsbNativeStructures.USBIO_SET_CONFIGURATION()
            {
                ConfigurationIndex = UsbNativeConstants.ConfigIndex,
                NbOfInterfaces = UsbNativeConstants.ConfigNbOfInterfaces,
                InterfaceList = new UsbNativeStructures.USBIO_INTERFACE_SETTING[UsbNativeConstants.UsbioMaxInterfaces]
            };

            setConfiguration.InterfaceList[0].InterfaceIndex = UsbNativeConstants.ConfigInterface;
            setConfiguration.InterfaceList[0].AlternateSettingIndex = UsbNativeConstants.ConfigAltSetting;
            // Matches the 4096-byte read buffer and send chunk size.
            setConfiguration.InterfaceList[0].MaximumTransferSize = UsbNativeConstants.ConfigTranSize;

            var setConfigurationSize = Marshal.SizeOf(setConfiguration);
            var setConfigurationPointer = Marshal.AllocHGlobal(setConfigurationSize);
            Marshal.StructureToPtr(setConfiguration, setConfigurationPointer, false);
            uint bytesReturned = 0;

            if (
                !UsbNativeUtilities.DeviceIoControl(
                    _usbIoFileWrite.DangerousGetHandle(),
                    UsbNativeConstants.IoctlUsbioSetConfiguration,
                    setConfigurationPointer,
                    (uint) setConfigurationSize,
                    IntPtr.Zero,
                    0,
                    ref bytesReturned,
                    IntPtr.Zero))
            {
                result = Marshal.GetLastWin32Error();
            }

            if (
            !UsbNativeUtilities.DeviceIoControl(
                _usbIoFileRead.DangerousGetHandle(),
                    UsbNativeConstants.IoctlUsbioSetConfiguration,
                    setConfigurationPointer,
                    (uint) setConfigurationSize,
                    IntPtr.Zero,
                    0,
                    ref bytesReturned,
                    IntPtr.Zero))
            {
                result = Marshal.GetLastWin32Error();
            }

            if (result == unchecked((int) UsbNativeConstants.ErrAlreadyConfigured))
            {
                result = UsbNativeConstants.UsbioErrSuccess;
            }

            Marshal.FreeHGlobal(setConfigurationPointer);

            return result;
        }

        /// <summary>
        /// Makes two requests. The first reads only the fixed configuration header to learn
        /// wTotalLength. The second reads min(buffer size, wTotalLength) bytes of the full
        /// descriptor set, e.g. wTotalLength 32 with a 32-byte buffer reads 32 bytes.
        /// </summary>
        private long GetConfigurationDescriptor(
            ref UsbNativeStructures.USBIO_DESCRIPTOR_REQUEST requestDescriptor,
            ref UsbNativeStructures.USB_CONFIGURATION_DESCRIPTOR configDescriptor,
            ref UsbNativeStructures.InConfBuffer buffer)
        {
            long result = UsbNativeConstants.UsbioErrSuccess;

            uint bytesReturned = 0;

            var requestDescriptorSize = Marshal.SizeOf(requestDescriptor);
            var requestDescriptorPointer = Marshal.AllocHGlobal(requestDescriptorSize);
            Marshal.StructureToPtr(requestDescriptor, requestDescriptorPointer, false);

            var configDescriptorSize = Marshal.SizeOf(configDescriptor);
            var configDescriptorPointer = Marshal.AllocHGlobal(configDescriptorSize);
            Marshal.StructureToPtr(configDescriptor, configDescriptorPointer, false);

            uint ioctl = UsbNativeConstants.IoctlUsbioGetDescriptor;

            if (!UsbNativeUtilities.DeviceIoControl(_usbIoFileWrite.DangerousGetHandle(), ioctl, requestDescriptorPointer,
                    (uint) requestDescriptorSize, configDescriptorPointer, (uint) configDescriptorSize, ref bytesReturned,
                    IntPtr.Zero)
                || bytesReturned != (uint) configDescriptorSize)
            {
                result = UsbNativeConstants.UsbioErrInvalidDescriptor;
            }

            // заполняем дескриптор соответсвующими данными, из буфера
            configDescriptor = (UsbNativeStructures.USB_CONFIGURATION_DESCRIPTOR)
                Marshal.PtrToStructure(configDescriptorPointer, typeof (UsbNativeStructures.USB_CONFIGURATION_DESCRIPTOR));

            int totalLength = configDescriptor.wTotalLength;
            // requestSize is the byte count requested and allocated. It never exceeds the buffer,
            // so a longer descriptor set is truncated.
            int requestSize = Math.Min(Marshal.SizeOf(buffer), totalLength);

            var pBuffer = Marshal.AllocHGlobal(requestSize);
            Marshal.StructureToPtr(buffer, pBuffer, false);

            if (!UsbNativeUtilities.DeviceIoControl(_usbIoFileWrite.DangerousGetHandle(), ioctl, requestDescriptorPointer,
                    (uint) requestDescriptorSize, pBuffer, (uint) requestSize, ref bytesReturned, IntPtr.Zero))
            {
                result = Marshal.GetLastWin32Error();
            }

            buffer = (UsbNativeStructures.InConfBuffer) Marshal.PtrToStructure(pBuffer, typeof (UsbNativeStructures.InConfBuffer));

            Marshal.FreeHGlobal(configDescriptorPointer);
            Marshal.FreeHGlobal(pBuffer);
            Marshal.FreeHGlobal(requestDescriptorPointer);

            return result;
        }

        /// <summary>
        /// The interface descriptor directly follows the configuration descriptor, at offset
        /// bLength (9 in the USB standard).
        /// </summary>
        private static UsbNativeStructures.USB_INTERFACE_DESCRIPTOR GetInterfaceDescriptor(
            UsbNativeStructures.InConfBuffer buffer, UsbNativeStructures.USB_CONFIGURATION_DESCRIPTOR configDescriptor)
        {
            UsbNativeStructures.USB_INTERFACE_DESCRIPTOR ifDescriptor = new UsbNativeStructures.USB_INTERFACE_DESCRIPTOR();

            UsbNativeStructures.DescrBuffer descrBuffer = new UsbNativeStructures.DescrBuffer
            {
                InBuffer1 = new byte[10]
            };       

            Buffer.BlockCopy(buffer.InBuffer1, configDescriptor.bLength, descrBuffer.InBuffer1, 0, descrBuffer.InBuffer1.Length);

            var ifDescriptorSize = Marshal.SizeOf(ifDescriptor);
            var  ifDescriptorPointer = Marshal.AllocHGlobal(ifDescriptorSize);
            Marshal.StructureToPtr(descrBuffer, ifDescriptorPointer, false);

            UsbNativeStructures.USB_INTERFACE_DESCRIPTOR res =
                (UsbNativeStructures.USB_INTERFACE_DESCRIPTOR)
                    Marshal.PtrToStructure(ifDescriptorPointer, typeof (UsbNativeStructures.USB_INTERFACE_DESCRIPTOR));

            Marshal.FreeHGlobal(ifDescriptorPointer);
            return res;
        }

        /// <summary>
        /// Endpoint descriptors start after the configuration and interface descriptors: offset 9 +
        /// 9 = 18. The remainder must be exactly numEndpoints descriptors, e.g. 32 − 18 = 14 = 2 ×
        /// 7. At least two endpoints are required, one IN and one OUT. The array is filled even on
        /// failure, so callers must check the result.
        /// </summary>
        private static long GetEndPointsArray(UsbNativeStructures.USB_CONFIGURATION_DESCRIPTOR configDescriptor,
            UsbNativeStructures.USB_INTERFACE_DESCRIPTOR interDescriptor,
            UsbNativeStructures.InConfBuffer buffer,
            out UsbNativeStructures.UsbEndpointDescriptorArray endPointsArray)
        {
            long result = UsbNativeConstants.UsbioErrSuccess;

            var cTotal = configDescriptor.wTotalLength;
            var numEndpoints = interDescriptor.bNumEndpoints;
            var dwOffset = configDescriptor.bLength + interDescriptor.bLength;

            var endpointDescriptorSize = Marshal.SizeOf(new UsbNativeStructures.UsbEndpointDescriptor());

            if ((numEndpoints < 2) || cTotal - dwOffset != numEndpoints*endpointDescriptorSize)
            {
                result = UsbNativeConstants.UsbioErrEndpointHalted;
            }

            endPointsArray = new UsbNativeStructures.UsbEndpointDescriptorArray();
            var endPointBuffer = new UsbNativeStructures.EndPointBuffer {InBuffer1 = new byte[14]};

            Buffer.BlockCopy(buffer.InBuffer1, dwOffset, endPointBuffer.InBuffer1, 0, endPointBuffer.InBuffer1.Length);

            var endPointsPointer = Marshal.AllocHGlobal(Marshal.SizeOf(endPointsArray));
            Marshal.StructureToPtr(endPointBuffer, endPointsPointer, false);

            endPointsArray =
                (UsbNativeStructures.UsbEndpointDescriptorArray)
                    Marshal.PtrToStructure(endPointsPointer, typeof (UsbNativeStructures.UsbEndpointDescriptorArray));

            Marshal.FreeHGlobal(endPointsPointer);
            return result;
        }


        /// <summary>
        /// An address stays 0 if no bulk endpoint of that direction is found.
        /// </summary>
        private static long GetEndPoints(int cEndpoints, UsbNativeStructures.UsbEndpointDescriptorArray endPointsDArray, out byte endpointAddressWrite, out byte endpointAddressRead)
        {
            long result = UsbNativeConstants.UsbioErrSuccess;

            endpointAddressWrite = 0;
            endpointAddressRead = 0;

            var endpointDescriptorSize = Marshal.SizeOf(new UsbNativeStructures.UsbEndpointDescriptor());

            for (int totEnd = 0; totEnd < cEndpoints; totEnd++)
            {
                if (endPointsDArray.EndPoints[totEnd].bLength != endpointDescriptorSize)
                {
                    result = UsbNativeConstants.UsbioErrEndpointHalted;
                }

                // bits 0:1 == 10 => "bulk" endpoint
                if ((endPointsDArray.EndPoints[totEnd].bmAttributes & 0x3) == 0x2)
                {
                    // bit 7 = direction
                    if ((endPointsDArray.EndPoints[totEnd].bEndpointAddress & 0x80) > 0)
                    {
                        endpointAddressRead = endPointsDArray.EndPoints[totEnd].bEndpointAddress; // address of IN endpoint
                    }
                    else
                    {
                        endpointAddressWrite = endPointsDArray.EndPoints[totEnd].bEndpointAddress;    // address of OUT endpoint
                    }
                }
                if (endpointAddressRead + endpointAddressWrite == 2)
                    break;
            }

            return result;
        }

        /// <summary>
        /// The IN endpoint is bound to the read handle and the OUT endpoint to the write handle,
        /// matching the access each handle was opened with. If both binds fail, the second error is
        /// returned.
        /// </summary>
        private long BindPipes(byte endpointAddressRead, byte endpointAddressWrite)
        {
            long result = UsbNativeConstants.UsbioErrSuccess;
            uint bytesReturned = 0;

            var usbioBindPipe = new UsbNativeStructures.UsbioBindPipe {EndpointAddress = endpointAddressRead};
            var usbioBindPipeSize = Marshal.SizeOf(usbioBindPipe);
            var usbioBindPipePointer = Marshal.AllocHGlobal(usbioBindPipeSize);
            Marshal.StructureToPtr(usbioBindPipe, usbioBindPipePointer, false);

            if (
                !UsbNativeUtilities.DeviceIoControl(
                    _usbIoFileRead.DangerousGetHandle(),
                    UsbNativeConstants.IoctlUsbioBindPipe,
                    usbioBindPipePointer,
                    (uint) usbioBindPipeSize,
                    IntPtr.Zero,
                    0,
                    ref bytesReturned,
                    IntPtr.Zero)
                )
            {
                result = Marshal.GetLastWin32Error();
            }

            var usbioBindPipeOut = new UsbNativeStructures.UsbioBindPipe {EndpointAddress = endpointAddressWrite};
            var usbioBindPipeSizeOut = Marshal.SizeOf(usbioBindPipeOut);
            var usbioBindPipePointerOut = Marshal.AllocHGlobal(usbioBindPipeSizeOut);
            Marshal.StructureToPtr(usbioBindPipeOut, usbioBindPipePointerOut, false);

            if (
                !UsbNativeUtilities.DeviceIoControl(
                    _usbIoFileWrite.DangerousGetHandle(),
                    UsbNativeConstants.IoctlUsbioBindPipe,
                    usbioBindPipePointerOut,
                    (uint) usbioBindPipeSizeOut,
                    IntPtr.Zero,
                    0,
                    ref bytesReturned,
                    IntPtr.Zero)
                )
            {
                result = Marshal.GetLastWin32Error();
            }

            Marshal.FreeHGlobal(usbioBindPipePointer);
            Marshal.FreeHGlobal(usbioBindPipePointerOut);

            return result;
        }
        #endregion

        #region Send receive/ Parsing/ Validation data

        /// <summary>
        /// Uses the third backslash-separated field of the id when present, otherwise the whole id;
        /// e.g. "a\b\c\d" gives "USB:c".
        /// </summary>
        public override string ChannelInfo
        {
            get
            {
                // ReSharper disable once PossibleNullReferenceException
                var manufacturer = _id;
                var dataFields = _id.Split('\\');
                if (dataFields.Length >= 3)
                    manufacturer = dataFields[2];
                return string.Format(CultureInfo.InstalledUICulture, "USB:{0}", manufacturer);
            }
        }

        /// <summary>
        /// Отправка байтового массива данных
        /// </summary>
        private void SendSync(byte[] bytes)
        {
            // Splits into 4096-byte chunks: 10000 bytes are sent as 4096, 4096 and 1808. An empty
            // array still produces one SendBulk with zero bytes.
            while (bytes.Length > 4096)
            {
                var sendArr = bytes.Take(4096).ToArray();
                SendBulk(sendArr);
                bytes = bytes.Skip(4096).ToArray();
            }
            SendBulk(bytes);
        }


        // синхронизирующая отправка 
        private void SendBulk(byte[] bytes)
        {
            lock (_sendLocker)
            {
                try
                {
                    NativeOverlapped nativeOverlapped = new NativeOverlapped();

                    uint noOfBytesWritten;
                    // Exceptions are logged and not rethrown, so the caller gets no failure
                    // signal.
                    UsbNativeUtilities.WriteFile(_usbIoFileWrite.DangerousGetHandle(), bytes, (uint) bytes.Length,
                        out noOfBytesWritten, ref nativeOverlapped);
                }
                catch (Exception ex)
                {
                    Logger.TraceError(ex);
                }
            }
        }
        #endregion

        #region Disposable pattern

        /// <summary>
        /// The handles are released only once, on the first call with disposing true, while the
        /// base is called every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_usbIoFileRead != null)
                    {
                        _usbIoFileRead.Dispose();
                    }
                    if (_usbIoFileWrite != null)
                    {
                        _usbIoFileWrite.Dispose();
                    }
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
