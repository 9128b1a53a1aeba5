using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ParametersBuilder
{
    /// <summary>
    /// A page or group of parameter controls. Items holds the controls and nested containers; a
    /// container made around another one (a wrapper) reads and writes the inner one's label,
    /// items and content, takes its style and reports its controls.
    /// </summary>
    public class ControlContainer : ItemsControl, IControlContainer, INotifyPropertyChanged
    {
        private readonly IControlContainer _inner;
        private string _label;
        private object _content;
        private IEnumerable _items;
        private bool _isTabContainer;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ControlContainer()
        {
        }

        public ControlContainer(IControlContainer inner)
        {
            _inner = inner;
            if (inner == null)
                return;
            Style = inner.Style;
            ItemsSource = inner.Items;
        }

        public string Label
        {
            get { return _inner != null ? _inner.Label : _label; }
            set
            {
                if (_inner != null)
                    _inner.Label = value;
                else
                    _label = value;
                RaisePropertyChanged("Label");
            }
        }

        /// <summary>
        /// What the page shows: the container itself for a panel, the nested TabControl for a tab
        /// container.
        /// </summary>
        public object Content
        {
            get { return _inner != null ? _inner.Content : _content; }
            set
            {
                if (_inner != null)
                    _inner.Content = value;
                else
                    _content = value;
            }
        }

        /// <summary>
        /// Set once the page's values are read from the receiver; not FrameworkElement.IsLoaded.
        /// </summary>
        public new bool IsLoaded { get; set; }

        public bool IsTabContainer
        {
            get { return _inner != null ? _inner.IsTabContainer : _isTabContainer; }
            set
            {
                if (_inner != null)
                    _inner.IsTabContainer = value;
                else
                    _isTabContainer = value;
            }
        }

        /// <summary>
        /// The controls and nested containers; not ItemsControl.Items, which shows ItemsSource.
        /// </summary>
        public new IEnumerable Items
        {
            get { return _inner != null ? _inner.Items : _items; }
            set
            {
                if (_inner != null)
                    _inner.Items = value;
                else
                    _items = value;
            }
        }

        public bool IsCollapsed => Visibility == Visibility.Collapsed || (_inner != null && _inner.IsCollapsed);

        public Dictionary<string, ControlBase> GetControls()
        {
            return _inner != null ? _inner.GetControls() : getControls(Items, false);
        }

        public Dictionary<string, ControlBase> GetEditedControls()
        {
            return _inner != null ? _inner.GetEditedControls() : getControls(Items, true);
        }

        public Dictionary<string, ControlBase> GetConfigurationControls()
        {
            return _inner != null ? _inner.GetConfigurationControls() : GetConfigurationControls(Items);
        }

        public Dictionary<string, ControlBase> GetReadOnlyControls()
        {
            return _inner != null ? _inner.GetReadOnlyControls() : GetReadOnlyControls(Items);
        }

        public Dictionary<string, ControlBase> GetDependentControls()
        {
            return _inner != null ? _inner.GetDependentControls() : GetDependentControls(Items);
        }

        /// <summary>
        /// The controls among items and inside nested containers, keyed by parameter path; with
        /// editedOnly, only the changed ones. Hidden containers (other models, absent ports) are
        /// left out.
        /// </summary>
        public static Dictionary<string, ControlBase> getControls(IEnumerable items, bool editedOnly)
        {
            return editedOnly
                ? Collect(items, c => c.IsChanged, c => c.GetEditedControls())
                : Collect(items, c => true, c => c.GetControls());
        }

        /// <summary>
        /// Controls written to a configuration script: the writable ones and the stand-alone ones
        /// that build their own commands.
        /// </summary>
        public static Dictionary<string, ControlBase> GetConfigurationControls(IEnumerable items)
        {
            return Collect(items, c => c.Access == Access.Rw || c.IsStandAlone, c => c.GetConfigurationControls());
        }

        /// <summary>
        /// Controls the receiver changes by itself, read again while the page is shown.
        /// </summary>
        public static Dictionary<string, ControlBase> GetReadOnlyControls(IEnumerable items)
        {
            return Collect(items, c => c.Access == Access.R, c => c.GetReadOnlyControls());
        }

        /// <summary>
        /// Controls that follow a main parameter, read again after a save.
        /// </summary>
        public static Dictionary<string, ControlBase> GetDependentControls(IEnumerable items)
        {
            return Collect(items, c => c.IsDependent, c => c.GetDependentControls());
        }

        /// <summary>
        /// Walks the items: a control is taken when filter accepts it, a visible nested container
        /// gives its own selection.
        /// </summary>
        private static Dictionary<string, ControlBase> Collect(IEnumerable items, System.Func<ControlBase, bool> filter,
            System.Func<IControlContainer, Dictionary<string, ControlBase>> nested)
        {
            var result = new Dictionary<string, ControlBase>();
            if (items == null)
                return result;
            foreach (var item in items)
            {
                if (item is ControlBase control)
                {
                    if (control.Name != null && filter(control))
                        result[control.Name] = control;
                }
                else if (item is IControlContainer container && !container.IsCollapsed)
                {
                    foreach (var pair in nested(container))
                        result[pair.Key] = pair.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Renamed copies of the controls: the keys stay the template's keys, so a layout can
        /// find each copy by the template path. Controls that cannot be copied are left out.
        /// </summary>
        public static Dictionary<string, ControlBase> ReplaceControls(Dictionary<string, ControlBase> controls, string from, string to)
        {
            var result = new Dictionary<string, ControlBase>();
            foreach (var pair in controls)
            {
                var copy = pair.Value.CloneReplaced(from, to);
                if (copy != null)
                    result[pair.Key] = copy;
            }
            return result;
        }

        /// <summary>
        /// A renamed copy of each ControlBase item, in order; null for any other item.
        /// </summary>
        public static IEnumerable<ControlBase> ReplaceControls(IEnumerable items, string from, string to)
        {
            var result = new List<ControlBase>();
            if (items == null)
                return result;
            foreach (var item in items)
                result.Add((item as ControlBase)?.CloneReplaced(from, to));
            return result;
        }
    }
}
