using System.Linq;

namespace ParametersBuilder
{
    /// <summary>
    /// One session of the sessions list: a copy of the template group with "/0" in the paths
    /// replaced by the session number and "#N" in the labels by the number (the group's label
    /// without "#N" gets the number appended).
    /// </summary>
    public class ParSessionsJobs : ControlContainer
    {
        public void Init(IControlContainer container, int index)
        {
            var number = index.ToString();
            var controls = ReplaceControls(container.Items, "/0", "/" + number).Where(c => c != null).ToList();
            foreach (var control in controls)
            {
                if (control.Label != null)
                    control.Label = control.Label.Replace("#N", number);
                if (control.ToolTip is ControlToolTip toolTip && toolTip.Description != null)
                    toolTip.Description = toolTip.Description.Replace("#N", number);
            }
            var label = container.Label ?? string.Empty;
            Label = label.Contains("#N") ? label.Replace("#N", number) : label + " " + number;
            Items = controls;
            ItemsSource = controls;
            Style = container.Style;
            Content = this;
        }
    }
}
