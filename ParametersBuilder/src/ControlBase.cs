using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Gnss.Greis;

namespace ParametersBuilder
{
    /// <summary>
    /// One receiver parameter on the settings screen. The control presents itself (Content is the
    /// control), so its style must set the ContentTemplate that draws it.
    /// </summary>
    public class ControlBase : ContentPresenter, INotifyPropertyChanged
    {
        private string _label = string.Empty;
        private bool _enabled = true;
        private string _error;
        private List<string> _availableValues;
        private string _description;

        protected string _value;
        protected bool _isChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The parameter path, e.g. "/par/dev/ser/a/rate", which FrameworkElement.Name would
        /// reject.
        /// </summary>
        public new string Name { get; set; }

        public virtual string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                RaisePropertyChanged("Label");
            }
        }

        /// <summary>
        /// A new value marks the control changed; assigning the same value does nothing.
        /// </summary>
        public virtual string Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;
                _value = value;
                IsChanged = true;
                RaisePropertyChanged("Value");
            }
        }

        public virtual bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                RaisePropertyChanged("IsChanged");
            }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        public virtual string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                RaisePropertyChanged("Error");
            }
        }

        /// <summary>
        /// Read and save with a %name_end% marker, for values that can span several lines.
        /// </summary>
        public virtual bool IsList { get; set; }

        public Access Access { get; set; } = Access.Rw;

        /// <summary>
        /// Key of the style the control was built with.
        /// </summary>
        public string Resource { get; set; }

        public string ParType { get; set; }

        public string GridColumn { get; set; }

        public string GridRow { get; set; }

        public string GridColumnSpan { get; set; }

        /// <summary>
        /// Help text shown by the "WithHelp" styles, and the value it refers to.
        /// </summary>
        public string Condition { get; set; }

        public string ConditionValue { get; set; }

        /// <summary>
        /// The tooltip's description unless set.
        /// </summary>
        public string Description
        {
            get { return _description ?? (ToolTip as ControlToolTip)?.Description; }
            set { _description = value; }
        }

        public List<string> AvailableValues
        {
            get { return _availableValues; }
            set
            {
                _availableValues = value;
                RaisePropertyChanged("AvailableValues");
            }
        }

        public bool ResetRequired { get; set; }

        /// <summary>
        /// Set while the control must be read again under its obsolete path.
        /// </summary>
        public bool UseObsolete { get; set; }

        /// <summary>
        /// Not read with the others; saved through ApplyConfiguration in a configuration script.
        /// </summary>
        public bool IsStandAlone { get; set; }

        /// <summary>
        /// Main/dependent link set by a DependentControlBase: the value may change when another
        /// parameter is saved.
        /// </summary>
        internal bool IsDependent { get; set; }

        public virtual IGreisCommand GetPrintCommand()
        {
            return new GreisCommand(GreisCommandType.print, Name, Name, "", "") { IsList = IsList };
        }

        public virtual IGreisCommand[] GetSaveCommand()
        {
            return new IGreisCommand[] { new GreisCommand(GreisCommandType.set, Name, Name, Value, "") };
        }

        public virtual List<IGreisCommand> ApplyConfiguration()
        {
            return GetSaveCommand().ToList();
        }

        public virtual List<string> GetModemSendCommand()
        {
            return new List<string> { Name + " " + Value };
        }

        public virtual string GetModemPrintCommand()
        {
            return Name;
        }

        /// <summary>
        /// Renames the parameter in place, e.g. "/c/" to "/b/" for a modem on another port.
        /// </summary>
        public void ReplaceThis(string oldPart, string newPart)
        {
            if (Name != null)
                Name = Name.Replace(oldPart, newPart);
            if (ToolTip is ControlToolTip toolTip && toolTip.Name != null)
                toolTip.Name = toolTip.Name.Replace(oldPart, newPart);
        }

        /// <summary>
        /// A copy for another port or slot: same kind, settings and style, the path with oldPart
        /// replaced by newPart. Null when the kind cannot be built again.
        /// </summary>
        internal ControlBase CloneReplaced(string oldPart, string newPart)
        {
            var copy = CreateCopy();
            if (copy == null)
                return null;

            copy.Name = Name;
            copy._label = _label;
            copy.Access = Access;
            copy.Resource = Resource;
            copy.ParType = ParType;
            copy.GridColumn = GridColumn;
            copy.GridRow = GridRow;
            copy.GridColumnSpan = GridColumnSpan;
            copy.Condition = Condition;
            copy.ConditionValue = ConditionValue;
            copy._description = _description;
            copy._availableValues = _availableValues == null ? null : new List<string>(_availableValues);
            copy.ResetRequired = ResetRequired;
            copy.IsStandAlone = IsStandAlone;
            copy.IsList = IsList;
            copy.Tag = Tag;
            copy.Style = Style;
            copy.HorizontalAlignment = HorizontalAlignment;
            copy.Visibility = Visibility;
            copy.ToolTip = ToolTip is ControlToolTip toolTip ? toolTip.Copy() : ToolTip;
            if (Content == this)
                copy.Content = copy;
            copy.ReplaceThis(oldPart, newPart);
            copy.Enabled = Enabled;

            // These kinds wire their All switch in Init, as MarkupBuilder does after building.
            (copy as AgreggatedControl)?.Init();
            (copy as YNSatArrayControl)?.Init();
            (copy as SplitedRecordControl)?.Init();
            return copy;
        }

        /// <summary>
        /// A new control of the same kind, built with the parameterless constructor.
        /// </summary>
        internal virtual ControlBase CreateCopy()
        {
            try
            {
                return (ControlBase)Activator.CreateInstance(GetType(), true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }
    }
}
