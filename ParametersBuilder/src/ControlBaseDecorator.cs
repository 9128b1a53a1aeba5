using System.Windows.Threading;

namespace ParametersBuilder
{
    /// <summary>
    /// Adds behaviour to a parameter control built by MarkupBuilder (the decorated ControlBase)
    /// without replacing it on the screen.
    /// </summary>
    public class ControlBaseDecorator
    {
        public ControlBase ControlBase { get; private set; }

        /// <summary>
        /// The decorated control's dispatcher, for work that must run on its thread.
        /// </summary>
        public Dispatcher Dispatcher => ControlBase?.Dispatcher;

        public virtual void SetControlBase(ControlBase controlBase)
        {
            ControlBase = controlBase;
            // A control that follows a main parameter is read again after a save.
            if (controlBase != null && this is DependentControlBase)
                controlBase.IsDependent = true;
        }
    }
}
