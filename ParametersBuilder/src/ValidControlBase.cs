/*
 * Extends ControlBase with integer validation limits, a divisor list and a read path, and builds
 * the modem commands that write and read the value. Min, Max and Divisors raise change
 * notifications so bound validation updates.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

namespace ParametersBuilder
{
    /// <summary>
    /// class adds to ControlBase data and methods to store and used validation limits
    /// </summary>
    public class ValidControlBase : ControlBase
    {
        /// <summary>
        /// Starts as a single divisor of 1 until replaced.
        /// </summary>
        private IList<int> _divisors = new int[] { 1 };

        private int _min;

        private int _max;

        public string ReadPath { get; set; }

        public int Min
        {
            get { return _min; }
            set
            {
                // Assigning the current value raises no notification.
                if (_min == value)
                    return;
                _min = value;
                Debug.WriteLine("Min " + _min);
                this.RaisePropertyChanged("Min");
            }
        }

        public int Max
        {
            get { return _max; }
            set
            {
                if (_max == value)
                    return;
                _max = value;
                Debug.WriteLine("Max " + _max);
                this.RaisePropertyChanged("Max");
            }
        }

        public IList<int> Divisors
        {
            get { return _divisors; }
            set
            {
                _divisors = value;
                Debug.WriteLine("Divisor " + _divisors);
                RaisePropertyChanged("Divisors");
            }
        }

        /// <summary>
        /// Joins name and value directly, e.g. Name "ABC" with Value "5" gives "ABC5"; only "MAP
        /// FTX" gets a space between them.
        /// </summary>
        public override List<string> GetModemSendCommand()
        {
            if (this.Name == "MAP FTX")
                return new List<string>() { Name + " " + Value};
            return new List<string>() { Name + Value };
        }

        /// <summary>
        /// The read command is ReadPath as set, null when it was never assigned.
        /// </summary>
        public override string GetModemPrintCommand()
        {
            return ReadPath;
        }

        /// <summary>
        /// Raises a change for IntValue so bindings re-read it even though the stored value has not
        /// changed.
        /// </summary>
        public void RefreshValue()
        {
           this.RaisePropertyChanged("IntValue");
        }
    }
}
