/*
 * Turns incoming byte blocks into text chunks that end at a terminator symbol, and keeps any
 * unterminated tail in a buffer for the next call. Each call decodes the new bytes as UTF-8 and
 * appends them to the buffer. It then cuts the text at its last terminator and, when SplitSymbols
 * is set, splits the cut part into pieces.
 */
using System;
using System.Text;
using Utilities;

namespace Communication {
    public class CharChunkHandler : IChunkHandler<string> {
        private string buffer = String.Empty;
        private object _locker = new object();

        public bool Datamode { get; set; }

        public char[] SplitSymbols { get; set; }

        public IChunk<string> ProcessData(byte[] data) {

            // In data mode, or for a lone ACK byte, no chunk is produced and the buffer is left as
            // it was.
            if (Datamode) {
                return null;
            }

            if (data.Length == 1 && data[0] == ACK) {
                return null;
            }


            string bufferedsValue = String.Empty;

            lock (_locker) {
                bufferedsValue = buffer + Encoding.UTF8.GetString(data);
            }


            string chunk = String.Empty;

            int fromIndex = bufferedsValue.Length - 1;
            // Example: buffer "ab" plus "c\nde" gives "abc\nde", whose last '\n' is at index 3, so
            // the chunk is "abc\n" and "de" stays buffered. With no terminator indexOfLast is -1,
            // the chunk stays empty and the whole text is kept.
            int indexOfLast = bufferedsValue.LastIndexOfAny(TerminateSymbols, fromIndex);
            if (indexOfLast >= 0) {
                chunk = bufferedsValue.Substring(0, indexOfLast + 1);
            }


            lock (_locker) {
                buffer = bufferedsValue.Substring(indexOfLast + 1);
            }

            Chunk<string> result = new Chunk<string>();
            // Without SplitSymbols the result holds one element, which is the empty string when no
            // terminator was found.
            result.Data = SplitSymbols == null
                ? new string[] {chunk}
                : chunk.Split(SplitSymbols);
            return result;
        }
        private static byte ACK = 0x06;
        private static byte NAK = 0x15;
        public char[] TerminateSymbols { get; set; } = {'\n', (char) NAK, ':', '#', '.'};

    }
}
