/*
 * Gives the base chunk handler a header pattern of RE, ER or >> followed by three hex digits. It
 * maps >> headers to RTK and all other ids to TYMGNSS, and it validates only non-TYMGNSS chunks.
 */
using DorvoTor;
using DorvoTor.Enums;
using System.Text.RegularExpressions;

namespace Gnss
{
    public class GnssChunkHandler : TelnerenChunkHandler
    {
        private static Regex _chunkMask = new Regex(@"(RE|ER|>>)([0-9a-fA-F]{3})");
        public GnssChunkHandler() : base(_chunkMask)
        {
           
        }

        protected override RawGnssType SetRawGnssType(string id)
        {
            if (id == ">>")
            {
                return RawGnssType.RTK;
            }
            return RawGnssType.TYMGNSS; 
        }

        /// <summary>
        /// Because of the short-circuit, Validate is never called on TYMGNSS chunks.
        /// </summary>
        protected override bool CheckChunk(RawGnss chunk)
        {
            return chunk.Type == RawGnssType.TYMGNSS || chunk.Validate();
        }
    }
}
