/*
 * Copies a beam's frequency, data rate and scrambling into the container's controls whose keys end
 * in "/cfnom", "/drnom" and "/scrv", and leaves all other controls untouched.
 */
using System.Diagnostics;
using System.Collections.Generic;
using Gnss;

namespace ParametersBuilder
{
    public class BeamControl : ControlBase
    {
        public IControlContainer Container { get; set; }

        public void ApplyBeam(FugroBeam beam)
        {
            Debug.WriteLine("Apply Beam");

            // Container must be assigned before this call. Every matching key is written, so
            // several controls can receive the same value.
            Dictionary<string, ControlBase> controls = Container.GetControls();
            foreach (KeyValuePair<string, ControlBase> control in controls)
            {
                if (control.Key.EndsWith("/cfnom"))
                {
                    control.Value.Value = beam.Frequency.ToString();
                }
                else if (control.Key.EndsWith("/drnom"))
                {
                    control.Value.Value = beam.DataRate.ToString();
                }
                else if (control.Key.EndsWith("/scrv"))
                {
                    control.Value.Value = beam.Scrambling.ToString();
                }
            }

        }
    }
}
