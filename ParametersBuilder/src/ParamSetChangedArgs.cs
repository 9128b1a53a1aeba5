/*
 * Event data carrying the control container of a changed parameter set.
 */
namespace ParametersBuilder
{
    public class ParamSetChangedArgs
    {
        public IControlContainer ParamSet { get; set; }
    }
}
