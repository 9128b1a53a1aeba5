/*
 * Port output panel that edits the message output list of one device port as a named message set
 * plus a period. Base holds the Output and Period sub-controls; the separate list control named
 * "/par/out/dev/<port>:on" receives the receiver's current list, and Base parses that list back
 * into a set and period. A list that matches no known set is shown as user defined and kept as raw
 * text. When saving, Base writes a disable command for the port followed by enable commands built
 * from the chosen set, and the combo box items get tooltips with set descriptions once their
 * containers exist.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using AuxControls;
using Gnss;
using Gnss.Greis;
using Gnss.Messages;
using NetFwBase;
using NetInterfaces;

namespace ParametersBuilder.SingleConrols
{
    public partial class PortOutput
    {
        /// <summary>
        /// Backs the view as its DataContext and produces the save commands.
        /// </summary>
        private readonly Base _baseControl;
        /// <summary>
        /// Holds the port's output list as read back; each change in its value or Enabled is
        /// forwarded to Base.
        /// </summary>
        private readonly ControlBase _outListControl;
        private ComboBox _comboBox;

        /// <summary>
        /// The optional mode control turns the whole panel on or off through its Enabled property.
        /// </summary>
        public PortOutput(NetFwBase.GroupItem item, INotifyPropertyChanged imodeControl)
        {
           
            InitializeComponent();
            _baseControl = new Base(item.Path)
            {
                IsStandAlone = true,
                Name = "OutPort:" + item.Path,
                Content = this,
            };
            DataContext = _baseControl;

            _outListControl = new OutControlBase {Name = "/par/out/dev/" + item.Path + ":on", IsList = true};
            _outListControl.PropertyChanged += _baseControl.OutListControlPropertyChanged;

            if (imodeControl != null)
            {
                imodeControl.PropertyChanged += EnabledChanged;
            }
        }

        private void EnabledChanged(object sender, PropertyChangedEventArgs e)
        {
            var c = sender as ControlBase;
            if(c==null)
                return;
            if (e.PropertyName == "Enabled")
            {
                IsEnabled = c.Enabled;
                _baseControl.Enabled = c.Enabled;
            }
        }
        
        /// <summary>
        /// Both controls are returned so the caller can read the current list into the list control
        /// and save through Base.
        /// </summary>
        public List<ControlBase> GetBase()
        {
            return new List<ControlBase> { _baseControl, _outListControl };
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            // If the combo box is not found, no tooltips are added.
            var combo = UiHelper.FindChild<ComboBox>(output, "avalCombo");
            if(combo == null)
              return;
            _comboBox = combo;
            combo.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }
        // Items are not loaded on creation, only after show 
        private void ItemContainerGeneratorStatusChanged(object sender, System.EventArgs e)
        {
            // Runs for every status change, but acts only once all containers exist. Items without
            // content get no tooltip, and names without a known set fall back to the name itself.
            if (_comboBox.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated) return;
            var containers = _comboBox.Items.Cast<object>()
                .Select(item => (ComboBoxItem)_comboBox.ItemContainerGenerator.ContainerFromItem(item));
            foreach (var container in containers.Where(container => container.Content!=null))
            {
                container.ToolTip = _baseControl.GetMessageDescription(container.Content.ToString());
            }  
        }
        
        private class Base: ControlBase
        {
            private readonly string _port;
            private string _error;
            
            public ControlBase Output { get; set; }
            public ControlBase Period { get; set; }

            /// <summary>
            /// Holds the None set and the base correction sets. Predefined sets are listed only as
            /// choices, so lookups here find no description or length for them.
            /// </summary>
            private readonly List<OutMsgSet> _msgSet = new List<OutMsgSet>();
            private readonly PortsOutput _outputs = new PortsOutput();

            public Base(string port)
            {
                _port = port;
                Output = new ControlBase();
                Period = new ControlBase();
                Output.PropertyChanged += CPropertyChanged;
                Period.PropertyChanged += CPropertyChanged;

                var names = new List<string>();

                var em = new OutMsgSet(SetType.None);
                names.Add(em.Name);
                _msgSet.Add(em);
                
                foreach (var bcs in _outputs.BaseCorrectionSets)
                {
                    names.Add(bcs.Name);
                    _msgSet.Add(bcs);
                }

                foreach (var set in _outputs.PredifSets)
                {
                    names.Add(set.Name);
                }

                Output.AvailableValues = names;
                if (ToolTip == null || string.IsNullOrEmpty(ToolTip.ToString()))
                    ToolTip = Gnss.Constants.OutputTooltip + _port;
            }

            /// <summary>
            /// An unparseable period counts as 1. For example, a set with SetMaxLength 9600 and a
            /// period of 2 gives 4800, and a name with no entry in _msgSet gives 0.
            /// </summary>
            int CalculateLength()
            {
                double period;
                if (!double.TryParse(Period.Value, out period)) period = 1;

                return (int)_msgSet.Where(set => set.Name == Output.Value)
                    .Select(set => (double)set.SetMaxLength / period)
                    .FirstOrDefault();
            }

            private string GetDescription()
            {
                return _msgSet.Where(set => set.Name == Output.Value)
                    .Select(set => set.Description)
                    .FirstOrDefault();
            }
            
            /// <summary>
            /// Reacts only when Output or Period becomes changed. It re-enables Period, which
            /// SetUserDefined disables, and refreshes the tooltip for the new choice.
            /// </summary>
            private void CPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName != "IsChanged"|| !((ControlBase)sender).IsChanged) return;
                Period.Enabled = true;
                SetToolTip();
            }
            
            private void SetToolTip()
            {
                if (Period.Value == null || Output.Value == Gnss.Constants.OutputNone)
                    ToolTip = Gnss.Constants.OutputTooltip + _port;
                else
                {
                    ToolTip = GetDescription();
                    var len = CalculateLength();
                    // The traffic line is added only when a length above zero is known.
                    if (len > 0) ToolTip += "\r\n Max traffic: " + len + " bit/s.";
                    
                }
            }

            /// <summary>
            /// An Enabled change is copied to both sub-controls. A Value change clears the error
            /// and decodes the list into a set and period.
            /// </summary>
            public void OutListControlPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var c = sender as ControlBase;
                if (c == null) return;
                if (e.PropertyName == "Enabled")
                {
                    Output.Enabled = c.Enabled;
                    Period.Enabled = c.Enabled;
                } 
                else if (e.PropertyName == "Value")
                {
                    Error = "";
                    var value = c.Value;
                    // Without an '=', IndexOf gives -1, so the start becomes 0 and the whole text
                    // is kept.
                    var valPairStart = value.IndexOf("=") + 1;
                    if (valPairStart > 0)
                    {
                        value = value.Substring(valPairStart);
                    }
                    var cmd = OutMsg.ParseOutput(value);
                    // Text that yields no messages and is not the empty list "{}" cannot match any
                    // set, so it is kept as user defined.
                    if (cmd.Count() == 0 && value != "{}")
                        SetUserDefined(value);
                    else
                    {
                        foreach (var set in _msgSet)
                        {
                            if (set.Name.Contains("TELNEREN"))
                                Debug.WriteLine("TELNEREN");
                            double period;
                            // The first set that matches sets the name and period, and both are
                            // marked unchanged. Each set tried before it calls SetUserDefined,
                            // whose values the match then overwrites.
                            if (set.Compare(cmd, out period))
                            {
                                Output.Value = set.Name;
                                Output.IsChanged = false;
                                Period.Value = period.ToString();
                                Period.IsChanged = false;
                                Period.Enabled = true;
                                break;
                            }

                            SetUserDefined(value);
                        }
                    }
                    if (Output.Value != Gnss.Constants.OutputNone)
                    {
                        ToolTip = value;
                        var len = CalculateLength();
                        if(len > 0) ToolTip += "\r\n Max traffic: " + CalculateLength() + " bit/s.";
                    }
                    else
                        ToolTip = Gnss.Constants.OutputTooltip + _port;
                }
            }

            /// <summary>
            /// The raw list is stored in Value without line breaks; ApplyConfiguration sends it
            /// again as an em command with '=' replaced by ':'.
            /// </summary>
            private void SetUserDefined(string value)
            {
                Output.Value = Gnss.Constants.UserDefined;
                Output.IsChanged = false;
                Period.Value = "1";
                Period.IsChanged = false;
                Period.Enabled = false;
                Value = value.Replace("\r", string.Empty).Replace("\n", string.Empty);
            }
            
            public override bool IsChanged
            {
                get
                {
                    // A change in either sub-control marks the whole port as changed.
                    return Output.IsChanged||Period.IsChanged;
                }
                set
                {
                    if (!value) //Only allow uncheck
                    {
                        Output.IsChanged = false;
                        Period.IsChanged = false;
                    }
                }
            }
            
            public override string Error
            {
                get
                {
                    return _error;
                }
                set
                {
                    // This one error text is dropped while the selected output name contains
                    // "TELNEREN".
                    if (value.Equals("{2,,wrong 2nd parameter}") && Output.Value.Contains("TELNEREN")) return;
                    _error = value;
                    RaisePropertyChanged("Error");
                }
            }
            
            /// <summary>
            /// Each command gets a comment of the port name followed by "_em" when its text
            /// contains "em,", and by "_dm" otherwise.
            /// </summary>
            public override List<IGreisCommand> ApplyConfiguration()
            {
                var command = GetSaveCommand().ToList();
                if (Output.Value == Gnss.Constants.UserDefined)
                {
                    command.Add(new GreisCommand(GreisCommandType.Em, "em ", "dev/" + _port,
                        Value.Replace("=", ":"), ""));
                }

                foreach (var greisCommand in command)
                {
                    if (greisCommand.GetCommand.Contains("em,"))
                        greisCommand.Comment = $"{_port}_em";
                    else
                        greisCommand.Comment = $"{_port}_dm";
                }

                return command;
            }
            
            /// <summary>
            /// Output is always first disabled on dev/&lt;port&gt; with a Dm command. A predefined
            /// set is then enabled at period "1"; otherwise every matching non-None set is enabled
            /// with the current Period. The None choice therefore produces only the disable
            /// command.
            /// </summary>
            public override IGreisCommand[] GetSaveCommand()
            {
                var setValue = Output.Value;
                var set = _outputs.PredifSets.FirstOrDefault(s => s.Name == setValue);
                var commands = new List<IGreisCommand>
                {
                    new GreisCommand(GreisCommandType.Dm, Name, "", $"dev/{_port}", "")
                };
                if (set != null)
                    commands.AddRange(set.BuildEm("dev/"+_port, "1"));
                else
                {
                    var bs = _msgSet.Where(s => s.Name == setValue);
                    foreach (var m in bs)
                    {
                        if (m.Type != SetType.None)
                        {
                            commands.Add(new GreisCommand(GreisCommandType.Em, Name, "dev/" + _port,
                                m.BuildCustomRequest(Period.Value), ""));
                            
                        }
                    }
                }             

                return commands.ToArray();
            }

            /// <summary>
            /// Moves the Error update onto the control's dispatcher thread.
            /// </summary>
            private void DispatchedStatus(string data)
            {
                Dispatcher.BeginInvoke(new System.Action(() => Error = data));
            }

            /// <summary>
            /// Gives the first matching set's description, or the name itself when no set matches.
            /// </summary>
            public string GetMessageDescription(string name)
            {
                foreach (var outMsgSet in _msgSet.Where(set => set.Name == name))
                    return outMsgSet.Description;
                return name;
            }
        }
    }
}
