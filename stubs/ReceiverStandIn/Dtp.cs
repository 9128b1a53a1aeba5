// A stand-in for the GNSS receiver device: get, put and remove of files, the files going over DTP.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace ReceiverStandIn
{
    /// <summary>
    /// A DTP block: header 2 (4 for the last block), the block number from 0 (in the last block
    /// its byte count), the data padded to the block size, a CRC-16/XMODEM running over all
    /// blocks, then the end byte 3. Numbers and CRC are little-endian. The receiving side asks
    /// for the file with NAK and answers each block with ACK or NAK; 0x23 aborts.
    /// </summary>
    internal partial class ReceiverConnection
    {
        private const byte Ordinal = 2, Eob = 3, Last = 4, Ack = 6, Nak = 0x15, Abort = 0x23;
        private const int DtpTimeout = 10000, DtpTries = 10;

        /// <summary>
        /// The bytes received while a transfer runs (_inDtp: no command is read then). The ACK of
        /// the last block sent (_dtpLast) is the transfer's last byte.
        /// </summary>
        private BlockingCollection<byte> _dtp;
        private volatile bool _inDtp;
        private volatile bool _dtpLast;

        /// <summary>
        /// "get,path,{offset,,block}", "put,path,{size,block}", "remove,\"path\"". A refused one is
        /// answered ER; an accepted transfer answers with DTP alone, on its own thread.
        /// </summary>
        private void FileCommand(string command, string path, string args, string comment)
        {
            path = path.Trim('"');
            var numbers = args.Trim('{', '}').Split(',')
                .Select(a => int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0).ToArray();
            var block = numbers.Length > 1 && numbers.Last() > 0 ? numbers.Last() : 512;
            string error = null;
            byte[] data = null;
            if (command == "remove") error = _receiver.RemoveFile(path) ?? string.Empty;
            else if (command == "put" && !Receiver.Writable(path)) error = "{1,,wrong path}";
            else if (command == "get" && (data = _receiver.ReadFile(path)) == null) error = "{1,,no such file}";
            if (error != null)
            {
                Reply(error.Length > 0, comment, error);
                return;
            }
            if (command == "put" && path.StartsWith("/upgrade/")) _receiver.HoldReboot();
            _dtp = new BlockingCollection<byte>();
            _dtpLast = false;
            _inDtp = true;
            new Thread(() =>
            {
                try
                {
                    if (data != null) SendFile(data.Skip(numbers[0]).ToArray(), block);
                    else ReceiveFile(path, block);
                }
                finally
                {
                    _inDtp = false;
                }
            }) { IsBackground = true, Name = "receiver dtp" }.Start();
        }

        private void SendFile(byte[] data, int block)
        {
            if (Answer() != Nak) return;
            ushort crc = 0;
            for (int number = 0, pos = 0; ; number++, pos += block)
            {
                var last = data.Length - pos <= block;
                var count = last ? data.Length - pos : number;
                var frame = new byte[block + 3];
                frame[0] = last ? Last : Ordinal;
                frame[1] = (byte)count;
                frame[2] = (byte)(count >> 8);
                Array.Copy(data, pos, frame, 3, Math.Min(block, data.Length - pos));
                var next = Crc(crc, frame);
                _dtpLast = last;
                for (var tries = 0; ; tries++)
                {
                    if (tries == DtpTries) return;
                    var sent = (byte[])frame.Clone();
                    if (tries == 0 && number == _receiver.NoisyDataBlock) sent[3] ^= 0xFF;
                    var end = tries == 0 && number == _receiver.NoisyEndBlock ? (byte)0 : Eob;
                    Write(sent.Concat(BitConverter.GetBytes(next)).Concat(new[] { end }).ToArray(), false);
                    var answer = Answer();
                    if (answer == Ack) break;
                    if (answer != Nak) return;
                }
                crc = next;
                if (last) return;
            }
        }

        /// <summary>
        /// Stores the blocks under path once the last one is taken.
        /// </summary>
        private void ReceiveFile(string path, int block)
        {
            var data = new List<byte>();
            ushort crc = 0;
            var expected = 0;
            Write(new[] { Nak }, false);
            while (true)
            {
                var frame = new byte[block + 3];
                var tail = new byte[3];
                do
                {
                    if (!_dtp.TryTake(out frame[0], DtpTimeout) || frame[0] == Abort) return;
                } while (frame[0] != Ordinal && frame[0] != Last);
                if (!Take(frame, 1) || !Take(tail, 0)) return;
                var next = Crc(crc, frame);
                var number = (short)(frame[1] | frame[2] << 8);
                if (tail[2] != Eob || BitConverter.ToUInt16(tail, 0) != next || (frame[0] == Ordinal && number != expected))
                {
                    Write(new[] { Nak }, false);
                    continue;
                }
                crc = next;
                expected++;
                data.AddRange(frame.Skip(3).Take(frame[0] == Last ? number : block));
                if (frame[0] == Last)
                {
                    _receiver.WriteFile(path, data.ToArray());
                    _inDtp = false;
                }
                Write(new[] { Ack }, false);
                if (frame[0] == Last) return;
            }
        }

        private void DtpByte(byte b)
        {
            _dtp.Add(b);
            if (_dtpLast && b == Ack) _inDtp = false;
        }

        /// <summary>
        /// The next ACK, NAK or abort byte; 0 when none comes in time.
        /// </summary>
        private byte Answer()
        {
            while (_dtp.TryTake(out var b, DtpTimeout))
                if (b == Ack || b == Nak || b == Abort) return b;
            return 0;
        }

        private bool Take(byte[] buffer, int from)
        {
            for (var i = from; i < buffer.Length; i++)
                if (!_dtp.TryTake(out buffer[i], DtpTimeout)) return false;
            return true;
        }

        private static ushort Crc(ushort crc, byte[] bytes)
        {
            foreach (var b in bytes)
            {
                crc ^= (ushort)(b << 8);
                for (var i = 0; i < 8; i++) crc = (ushort)((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1);
            }
            return crc;
        }
    }
}
