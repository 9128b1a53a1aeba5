// Stand-in for DotNetProjects.Input.Toolkit, written from the project's calls: a WPF TextBox does
// the editing, and a pop-up ListBox under it shows the suggestions.
using System.Collections;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// A text box with a drop-down of suggestions. Typing at least MinimumPrefixLength characters
    /// (never, when it is -1) raises Populating; the handler fills ItemsSource and calls
    /// PopulateComplete, which opens the drop-down with the items that pass FilterMode. Picking
    /// an item (click, or Enter after the arrow keys) puts its text in the box and makes it
    /// SelectedItem.
    /// </summary>
    public class AutoCompleteBox : TextBox
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(AutoCompleteBox),
                new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(AutoCompleteBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty FilterModeProperty =
            DependencyProperty.Register(nameof(FilterMode), typeof(AutoCompleteFilterMode), typeof(AutoCompleteBox),
                new FrameworkPropertyMetadata(AutoCompleteFilterMode.StartsWith));

        public static readonly DependencyProperty MinimumPrefixLengthProperty =
            DependencyProperty.Register(nameof(MinimumPrefixLength), typeof(int), typeof(AutoCompleteBox),
                new FrameworkPropertyMetadata(1));

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(AutoCompleteBox),
                new FrameworkPropertyMetadata(false, OnIsDropDownOpenChanged));

        private readonly Popup _popup;
        private readonly ListBox _list;

        /// <summary>
        /// Set while the box itself writes Text, so that no population follows.
        /// </summary>
        private bool _settingText;

        static AutoCompleteBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteBox), new FrameworkPropertyMetadata(typeof(TextBox)));
        }

        public AutoCompleteBox()
        {
            _list = new ListBox { MaxHeight = 200, Focusable = false };
            _list.PreviewMouseLeftButtonUp += List_PreviewMouseLeftButtonUp;
            _popup = new Popup
            {
                Child = _list,
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false
            };
            _popup.Closed += (s, e) => IsDropDownOpen = false;
        }

        public event EventHandler<PopulatingEventArgs> Populating;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public AutoCompleteFilterMode FilterMode
        {
            get { return (AutoCompleteFilterMode)GetValue(FilterModeProperty); }
            set { SetValue(FilterModeProperty, value); }
        }

        /// <summary>
        /// Characters needed before Populating is raised; -1 turns population off.
        /// </summary>
        public int MinimumPrefixLength
        {
            get { return (int)GetValue(MinimumPrefixLengthProperty); }
            set { SetValue(MinimumPrefixLengthProperty, value); }
        }

        /// <summary>
        /// Whether the drop-down is wanted; it shows only while there are items to list.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Tells the box the Populating handler has filled ItemsSource: lists the items that pass
        /// FilterMode and opens the drop-down.
        /// </summary>
        public void PopulateComplete()
        {
            RefreshList();
            IsDropDownOpen = true;
            UpdatePopup();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_settingText)
                return;
            string text = Text ?? string.Empty;
            int minimum = MinimumPrefixLength;
            if (minimum < 0 || text.Length < minimum)
            {
                IsDropDownOpen = false;
                return;
            }
            Populating?.Invoke(this, new PopulatingEventArgs(text));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (_popup.IsOpen && _list.Items.Count > 0)
            {
                switch (e.Key)
                {
                    case Key.Down:
                        _list.SelectedIndex = Math.Min(_list.SelectedIndex + 1, _list.Items.Count - 1);
                        _list.ScrollIntoView(_list.SelectedItem);
                        e.Handled = true;
                        break;
                    case Key.Up:
                        _list.SelectedIndex = Math.Max(_list.SelectedIndex - 1, 0);
                        _list.ScrollIntoView(_list.SelectedItem);
                        e.Handled = true;
                        break;
                    case Key.Enter:
                        if (_list.SelectedItem != null)
                        {
                            Commit(_list.SelectedItem);
                            e.Handled = true;
                        }
                        break;
                    case Key.Escape:
                        IsDropDownOpen = false;
                        e.Handled = true;
                        break;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        private void List_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var container = ItemsControl.ContainerFromElement(_list, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (container == null)
                return;
            Commit(_list.ItemContainerGenerator.ItemFromContainer(container));
            e.Handled = true;
        }

        /// <summary>
        /// Puts the picked item's text in the box and makes the item SelectedItem (cleared first,
        /// so picking the same item again is reported again).
        /// </summary>
        private void Commit(object item)
        {
            IsDropDownOpen = false;
            _settingText = true;
            try
            {
                Text = item?.ToString() ?? string.Empty;
                CaretIndex = Text.Length;
            }
            finally
            {
                _settingText = false;
            }
            SelectedItem = null;
            SelectedItem = item;
            Focus();
        }

        private void RefreshList()
        {
            IEnumerable items = ItemsSource;
            if (items != null && FilterMode == AutoCompleteFilterMode.StartsWith)
            {
                string text = Text ?? string.Empty;
                items = items.Cast<object>()
                    .Where(i => (i?.ToString() ?? string.Empty).StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
                    .ToList();
            }
            _list.ItemsSource = items;
        }

        private void UpdatePopup()
        {
            _popup.MinWidth = ActualWidth;
            _popup.IsOpen = IsDropDownOpen && _list.Items.Count > 0;
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AutoCompleteBox)d).RefreshList();
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AutoCompleteBox)d).UpdatePopup();
        }
    }
}
