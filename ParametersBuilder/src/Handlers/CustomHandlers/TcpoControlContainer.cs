using System.ComponentModel;

namespace ParametersBuilder.Handlers.CustomHandlers
{
    /// <summary>
    /// A server page (TCP output, NTRIP caster) whose tab label carries the port number the
    /// receiver listens on, e.g. "TCPO (8002)", as soon as the port parameter is read.
    /// </summary>
    public class TcpoControlContainer : ControlContainerWrapper
    {
        private readonly string _label;

        public TcpoControlContainer(IControlContainer container, string portPath)
            : base(container)
        {
            _label = container.Label;
            if (container.GetControls().TryGetValue(portPath, out var port))
                port.PropertyChanged += PortPropertyChanged;
        }

        private void PortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            var port = ((ControlBase)sender).Value;
            Label = string.IsNullOrEmpty(port) ? _label : _label + " (" + port + ")";
        }
    }
}
