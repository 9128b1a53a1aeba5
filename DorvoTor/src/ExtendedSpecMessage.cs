namespace DorvoTor
{
    /*
     * ============================================================================
     *  Extended spectrum attributes message
     * ============================================================================
     */
    public class ExtendedSpecMessage : TelnerenMessageBin
    {
        // ReSharper disable once InconsistentNaming
        public byte M;
        // ReSharper disable once InconsistentNaming
        public ExtSpecData[] S;

        /// <summary>
        /// Leaves S null and N and M zero; only the other constructor allocates them.
        /// </summary>
        public ExtendedSpecMessage(string header, byte cs) : base(header, cs)
        {
        }

        /// <summary>
        /// Allocates M blocks, each holding N samples in every array; m = 0 gives an empty array.
        /// </summary>
        public ExtendedSpecMessage(byte n, byte m, string header, byte cs) : this(header, cs)
        {
            N = n;
            M = m;
            S = new ExtSpecData[m];
            for (var i = 0; i < m; ++i)
            {
                S[i] = new ExtSpecData(n);
            }
        }

        /// <summary>
        /// Current frq, Hz
        /// </summary>
        public short CurrFrq { get; set; }

        /// <summary>
        /// Frq after tune, Hz
        /// </summary>
        public short FinalFrq { get; set; }

        /// <summary>
        /// Число отсчетов
        /// </summary>
        public byte N { get; set; }

        /// <summary>
        /// Not counted as an epoch message.
        /// </summary>
        public override bool IsEpoch => false;

        public class ExtSpecData
        {
            /// <summary>
            /// Дискреты
            /// </summary>
            public short[] Spec { get; set; }

            /// <summary>
            /// Минимальный уровень АРУ, коды ацп
            /// </summary>
            public byte[] Agcmin { get; set; }

            /// <summary>
            /// Максимальный уровень АРУ, коды ацп
            /// </summary>
            public byte[] Agcmax { get; set; }

            /// <summary>
            /// A negative n throws OverflowException.
            /// </summary>
            public ExtSpecData(short n)
            {
                Spec = new short[n];
                Agcmin = new byte[n];
                Agcmax = new byte[n];
            }
        }
    }
}
