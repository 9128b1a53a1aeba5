/*
 * Turns handler names from the parameter description into changes to WPF control containers and
 * controls. ParseCatHandler works on categories and ParseHandler on groups; each returns the same
 * container (sometimes restyled), a new container built from it, or, for some category handlers,
 * null to drop it. The decision depends on the receiver model, Bluetooth ports, Linux/OEM flags or
 * the development setting. The remaining static methods work on items: they wire dependent,
 * renewed, conditional, array-index and available-values controls to the controls they watch, and
 * apply named styles. Every Style lookup reads the shared static Resources dictionary, so it must
 * be assigned before any of these methods runs. Several item methods act on the last element of a
 * panel list, so they must be called right after that control is appended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Controllers;
using LocalResources.Properties;
using NetFwBase;
using ParametersBuilder.Handlers.CustomHandlers;
using ParametersBuilder.SingleConrols;
using Utilities;
using Gnss;
using Gnss.RcModels;

namespace ParametersBuilder
{
    /// <summary>
    /// Stateless dispatcher apart from the shared Resources dictionary; every member is static.
    /// </summary>
    public class GroupHandler
    {
        /// <summary>
        /// Source of every named Style used below ("Invisible", "WrapGroup", "ComboBoxWithHelpEq"
        /// and so on); it is read by indexer, so it must be set before the first handler call.
        /// </summary>
        public static ResourceDictionary Resources;

        /// <summary>
        /// Category-level dispatch: the result replaces the category's container, and a null result
        /// means the category is dropped. Only the category's Name is read from cat.
        /// </summary>
        public static IControlContainer ParseCatHandler(string handler, Category cat, IControlContainer container, string receiverModel, bool isMultiAnt)
        {
            // Model properties are created once up front for every handler name, including those
            // that never read them.
            var models = RcModelPropertiesCreator.Create(receiverModel);
            switch (handler)
            {
                // Ignores the passed container and returns an empty one carrying only the category
                // name.
                case "CustomTab":
                    return new ControlContainer
                    {
                        Label = cat.Name,
                        Content = null,
                        Items = new List<object>()
                    };
                // Checks run in this order: TRIUMPH1, TRIUMPH_1M and PULSER prefixes are kept as
                // they are; ALPHA gets its controls rewritten; SIGMA is kept. Because these are
                // prefix tests, "TRIUMPH_1MP" matches "TRIUMPH_1M" and "PULSER_ONE" matches
                // "PULSER".
                case "GSM_Port":

                    if (models.Name.StartsWith("TRIUMPH1") || models.Name.StartsWith("TRIUMPH_1M") ||models.Name.StartsWith("PULSER"))
                        return container;
                    if (models.Name.StartsWith("ALPHA"))
                    {
                        // ReplaceThis is called on each control with "/c/" and "/b/"; the same
                        // container object is then returned.
                        foreach (var control in container.GetControls())
                            control.Value.ReplaceThis("/c/", "/b/");
                        return container;


                    }

                    if (models.Name.StartsWith("SIGMA"))
                    {
                        return container;
                    }

                    // Any model not matched above keeps the port only if it starts with GISMORE;
                    // otherwise the controls are disabled and shown under the not-available
                    // message.
                    return !models.Name.StartsWith("GISMORE") ? ModemNotAvailable(cat, container) : container;
                // UHF and FH ports share one rule set. For ALPHA the result is the reverse of GSM:
                // here ALPHA gets the not-available wrapper, while SIGMA gets the /c/ to /b/
                // rewrite.
                case "UHF_Port":
                case "FH_Port":
                    // These models keep the port but cannot change its mode; only the mode control
                    // is disabled.
                    if (models.Name.StartsWith("TRIUMPH1") || models.Name.StartsWith("TRIUMPH_1M") || models.Name.StartsWith("PULSER"))
                    {
                        foreach (var item in container.GetControls())
                        {
                            // Only the exact key "/par/modem/c/mode" matches, so every other
                            // control in the group stays enabled.
                            switch (item.Key)
                            {
                                case "/par/modem/c/mode":
                                    item.Value.Enabled = false;
                                    break;
                            }
                        }
                        return container;
                    }

                    // Exact-prefix test on "TRIUMPH2"; it gets the same treatment as the group
                    // above.
                    if (models.Name.StartsWith("TRIUMPH2"))
                    {
                        foreach (var item in container.GetControls())
                        {
                            switch (item.Key)
                            {
                                case "/par/modem/c/mode":
                                    item.Value.Enabled = false;
                                    break;
                            }
                        }
                        return container;
                    }

                    if (models.Name.StartsWith("ALPHA"))
                    {
                        return ModemNotAvailable(cat, container);
                    }

                    if (models.Name.StartsWith("SIGMA"))
                    {
                        foreach (var control in container.GetControls())
                            control.Value.ReplaceThis("/c/", "/b/");
                        
                        return container;
                    }

                    // Models with no rule above, for example an OMEGA model, get every control
                    // disabled and wrapped.
                    return ModemNotAvailable(cat, container);

                // TCPO and NTRIP use the same wrapper class; only the port parameter path passed
                // to it differs.
                case "TCPO_Numbers":
                    var containerTcpo = new TcpoControlContainer(container, "/par/net/tcpo/port");
                    return containerTcpo;
                case "NTRIP_Numbers":
                    var containerNtrip = new TcpoControlContainer(container, "/par/net/ntrip/port");
                    return containerNtrip;
                // Links the antenna id control to an offsets control in a nested container, so
                // that a property change on the id reaches OnAntChanged.
                case "Ant_Offsets":
                    var dict = container.GetControls();
                    // The first control whose Name contains "ant/id" becomes the event source;
                    // without one there is nothing to link and the container is returned
                    // unchanged.
                    var source = dict.FirstOrDefault(c => c.Value.Name.Contains("ant/id")).Value;
                    if (source == null)
                        return container;
                    // Only direct child containers are searched, not the container's own items.
                    var list = container.Items.OfType<IControlContainer>().Select(item => item);
                    if (list == null)
                        return container;
                    foreach (IControlContainer contr in list)
                    {
                        
                        var handle =
                            contr.Items.OfType<ArpL1OffsetsControl>().Select(item => item).FirstOrDefault();
                        if (handle != null)
                        {
                            source.PropertyChanged += handle.OnAntChanged;
                            // Only the first offsets control found is subscribed; the loop stops
                            // there.
                            break;
                        }
                    }
                    return container;
                // Model names are compared exactly here. TRIUMPH2 loses the "Modem c" and "Modem
                // d" tabs, and TRIUMPH_F1 keeps only "Modem a". Any other model, for example
                // "TRIUMPH2_X", falls through and keeps every tab.
                case "ModemTab":
                    try
                    {
                        if (models.Name == "TRIUMPH2")
                        {
                            switch (container.Label)
                            {
                                case "Modem c":
                                case "Modem d":
                                    return null;
                                default:
                                    return container;
                            }
                        }
                        if (models.Name == "TRIUMPH_F1")
                        {
                            switch (container.Label)
                            {
                                case "Modem a":
                                    return container;
                                default:
                                    return null;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception is logged and the tab is kept, not dropped.
                        Logger.TraceError(exception);
                    }
                    return container;
                case "Omega_mdm":
                    // Kept only for models starting with OMEGA or SIGMA, or for the three exact
                    // names; all others drop the category.
                    return models.Name.StartsWith("OMEGA") || models.Name.StartsWith("SIGMA") ||
                           models.Name == "TRIUMPH3" || models.Name == "TRIUMPH_1MP" ||
                           models.Name == "PULSER_ONE"
                        ? container
                        : null;
                case "MultiAnt":
                    return isMultiAnt
                        ? container
                        : null;
                case "DevelopVisible":
                    // The category is shown only when development mode is on in the configuration;
                    // otherwise it is dropped.
                    return Config.Instance.Development ? container : null;
                case "DefaultHandler":
                    return container;
                default:
                    // Unknown handler names leave the category untouched.
                    return container;
            }
        }

        /// <summary>
        /// Disables every control of the original container and then builds a replacement carrying
        /// the category name. Its content is a two-row grid: the modem-setup message on top, with
        /// the original content below it, still visible but disabled.
        /// </summary>
        private static IControlContainer ModemNotAvailable(IContainer cat, IControlContainer container)
        {
            foreach (var item in container.GetControls())
            {
                item.Value.Enabled = false;
            }
            var newContainer = new ControlContainer
            {
                Label = cat.Name,
                Items = new List<object>()
            };
            var panel = new Grid();
            
            // Two auto-height rows: row 0 holds the message and row 1 the original content.
            panel.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});
            panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The TextBlock sets no row, so it sits in row 0 by default.
            panel.Children.Add(new TextBlock{Text = LocalResources.Properties.Resources.ModemSetupString, Margin = new Thickness(10d)});
            var presenter = new ContentPresenter { Content = container.Content };
            panel.Children.Add(presenter);
            // Without this call the presenter would also sit in row 0 and overlap the message.
            Grid.SetRow(presenter, 1);
            
            newContainer.Content = panel;
            return newContainer;
        }

        /// <summary>
        /// Group-level dispatch. Every shown case returns either the container or a new control
        /// built from it, never null. Cases that cast to ControlContainer throw
        /// InvalidCastException if the container is another IControlContainer type.
        /// </summary>
        public static IControlContainer ParseHandler(string handler, IContainer group, IControlContainer container, string receiverModel, List<string> bltPorts, bool isLinux, bool isOem)
        {
            Debug.WriteLine(@"Handler " + handler);
            switch (handler)
            {
                // Builds 16 session entries, for indices 0 to 15 inclusive, each initialised from
                // the same template container with its index. The list height is capped at 300.
                case "SessionsJobs":
                    var sessions = new ListContainer
                    {
                        Label = group.Name,
                        GroupList = {MaxHeight = 300}
                    };
                    for (int i = 0; i <= 15; i++)
                    {
                        var parameter = new ParSessionsJobs();
                        parameter.Init(container, i);
                        sessions.Add(parameter);
                    }
                    return sessions;
                // The template is written for index 0. Each copy replaces "/0" with "/i" and "#N"
                // with i in labels and tooltip descriptions. For i = 3, a path containing "/0"
                // gets "/3" and "Cmd #N" becomes "Cmd 3".
                case "SessionsCmds":
                    var mpc = new ListContainer
                    {
                        Label = group.Name,
                        GroupList = {MaxHeight = 150}
                    };
                    for (int i = 0; i <= 15; i++)
                    {
                        var parameter = new ParSessionsJobs();
                        parameter.Init(container, i);
                        var ls = ControlContainer.ReplaceControls(container.Items, "/0", "/" + i).ToList();
                        foreach (var control in ls)
                        {
                            // Null entries from ReplaceControls are skipped; every other control
                            // must carry a ControlToolTip, or the cast throws.
                            if (control == null) continue;
                            control.Label = control.Label.Replace("#N", i.ToString());
                            var tp = (ControlToolTip)control.ToolTip;
                            tp.Description = tp.Description.Replace("#N", i.ToString());
                        }
                        // The same list serves as both Items and ItemsSource, so each copied
                        // control is displayed directly.
                        var newContainer = new ControlContainer {Items = ls, ItemsSource = ls};
                        mpc.Add(newContainer);
                    }
                    return mpc;
                case "Notes":
                    var notes = new ListContainer
                    {
                        Label = group.Name,
                        GroupList = { MaxHeight = 150 }
                    };
                    // Eight note rows, for indices 0 to 7. Here the template index is "/1", so i =
                    // 0 turns "/1" into "/0" and i = 1 leaves paths unchanged.
                    for (int i = 0; i <= 7; i++)
                    {
                        ParSessionsJobs parameter = new ParSessionsJobs();
                        parameter.Init(container, i);
                        var ls = ControlContainer.ReplaceControls(container.Items, "/1", "/" + i);
                        // The row's controls are laid out side by side. ItemsSource holds only
                        // this panel, while Items still lists the controls themselves.
                        var st = new StackPanel { Orientation = Orientation.Horizontal };
                        foreach (var control in ls.Where(o => o != null))
                        {
                            control.Label = control.Label.Replace("#N", i.ToString());
                            var tp = (ControlToolTip)control.ToolTip;
                            tp.Description = tp.Description.Replace("#N", i.ToString());
                            st.Children.Add(new ContentPresenter { Content = control });
                        }
                        var newContainer = new ControlContainer { Items = ls, ItemsSource = new List<object> { st } };
                        notes.Add(newContainer);
                    }
                    return notes;
                case "PortSer":
                    var ports = new ListContainer
                    {
                        Label = group.Name
                    };
                    // Eight serial port entries, for indices 0 to 7, each initialised from the
                    // same template.
                    for (int i = 0; i <= 7; i++)
                    {
                        var parameter = new ParPortSer();
                        parameter.Init(container, i);
                        ports.Add(parameter);
                    }
                    return ports;
                // These cases replace the group with a dedicated control initialised from the
                // template container; some also pass the group name.
                case "DatumControl":
                    var datumControl = new DatumControl();
                    datumControl.Init(container);
                    return datumControl;
                case "RefPositionHandler":
                    var refPosition = new RefPositionHandler();
                    refPosition.Init(container);
                    return refPosition;
                case "PositionHandler":
                    var position = new PositionHandler();
                    position.Init(container, group.Name);
                    return position;
                case "AntennaOffsetsHandler":
                    var antOffsets = new ArpL1OffsetsControl();
                    antOffsets.Init(container, group.Name);
                    return antOffsets;
                case "DefaultHandler":
                    return container;
                case "BltB":
                    var b = (ControlContainer)container;
                    // List.Contains compares the whole string, so the group is hidden unless
                    // exactly "/dev/blt/b" is among the Bluetooth ports; a null list throws here.
                    if (!bltPorts.Contains(@"/dev/blt/b"))
                    {
                        b.Style = (Style)Resources["Invisible"];
                    }
                    return container;
                case "BltA":
                    var a = (ControlContainer)container;
                    if (!bltPorts.Contains(@"/dev/blt/a"))
                    {
                        a.Style = (Style)Resources["Invisible"];
                    }
                    return container;
                case "BltSerB":
                    var serB = (ControlContainer)container;
                    if (!bltPorts.Contains(@"/dev/ser/b"))
                    {
                        serB.Style = (Style)Resources["Invisible"];
                    }
                    return container;
                case "BltSerE":
                    var serE = (ControlContainer)container;
                    if (!bltPorts.Contains(@"/dev/ser/e")) serE.Style = (Style)Resources["Invisible"];
                    return container;
                case "BltHw":
                    var hw = (ControlContainer)container;
                    // The hardware group is hidden only when no Bluetooth port at all is reported.
                    if (bltPorts.Count == 0) hw.Style = (Style)Resources["Invisible"];
                    return container;
                // Style-only cases: the container object is kept and only its Style is swapped for
                // the named resource.
                case "Wrap":
                    var wrap = (ControlContainer)container;
                    wrap.Style = (Style)Resources["WrapGroup"];
                    return container;
                case "Expand":
                    var expand = (ControlContainer)container;
                    expand.Style = (Style)Resources["ExpandGroup"];
                    return container;
                case "EmptyGroup":
                    var emptyGroup = (ControlContainer)container;
                    emptyGroup.Style = (Style)Resources["EmptyGroup"];
                    return container;
                case "WrapNoShared":
                    var wrapNoShared = (ControlContainer)container;
                    wrapNoShared.Style = (Style)Resources["WrapNoShared"];
                    return container;
                case "ModemWithButton":
                    try
                    {
                        // The model is upper-cased before the lookup. A null model throws inside
                        // the try, and the exception is logged, leaving the container unstyled.
                        var receiver = receiverModel.ToUpper();
                        if (Gnss.Constants.ModemViaBluetooth.Contains(receiver))
                        {
                            var modem = (ControlContainer) container;
                            modem.Style = (Style) Resources["ModemWithButton"];
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.TraceError(exception);
                    }

                    return container;
                // Three handler names share one hide rule. After upper-casing, a model starting
                // with OMEGA or equal to TRIUMPH3 or SIGMA_S gets the Invisible style.
                case "LinkToSpecs":
                case "OmegaHide":
                case "OmegaHideHandler":
                    var s = receiverModel.ToUpper();
                    if (s.StartsWith("OMEGA") || s == "TRIUMPH3" || s == "SIGMA_S")
                    {
                        var presenter = (ControlContainer) container;
                        presenter.Style = (Style) Resources["Invisible"];
                    }
                    return container;
                case "OmegaVisHandler":
                    var str = receiverModel.ToUpper();
                    // Visible only for OMEGA-prefixed models and the six exact names; any other
                    // model, for example "ALPHA", is hidden.
                    if (!str.StartsWith("OMEGA") && str != "TRIUMPH3" && str != "RS_S" && str != "SIGMA_S" &&
                        str != "TRIUMPH_3NR" && str != "TRIUMPH_1MP" && str != "PULSER_ONE")
                    {
                        var presenter = (ControlContainer) container;
                        presenter.Style = (Style) Resources["Invisible"];
                    }
                    return container;
                case "LinuxVisHandler":
                    if (!isLinux)
                    {
                        var presenter = (ControlContainer) container;
                        presenter.Style = (Style) Resources["Invisible"];
                    }
                    return container;
                case "LinuxNotOemVisHandler":
                    // Both operands are bool, so | is a logical OR without short-circuit. The
                    // group stays visible only on Linux when not OEM.
                    if (!isLinux | isOem)
                    {
                        var presenter = (ControlContainer)container;
                        presenter.Style = (Style)Resources["Invisible"];
                    }
                    return container;
                case "ExpandStack":
                    var presenterStack = (ControlContainer) container;
                    presenterStack.Style = (Style) Resources["ExpandStack"];
                    return container;
                case "TerrastarStationsHandler":
                    var terStations = new TerStationListControl();
                    terStations.Init(container, group.Name);
                    return terStations;
                case "TerrastarBeamHandler":
                    var TerrastarBeam = new TerrastarBeamControl();
                    TerrastarBeam.Init(container, group.Name);
                    return TerrastarBeam;
                case "ListHandler":
                {
                    var source = container.GetControls();
                    var list =
                        source.Values
                        .Where(p => p.ParType == "list");
                    foreach (var controlBase in list)
                        controlBase.IsList = true;
                }
                    return container;
                case "Invisible":
                    var invisible = (ControlContainer)container;
                    invisible.Style = (Style)Resources["Invisible"];
                    return container;
                // Group-level counterpart of the category case: the group is hidden by style
                // instead of being dropped.
                case "DevelopVisible":
                    var testPanel = (ControlContainer)container;
                    if (!Config.Instance.Development)
                    {
                        testPanel.Style = (Style)Resources["Invisible"];
                    }
                    return container;
                case "SensorVisHandler":
                    var sen = receiverModel.ToUpper();
                    // Visible only when the upper-cased model appears in SensorModels.
                    if (!Gnss.Constants.SensorModels.Contains(sen))
                    {
                        var sensor = (ControlContainer)container;
                        sensor.Style = (Style)Resources["Invisible"];
                    }
                    return container;
                case "SigmaSHideHandler":
                    var sigs = receiverModel.ToUpper();
                    // Any model starting with SIGMA is hidden, not only SIGMA_S.
                    if (sigs.StartsWith("SIGMA"))
                    {
                        var sensor = (ControlContainer)container;
                        sensor.Style = (Style)Resources["Invisible"];
                    }
                    return container;
                case "AggregateDependentGroupHandler":
                    // The wrapper replaces the container. Dependencies are subscribed before it is
                    // returned, so they are wired as soon as the wrapper is used.
                    var depgroup = new AllAggregateControlContainerWrapper(container);
                    depgroup.SubscribeDependent();
                    return depgroup;
                case "AllDependentGroupHandler":
                    var depgroup2 = new AllControlContainerWrapper(container);
                    depgroup2.SubscribeDependent();
                    return depgroup2;
                case "JStarBeamHandler":
                    var jstarGroup = (ControlContainer)container;
                    var controls = jstarGroup.GetControls();
                    // When no key ends with "beam/chan", FirstOrDefault yields a pair with a null
                    // Value. The is-test is then false and no back reference is set.
                    var beamChan = controls.FirstOrDefault(c => c.Key.EndsWith("beam/chan"));

                    if (beamChan.Value is BeamControl)
                    {
                        var beamControl = beamChan.Value as BeamControl;
                        beamControl.Container = jstarGroup;
                    }    
                    // The group style is reset to DefaultGroup whether or not a beam control was
                    // found.
                    jstarGroup.Style = (Style)GroupHandler.Resources["DefaultGroup"];
                    return container;
                case "HideResetHandler":
                    var hideResetGroup = (ControlContainer)container;
                    var hideResetControls = hideResetGroup.GetControls();
                    // The first control whose key ends with "/reset" is collapsed. A missing match
                    // gives a null Value, which the check below skips.
                    var control2 = hideResetControls.FirstOrDefault(c => c.Key.EndsWith("/reset"));
                    var baseControl = control2.Value;
                    if (baseControl != null)
                    {
                        baseControl.Visibility = Visibility.Collapsed;
                    }
                    return container;

                default:
                    return container;
            }
        }

        /// <summary>
        /// Binds the dependent control to the last list element, so it must be called right after
        /// that control is appended; a non-ControlBase last element is passed on as null. Initial
        /// visibility is set first. Then every ControlBase named as the dependent's main item gets
        /// MainPropertyChanged attached, and none is attached when DependentItem is null.
        /// </summary>
        public static void TuneDependentItem(List<object> controlBase, DependentControlBase control)
        {
            control.SetControlBase(controlBase.Last() as ControlBase);
            control.SetVisibility();
            foreach (var o in controlBase.Where(cb => cb is ControlBase).Cast<ControlBase>()
                                                .Where(c => control.DependentItem != null && c.Name == control.DependentItem.MainItem))
            {
                o.PropertyChanged += control.MainPropertyChanged;
            }
        }

        /// <summary>
        /// Attaches a RenewedControlBase to the first control named Path and subscribes it. The
        /// first control named ObsoletePath has its description copied into the item, is handed to
        /// the wrapper and is taken out of the panel list. The list is expected to hold only
        /// ControlBase objects, or Cast throws.
        /// </summary>
        public static void TuneRenewedItem(List<object> controlBase, RenewedItem renewedItem)
        {
            var renewedControlBase = new RenewedControlBase(renewedItem);
            ControlBase rc = null;
            foreach (var o in controlBase.Cast<ControlBase>().Where(c => c.Name == renewedItem.Path))
            {
                renewedControlBase.SetControlBase(o);
                renewedControlBase.SubcribeToValueChanged();
                break;
            }
            foreach (var o in controlBase.Cast<ControlBase>().Where(c => c.Name == renewedItem.ObsoletePath))
            {
                renewedItem.ObsoleteDescription = o.Description;
                rc = o;
                renewedControlBase.SetObsoleteControl(rc);
                break;
            }
            // The removal happens after the loop because changing a List while enumerating it
            // throws InvalidOperationException.
            if (rc != null) controlBase.Remove(rc);
        }

        /// <summary>
        /// Adds a "works if &lt;label&gt; is &lt;value&gt;" hint to the last control in the list,
        /// which must be the control just added. The controlling item is found by its Name matching
        /// MainItem; with no match, or a null item, nothing changes.
        /// </summary>
        public static void HandleConditionItem(List<ControlBase> controlBases, ConditionItem conditionItem)
        {

            var conditionController = controlBases.Where(c => conditionItem != null && c.Name == conditionItem.MainItem).FirstOrDefault();
            if (conditionController == null)
                return;



            // Formatted with the current UI culture. For example, a controller labelled "Mode" and
            // a MainValue of "on" give "works if Mode is on".
            var instruction = string.Format(CultureInfo.CurrentUICulture, "works if {0} is {1}", conditionController.Label,
                conditionItem.MainValue);
            controlBases.Last().Condition = instruction;
            controlBases.Last().ConditionValue = conditionItem.OwnValue;

            // The help style is picked from the control's recorded resource name plus "WithHelp"
            // and the condition kind. For example, "DefaultComboBox" with Equal gives
            // ComboBoxWithHelpEq. Combinations not listed keep their current style.
            var res = controlBases.Last().Resource + "WithHelp";

            if (res == "DefaultComboBoxWithHelp" && conditionItem.Condition == NetFwBase.Condition.Equal)
                controlBases.Last().Style = (Style)Resources["ComboBoxWithHelpEq"];
            else if (res == "DefaultComboBoxWithHelp" && conditionItem.Condition == NetFwBase.Condition.NotEqual)
                controlBases.Last().Style = (Style)Resources["ComboBoxWithHelpNotEq"];
            else if (res == "DefaultTextBoxWithHelp" && conditionItem.Condition == NetFwBase.Condition.Equal)
                controlBases.Last().Style = (Style)Resources["TextBoxWithHelpEq"];
            else if (res == "DefaultTextBoxWithHelp" && conditionItem.Condition == NetFwBase.Condition.NotEqual)
                controlBases.Last().Style = (Style)Resources["TextBoxWithHelpNotEq"];
            else if (res == "WifiAccessPointsComboBoxWithHelp" && conditionItem.Condition == NetFwBase.Condition.NotEqual)
                controlBases.Last().Style = (Style)Resources["WifiAccessPointsComboBoxWithHelpNotEq"];
        }

        /// <summary>
        /// Objects that are not a HelpItem are ignored; a null control is rejected before that
        /// check.
        /// </summary>
        public static void HandleHelpItem(ControlBase control, object groupItem)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            var helpItem = groupItem as HelpItem;
            if (helpItem == null)
                return;

            // The HTML entity &quot; in the message is turned back into a double quote before it
            // is shown.
            control.Condition = helpItem.Message.Replace("&quot;", "\"");
            control.ConditionValue = helpItem.CheckValue;

            var res = control.Resource + "WithHelp";
            // Help items always use the NotEq style variant, and only for the default combo box
            // and text box resources.
            switch (res)
            {
                case "DefaultComboBoxWithHelp":
                    control.Style = (Style)Resources["ComboBoxWithHelpNotEq"];
                    break;
                case "DefaultTextBoxWithHelp":
                    control.Style = (Style)Resources["TextBoxWithHelpNotEq"];
                    break;
            }
        }

        /// <summary>
        /// Wraps the control in an editable array control with the item's Min and Max. It swaps out
        /// the last panel element, so the given control must be that last element. An empty list
        /// makes Last throw.
        /// </summary>
        public static void HandleEditableArrayItem(List<object> panelItems, EditableArrayItem item, ControlBase control)
        {
            var editableControl = new EditableArrayControlBase(control);
            editableControl.Style = (Style)Resources["EditableArray"];
            editableControl.Min = item.Min;
            editableControl.Max = item.Max;
            panelItems.Remove(panelItems.Last());
            panelItems.Add(editableControl);
        }

        public static void HandleArrayIndexItem(List<object> panelItems, ArrayIndexItem arrayIndexItem)
        {
            EditableArrayControlBase editableControl = null;
            
            // If several editable arrays are present, the last one in the panel wins. Every panel
            // item must be a ControlBase, or Cast throws.
            foreach (var c in panelItems.Cast<ControlBase>().Where(c => c is EditableArrayControlBase))
            {
                editableControl = c as EditableArrayControlBase;
            }

            // Array index items need an earlier editable array in the same panel; without one this
            // call does nothing.
            if (editableControl == null)
                return;

            // The index control links the editable array to the panel's last control, then sets
            // its initial visibility before listening for value changes.
            var rControl = new ArrayIndexControlBase(editableControl, arrayIndexItem);
            rControl.SetControlBase(panelItems.Last() as ControlBase);
            rControl.SetVisibility();
            rControl.SubcribeToValueChanged();
        }

        /// <summary>
        /// Restricts the values of the control named Path according to the controller named
        /// MainItem. If either is missing, nothing is wired.
        /// </summary>
        public static void HandleAvailValuesItem(List<ControlBase> controlBases, AvailValuesItem availItem)
        {
            var conditionController = controlBases.Where(c => availItem != null && c.Name == availItem.MainItem).FirstOrDefault();
            if (conditionController == null)
                return;

            var availValuesControl = new AvailValuesControlBase(availItem, conditionController);

            var availValuesContainer = controlBases.Where(c => availItem != null && c.Name == availItem.Path).FirstOrDefault();
            if (availValuesContainer == null)
                return;

            // The target's list flag is taken from the item before the wrapper is bound to it.
            availValuesContainer.IsList = availItem.IsList;

            availValuesControl.SetControlBase(availValuesContainer);
            availValuesControl.SetVisibility();
            availValuesControl.SubcribeToValueChanged();
        }

        /// <summary>
        /// Appends generated controls to a panel list. Handler names other than the two below
        /// change nothing.
        /// </summary>
        public static void HandleGroupItem(List<object> panelItems, NetFwBase.GroupItem item)
        {
            if (panelItems == null)
                throw new ArgumentNullException("items");
            if (item == null)
                throw new ArgumentNullException("item");
            switch (item.Handler)
            {
                case ("PortOut"):
                    // The first panel item is passed as the base control; it is null when the
                    // panel is empty or its first item is not a ControlBase.
                    ControlBase pControl = null;
                    if (panelItems.Count > 0)
                        pControl = panelItems[0] as ControlBase;
                    var portOut = new PortOutput(item, pControl);
                    panelItems.AddRange(portOut.GetBase().Cast<object>());
                    break;
                case ("TCPStatIP"):
                    var statIp = new TcpStatIP();
                    panelItems.AddRange(statIp.GetBase().Cast<object>());
                    break;
            }
        }
        /// <summary>
        /// Item-level handlers for a single control. Model names are compared as passed, with no
        /// upper-casing.
        /// </summary>
        public static void HandleGroupItem(ControlBase control, FwParameter parameter, string handler, string model)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            if (parameter == null)
                throw new ArgumentNullException("parameter");

            switch (handler)
            {
                case "AntennaHandler":
                    control.Label = "Antenna type (for RTCM 2.x and 3.0)";
                    control.Style = (Style)Resources["DefaultComboBox"];

                    // A relative path with a Windows separator, resolved against the folder of the
                    // executing assembly.
                    string db3Path = @"Resources\antennas.db3";
                    try
                    {
                        var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        // A null folder ends the whole method, not just this case; the label and
                        // style set above remain.
                        if (path == null)
                            return;
                        var types = HubDbUtilities.GetAntennasType(Path.Combine(path, db3Path)).ToList();
                        // "ADVNULLANTENNA" is inserted at index 0 so it is always the first
                        // choice, ahead of the names from the database.
                        types.Insert(0, "ADVNULLANTENNA");
                        // Dispatcher.Invoke runs the assignment synchronously on the control's own
                        // dispatcher thread.
                        control.Dispatcher.Invoke(new Action(()=>control.AvailableValues = types));
                    }
                    catch (Exception exception)
                    {
                        Debug.WriteLine(exception);
                        Logger.TraceError(exception);
                    }
                    break;
                case "MountPointHandler":
                    control.Style = (Style)Resources["DefaultComboBox"];
                    break;
                case "PushActionHandler":
                    control.Style = (Style)Resources["PushActionComboBox"];
                    break;
                case "OmegaHideHandler":
                    // Collapses the control for OMEGA-prefixed models and the four exact names.
                    // Unlike the group-level rule, SIGMA_S is not among them.
                    if (model.StartsWith("OMEGA") || model == "TRIUMPH3" || model == "TRIUMPH_3NR" || model == "TRIUMPH_1MP" || model == "PULSER_ONE")
                    {
                        control.Visibility = Visibility.Collapsed;
                    }
                    break;
                case "OmegaVisHandler":
                    // Keeps the control only for OMEGA-prefixed models and the five exact names;
                    // any other model, for example "SIGMA_S", has it collapsed.
                    if (!model.StartsWith("OMEGA") && model != "TRIUMPH3" && model != "RS_S"
                        && model != "TRIUMPH_3NR" && model != "TRIUMPH_1MP" && model != "PULSER_ONE")
                    {
                        control.Visibility = Visibility.Collapsed;
                    }
                    break;
            }
        }
        /// <summary>
        /// Applies a named style and records the name in Resource, which the condition and help
        /// handlers later extend with "WithHelp". It must therefore run before them. A control with
        /// no content is set to present itself.
        /// </summary>
        public static void StyleGroupItem(ControlBase control, string style)
        {
            if (control == null) throw new ArgumentNullException("control");
            control.Style = (Style)Resources[style];
            control.Resource = style;
            if (control.Content == null) control.Content = control;
        }
    }
}
