using System;
using Gnss;
using Utilities;

namespace Controllers.Receiver
{
    public class NewRcSpectrumCreator : GnssSpectrumFactory
    {
        /// <summary>
        /// The collector of the new ("Sp") spectrum; null on a construction failure after logging
        /// it.
        /// </summary>
        public override SpectrumBase FactoryMethod(IRcModel model)
        {
            try
            {
                return new NewRcSpectrum(model);
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
                return null;
            }
        }
    }
}
