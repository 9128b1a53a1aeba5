/*
 * Holds one modem receiver's settings (Id, frequency range and step, model, driver) and derives
 * its RadioType from the Id using the Constants lists.
 */
using System.Linq;
using SpectraInterfaces;
using Utilities;

namespace ModemSpectraData
{
    public class ModemSpectrumParams : ISpectrumParams
    {
        public string Id { get; set; } = "unknown";
        public int MinFreq { get; set; }
        public int MaxFreq { get; set; }
        public int FreqStep { get; set; }
        public bool PreferUhf { get; set; }
        /// <summary>
        /// Beacon Ids are checked first; "111" is Fh unless PreferUhf is set, then falls to Uhf
        /// because FhModem lacks it. Any Id absent from every list, including the default
        /// "unknown", yields Uhf.
        /// </summary>
        public RadioType Type
        {
            get
            {
                if (Constants.BeaconModem.Contains(Id))
                    return RadioType.Beacon;
                if (Id == Constants.UhfFhModem && !PreferUhf)
                    return RadioType.Fh;
                return Constants.FhModem.Contains(Id) ? RadioType.Fh : RadioType.Uhf;
            }
        }

        public string Model { get; set; }
        public int LastNum { get; set; }
        public char Driver { get; set; } = 'c';

        public UUID ReceiverUuid;
    }
}
