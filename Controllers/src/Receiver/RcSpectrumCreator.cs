/*
 * Creates RcSpectrum instances for a receiver model, logging any construction failure and
 * returning null in that case.
 */
using System;
using Gnss;
using Utilities;
using SpectraInterfaces;

namespace Controllers.Receiver
{
	public class RcSpectrumCreator : GnssSpectrumFactory
	{
		public override SpectrumBase FactoryMethod(IRcModel model)
		{
            SpectrumBase specto = null;
            try {
                specto = new RcSpectrum(model);
                var spectrum = specto;
                // Clearing specto hands the new object to the caller, so the finally block leaves
                // it undisposed.
                specto = null;
                return spectrum; }
            catch (Exception ex)
			{
				Logger.TraceError(ex);
                return null;
            } finally {
				specto?.Dispose();
			}
            
		}
	}
}
