/*
 * Draws a checkbox in every row header and a select-all checkbox in the grid's top-left corner,
 * and ties their checked state to the grid's row selection. The cell factory builds each box and
 * subscribes it to the grid's SelectionChanged event while the box is loaded, unsubscribing on
 * unload so that header cells the grid discards stop receiving updates. Clicking the corner box
 * selects or clears every row. Clicking a row box does nothing, because it ignores hit tests. The
 * user control resizes its rows whenever the grid loads them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using C1.WPF.FlexGrid;
using NetInterfaces;

namespace ReceiverControls
{
    /// <summary>
    /// Cell factory that replaces the default header content with checkboxes.
    /// </summary>
    internal class StandardCellFactory : CellFactory
    {
        public override void CreateRowHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            base.CreateRowHeaderContent(grid, bdr, rng);

            var rowIndex = rng.Row;

            CheckBox cb = CreateCheckBox(bdr, rowIndex);
            // The box is display-only: clicks pass through to the header, so the grid's own
            // selection handling decides its state.
            cb.IsHitTestVisible = false;
            bdr.ToolTip = LocalResources.Properties.Resources.SelectString;
            var row = grid.Rows[rowIndex];
            cb.IsVisibleChanged += (sender, e) =>
            {
                // The selection may have changed while the box was hidden, so its state is re-read
                // when it is shown again.
                if (cb.IsVisible)
                {
                    cb.IsChecked = row.Selected;
                }
            };
            EventHandler<CellRangeEventArgs> onSelectionChanged = (s, e) =>
            {
                cb.IsChecked = row.Selected;
            };
            // The box follows the selection only while it is in the visual tree.
            cb.Loaded += (sender, e) =>
            {
                // Removing the handler before adding it keeps a box that is loaded more than once
                // from holding two subscriptions.
                grid.SelectionChanged -= onSelectionChanged;
                grid.SelectionChanged += onSelectionChanged;
                cb.IsChecked = row.Selected;
            };
            cb.Unloaded += (sender, e) =>
            {
                grid.SelectionChanged -= onSelectionChanged;
            };
        }
        public override void CreateTopLeftContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            base.CreateTopLeftContent(grid, bdr, rng);

            var rowIndex = rng.Row;

            CheckBox cb = CreateCheckBox(bdr, rowIndex);
            cb.Name = "cbAll";
            cb.IsThreeState = true;
            cb.ToolTip = LocalResources.Properties.Resources.SelectAllString;
            cb.Click += (sender, e) =>
            {
                // In the indeterminate state, IsChecked is null and counts as unchecked here, so
                // that click clears the selection.
                if (cb.IsChecked.GetValueOrDefault())
                {
                    grid.SelectAll();
                }
                else
                {
                    // Passing -1, -1 makes the selection an empty range, which deselects every
                    // row.
                    grid.Selection = new CellRange(-1, -1);
                }
            };
            // For example, with 5 rows, 5 selected gives checked, 2 gives indeterminate (null) and
            // 0 gives unchecked.
            EventHandler<CellRangeEventArgs> onSelectionChanged = (s, e) =>
            {
                var count = grid.Rows.Selected.Count;
                if (count == grid.Rows.Count)
                {
                    cb.IsChecked = true;
                    return;
                }
                if (count > 0)
                {
                    cb.IsChecked = null;
                    return;
                }
                cb.IsChecked = false;
            };
            // The box follows the selection only while it is in the visual tree.
            cb.Loaded += (sender, e) =>
            {
                grid.SelectionChanged -= onSelectionChanged;
                grid.SelectionChanged += onSelectionChanged;
                // Runs the handler once to set the initial state, since it ignores its arguments.
                onSelectionChanged(grid, null);
            };
            cb.Unloaded += (sender, e) =>
            {
                grid.SelectionChanged -= onSelectionChanged;
            };
        }
        private CheckBox CreateCheckBox(Border bdr, int row)
        {
            // Removes the content that the base call just created, so the checkbox is the header's
            // only child.
            bdr.Child = null;
            CheckBox result = new CheckBox
            {
                IsChecked = false,
                Margin = new Thickness(2),
                Tag = row,
                Name = "cb" + row.ToString(),
                VerticalAlignment = VerticalAlignment.Center,
            };
            bdr.Child = result;
            return result;
        }
    }
    /// <summary>
    /// Логика взаимодействия для SysSlotsControl.xaml
    /// </summary>
    public partial class SysSlotsControl : UserControl
    {
        public SysSlotsControl()
        {
            this.InitializeComponent();
            // Rows are sized to their content after each load, because the row count is only known
            // then.
            this.fxGrid.LoadedRows += (s, e) =>
              {
                  this.fxGrid.AutoSizeRows(0, this.fxGrid.Rows.Count - 1, 20, true);
              };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
