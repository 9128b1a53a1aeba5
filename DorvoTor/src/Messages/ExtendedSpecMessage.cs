/*
 * Spectrum message whose data grid is M blocks of N samples. The sized constructor allocates the
 * grid, and IsEpoch reports false instead of the base class's true.
 */
namespace DorvoTor.Messages
{
    public class ExtendedSpecMessage : TelnerenMessageBin
    {
        public class ExtSpecData
        {
            public ExtSpecData(short n)
            {
                Spec = new short[n];
                Agcmin = new byte[n];
                Agcmax = new byte[n];
            }

            public short[] Spec { get; set; }
            public byte[] Agcmin { get; set; }
            public byte[] Agcmax { get; set; }
        }

        public ExtendedSpecMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        /// <summary>
        /// Allocates m ExtSpecData blocks, each with Spec, Agcmin and Agcmax arrays of n entries.
        /// For example, n=4 and m=2 give an S of length 2 holding four-element arrays. The
        /// header-only constructor leaves S null and N and M at zero.
        /// </summary>
        public ExtendedSpecMessage(byte n, byte m, string header, byte cs)
            : this(header, cs)
        {
            N = n;
            M = m;
            S = new ExtSpecData[m];
            for (var i = 0; i < m; i++)
            {
                S[i] = new ExtSpecData(n);
            }
        }

        public short CurrFrq { get; set; }
        public short FinalFrq { get; set; }
        public byte N { get; set; }
        public byte M;

        public ExtSpecData[] S;

        public override bool IsEpoch
        {
            get
            {
                return false;
            }
        }
    }
}
