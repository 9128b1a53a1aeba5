/*
 * Code-behind for a TCP port setup control bound to a CommunicationViewModel. Typing a new address
 * adds a TcpPort to the model's list and makes it current. Resource commands whose keys start with
 * "cmd" are bound to one handler that removes the port passed as the command parameter and saves
 * the list to config. Text and checkbox edits route through SetEdited.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Linq;
using Controllers;
using Controllers.Connections;

namespace ConnectionControls.Connections
  {
  public partial class TcpSetupControl : UserControl
    {
    private String _newAddress;
    public String NewAddress
      {
      get { return _newAddress; }
      set 
        { if (_newAddress != value)
            {
            var model = DataContext as CommunicationViewModel;
            // Without a view model the value is dropped and the getter keeps returning the old
            // address.
            if (model == null) return;
            _newAddress = value;
            var newPort = new TcpPort() { Address = _newAddress };
            // A port is added only when no existing port compares equal to it. If one matches, the
            // address is stored but the current port is left unchanged. Adding does not save to
            // config; only removal does.
            if (model.TcpPorts.FirstOrDefault(p => p.CompareTo(newPort) == 0) == null)
              { 
              model.TcpPorts.Add(newPort);
              model.CurrentTcpPort = newPort;
              }
            }
        }
      }

    //----------------------------CONSTRUCTOR------------------------------------//
    public TcpSetupControl()
      {
      InitializeComponent();
      // register resource commands
      foreach (var key in this.Resources.Keys)
        {
        // Keys of any type are matched through ToString, so a non-string key whose text begins
        // with "cmd" is also bound.
        if (key != null && key.ToString().StartsWith("cmd"))
          {
          var command = this.Resources[key] as RoutedCommand;
          if (command != null)
            {
            var keyStr = key.ToString(); //closure
            // Bound per instance, so each control deletes from its own DataContext.
            CommandBindings.Add(new CommandBinding(command, (s, e) => Execute(keyStr, e.Parameter), (s, e) => e.CanExecute = true));
            }
          }
        }
      }
    // common event handler
    void Execute(string keyStr, object parameter)
      {
      // keyStr is not checked, so every bound command performs the same removal.
      var model = DataContext as Controllers.CommunicationViewModel;
      if (model == null) return;
      var port = parameter as TcpPort;
      // The command parameter must be the TcpPort to remove; any other parameter is ignored.
      if (port == null) return;
      model.TcpPorts.Remove(port);
      model.SaveTcpPortsToConfig();
      }

    // handle events
    private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
      {
      SetEdited(true);
      }
    private void CheckBoxClick(object sender, System.Windows.RoutedEventArgs e)
      {
      SetEdited(true);
      }
    
    private void SetEdited(bool edit)
      {
      }

    private void comboTcp_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      }
    }
  }
