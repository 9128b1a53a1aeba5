/*
 * Read-only display of the receiver's TCP server status list: each "{ip,port,letter}" entry fills
 * the text for the port letter a to e. The view binds to the five port properties of Base, and
 * Value serves only as the entry point for the reply.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Threading;
using Gnss.Greis;
using Gnss.Messages;

namespace ParametersBuilder.SingleConrols
{
    public partial class TcpStatIP
    {
        private readonly Base _baseControl;

        public TcpStatIP()
        {
            InitializeComponent();
            // Access is R, so this control is only read and never saved.
            _baseControl = new Base
            {
                Name = "/par/net/stat/tcpd",
                IsList = true,
                Access = Access.R,
            };
            DataContext = _baseControl;
            _baseControl.Content = this;
        }
        
        public List<ControlBase> GetBase()
        {
            return new List<ControlBase> { _baseControl };
        }
        private class Base : ControlBase
        {
            private string _portA;
            private string _portB;
            private string _portC;
            private string _portD;
            private string _portE;

            public virtual string portA
            {
                get { return _portA; }
                set
                {
                    _portA = value;
                    RaisePropertyChanged("portA");
                }
            }
            
            public virtual string portB
            {
                get { return _portB; }
                set
                {
                    _portB = value;
                    RaisePropertyChanged("portB");
                }
            }
            public virtual string portC
            {
                get { return _portC; }
                set
                {
                    _portC = value;
                    RaisePropertyChanged("portC");
                }
            }
            public virtual string portD
            {
                get { return _portD; }
                set
                {
                    _portD = value;
                    RaisePropertyChanged("portD");
                }
            }
            
            public virtual string portE
            {
                get { return _portE; }
                set
                {
                    _portE = value;
                    RaisePropertyChanged("portE");
                }
            }
            
            public override string Value
            {
                get
                {
                    // Returns empty text, since the parsed state is kept only in the five port
                    // properties.
                    return "";
                }
                set
                {
                    // All ports are cleared first, so a port missing from the new reply shows as
                    // empty.
                    portA = portB = portC = portD = portE = string.Empty;
                    // Each match has dotted digits, then digits, then letters inside braces.
                    // "{1.2,5,a}" sets portA to "1.2:5"; a later entry with the same letter
                    // overwrites it, and a letter group such as "ab" matches no case and is
                    // ignored.
                    var valueRegEx =
                        new Regex(@"{([0-9\.]+?),([0-9]+?),([a-e]+?)}");
                    var match = valueRegEx.Match(value);
                    for (; match.Success; match = match.NextMatch())
                    {
                        var ip = match.Groups[1].Value;
                        var num = match.Groups[2].Value;
                        var type = match.Groups[3].Value;
                        var ipNum = ip + ":" + num;
                        switch (type)
                        {
                            case "a":
                                portA = ipNum;
                                break;
                            case "b":
                                portB = ipNum;
                                break;
                            case "c":
                                portC = ipNum;
                                break;
                            case "d":
                                portD = ipNum;
                                break;
                            case "e":
                                portE = ipNum;
                                break;
                        }
                    }
                }
            }
            
        }
       
    }
}
