/*
 * Subclass of ControlContainer that passes the given container straight to its constructor.
 */
namespace ParametersBuilder
{
    public class ControlContainerWrapper : ControlContainer
    {
        public ControlContainerWrapper(IControlContainer container)
            : base(container)
        { }
    }
}
