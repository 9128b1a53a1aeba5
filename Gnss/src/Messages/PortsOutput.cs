using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NetInterfaces;

namespace Gnss.Messages
{
    /// <summary>
    /// The message sets a port can output: the correction sets, the receiver's predefined sets
    /// and the user's own sets.
    /// </summary>
    public class PortsOutput
    {
        public PortsOutput()
        {
            BaseCorrectionSets = Enum.GetValues(typeof(SetType))
                                     .Cast<SetType>()
                                     .Distinct()
                                     .Where(t => t != SetType.None)
                                     .Select(t => new OutMsgSet(t))
                                     .ToList();
            PredifSets = new List<PredifinedMessageSet> { new PredifinedMessageSet("/msg/def") };
        }

        /// <summary>
        /// One set per SetType except the empty one.
        /// </summary>
        public IEnumerable<OutMsgSet> BaseCorrectionSets { get; }

        /// <summary>
        /// The receiver's default message set (/msg/def).
        /// </summary>
        public IEnumerable<PredifinedMessageSet> PredifSets { get; }

        /// <summary>
        /// Sets kept in the settings; filled by LoadCustomSets.
        /// </summary>
        public ObservableCollection<CustomMessageSet> CustomSets { get; } = new ObservableCollection<CustomMessageSet>();

        /// <summary>
        /// Adds the saved sets that are not in CustomSets yet (by Uid), so loading twice adds none.
        /// </summary>
        public void LoadCustomSets(IEnumerable<CustomMessageSet> saved)
        {
            foreach (var set in saved.Where(s => CustomSets.All(c => c.Uid != s.Uid)))
                CustomSets.Add(set);
        }
    }
}
