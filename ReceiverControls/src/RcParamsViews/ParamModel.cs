namespace ReceiverControls.RcParamsViews
{
    /// <summary>
    /// A parameter known only by its name.
    /// </summary>
    public class ParamModel : RcParamViewModel
    {
        public ParamModel(string par)
            : base(par, par)
        {
        }
    }
}
