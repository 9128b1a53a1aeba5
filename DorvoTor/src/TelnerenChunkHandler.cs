/*
 * Splits a byte stream into RawGnss chunks. Each ProcessData call appends its bytes to a buffer
 * and moves a window of RawGnss.HeaderLength bytes across it, using the supplied regex to read a
 * type id (group 1) and a hex body length (group 2) from each candidate header. Complete chunks
 * that pass CheckChunk are collected, and bytes from the final scan position onward are kept, so a
 * message split across reads is finished once the rest arrives. Successive calls on one instance
 * build on each other's leftover bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DorvoTor.Enums;
using Utilities;

namespace DorvoTor
{
    public class TelnerenChunkHandler : IChunkHandler<RawGnss>
    {
        private readonly Regex _chunkMask;

        public TelnerenChunkHandler(Regex chunkMask)
        {
            _chunkMask = chunkMask;
        }

        /// <summary>
        /// Holds bytes not yet consumed; at the end of each ProcessData call it is replaced with
        /// the unread tail.
        /// </summary>
        public List<byte> _waitingData = new List<byte>();

        #region protected
        public IChunk<RawGnss> ProcessData(byte[] data)
        {
            List<RawGnss> parcedChunks = new List<RawGnss>();

            _waitingData.AddRange(data);
            var currentPos = 0;
            var chunkHeader = new byte[RawGnss.HeaderLength];
            // A snapshot taken after appending, used for all copies; the loop bound's
            // _waitingData.Count equals its length until _waitingData is reassigned after the
            // loop.
            byte[] waitingDataArray = _waitingData.ToArray();

            while (_waitingData.Count - currentPos > RawGnss.HeaderLength) //If last header dans't exist in waiting data index of array will be out of range
            {
                Buffer.BlockCopy(waitingDataArray, currentPos, chunkHeader, 0, RawGnss.HeaderLength);
                string headerString = Encoding.UTF8.GetString(chunkHeader);

                var match = _chunkMask.Match(headerString);

                if (match.Success)
                {
                    int messLength;
                    // A match that fails the group count or the hex parse moves on by one byte
                    // to look for the next header.
                    if (match.Groups.Count == 3
                        && int.TryParse(match.Groups[2].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out messLength))
                    {
                        var chunk = new RawGnss();
                        chunk.Type = SetRawGnssType(match.Groups[1].Value);
                        chunk.Header = headerString;
                        chunk.Length = messLength;
                        // If the buffer doesn't yet hold the whole chunk, scanning stops with
                        // currentPos still on this header, so the header is kept and tried again
                        // on the next call.
                        if (chunk.RawLength <= _waitingData.Count - currentPos)
                        {
                            chunk.Raw = new byte[chunk.RawLength];
                            Buffer.BlockCopy(waitingDataArray, currentPos, chunk.Raw, 0, chunk.RawLength);
                            if (CheckChunk(chunk))
                            {
                                parcedChunks.Add(chunk);

                                // The scan moves past header and body; for example, a group 2 of
                                // "01A" advances it by HeaderLength + 26.
                                currentPos += RawGnss.HeaderLength;
                                currentPos += messLength;
                            }
                            else
                            {
                                // A chunk that fails validation is treated as a false header
                                // match, and stepping one byte looks for a header in the following
                                // bytes.
                                currentPos++;
                            }
                        }
                        else
                            break;
                    }
                    else
                        currentPos++;
                }
                else
                {
                    currentPos++;
                }
            }

            // Everything from currentPos onward, including a partial header at the end, becomes
            // the new buffer.
            var ms = new byte[waitingDataArray.Length - currentPos];
            Buffer.BlockCopy(waitingDataArray, currentPos, ms, 0, ms.Length);

            _waitingData = ms.ToList();

            if (parcedChunks.Count > 0)
                return new Chunk<RawGnss>()
                {
                    Data = parcedChunks.ToArray()
                };
            // Returns null, not an empty chunk, when no complete message was found.
            return null;
        }

        protected virtual RawGnssType SetRawGnssType(string id)
        {
            // Any id not listed falls to RawMess, which CheckChunk then validates.
            switch (id)
            {
                case ">>":
                    return RawGnssType.WrapMes;

                case "PM":
                    return RawGnssType.PmMess;

                case "JP":
                    return RawGnssType.JpMess;

                case "MF":
                    return RawGnssType.MfMess;

                case "ER":
                case "RE":
                    return RawGnssType.ReEr;

                case "$":
                    return RawGnssType.Nmea;
                default:
                    return RawGnssType.RawMess;
            }
        }

        protected virtual bool CheckChunk(RawGnss chunk)
        {
            // Only RawMess and JpMess chunks go through Validate; every other type is accepted
            // once its header matches and its bytes are present.
            if (chunk.Type == RawGnssType.RawMess || chunk.Type == RawGnssType.JpMess)
            {
                return (chunk.Validate());
            }
            return true;
        }

        #endregion
    }
}
