/*
 * Picks the spectrum implementation for a receiver model. Models reporting IsNewSpectrum get the
 * creator for the newer format, others get the older one, and the chosen creator's FactoryMethod
 * builds the SpectrumBase; construction errors are logged and give null.
 */
namespace Controllers
{
    using System;

    using Controllers.Receiver;

    using Gnss;

    using DorvoTor.Interfaces;

    using Utilities;

    public abstract class GnssSpectrumFactory
    {
        public abstract SpectrumBase FactoryMethod(IRcModel model);

        static public SpectrumBase CreateSpectrum(IRcModel model)
        {
            GnssSpectrumFactory gnssSpectrumFactory = model.IsNewSpectrum ? 
                            (GnssSpectrumFactory)new NewRcSpectrumCreator() : 
                            (GnssSpectrumFactory)new RcSpectrumCreator();
            try
            {
                return gnssSpectrumFactory?.FactoryMethod(model);
            }
            catch (Exception exc)
            {
                Logger.TraceError(exc);
            }

            return null; 
        }
    }
}
