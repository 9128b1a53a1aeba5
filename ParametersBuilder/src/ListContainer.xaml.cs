/*
 * WPF container that implements IControlContainer by keeping its own list of child containers
 * alongside the visual GroupList. Add puts each child into both lists. Every control query passes
 * that private list to a static ControlContainer helper.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ParametersBuilder
{
    /// <summary>
    /// Interaction logic for ListContainer.xaml
    /// </summary>
    public partial class ListContainer : IControlContainer
    {
        /// <summary>
        /// Backing store for Items, filled only by Add, so the queries see only containers added
        /// through Add.
        /// </summary>
        private readonly List<object> _items=new List<object>();

        public ListContainer()
        {
            InitializeComponent();
        }


        #region IControlContainer Members

        public string Label { get; set; }
        public object Content { get; set; }
        /// <summary>
        /// Hides the framework IsLoaded with a plain settable flag that does not follow the
        /// element's load state.
        /// </summary>
        public new bool IsLoaded { get; set; }
        public bool IsTabContainer { get; set; }
        public TabControl TabControl { get; set; }
        /// <summary>
        /// Hides the base Items; the setter discards any value, so the list cannot be replaced from
        /// outside.
        /// </summary>
        public new IEnumerable Items { get=>_items; set { } }
        Style IControlContainer.Style { get => Style; }

        public bool IsCollapsed => Visibility == Visibility.Collapsed;

        public Dictionary<string, ControlBase> GetControls()
        {
            // Differs from GetEditedControls only by passing false instead of true.
            return ControlContainer.getControls(Items, false);

        }

        public Dictionary<string, ControlBase> GetEditedControls()
        {
            return ControlContainer.getControls(Items, true);
        }

        public Dictionary<string, ControlBase> GetConfigurationControls()
        {
            return ControlContainer.GetConfigurationControls(Items);

        }

        public Dictionary<string, ControlBase> GetReadOnlyControls()
        {
            return ControlContainer.GetReadOnlyControls(Items);
        }

        public Dictionary<string, ControlBase> GetDependentControls()
        {
            return ControlContainer.GetDependentControls(Items);
        }

        public void Add(IControlContainer container)
        {
            // The child is added to both GroupList and the list, so it is shown and also reached
            // by the control queries.
            GroupList.Items.Add(container);
            _items.Add(container);
        }



        #endregion



    }
}
