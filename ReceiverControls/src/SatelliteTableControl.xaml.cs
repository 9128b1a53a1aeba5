/*
 * Displays a view model's satellite rows in a grouped FlexGrid table and keeps the grid in step
 * with that model. On Loaded the control takes a SatellitesViewModel from its DataContext, hands
 * its slot signal map to the cell factory, listens for its property changes and marks it active.
 * On Unloaded it detaches, deactivates the model and clears its data. Group collapse states are
 * saved by group name whenever a group is toggled and reapplied after the table is refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.FlexGrid;
using Controllers.ViewModels;
using DorvoTor;
using DorvoTor.Enums;
using ReceiverControls.Converters;

namespace ReceiverControls
{
    public partial class SatelliteTableControl
    {
        /// <summary>
        /// Keyed by the group name as a string rather than by row, so saved states still match
        /// after the grid regenerates its GroupRow objects; nothing here ever clears it.
        /// </summary>
        private readonly Dictionary<string, bool> _collapsedStates = new Dictionary<string, bool>();
        private readonly GroupCellFactory _cellFactory = new GroupCellFactory();

        private SatellitesViewModel _curModel;

        public SatelliteTableControl()
        {
            InitializeComponent();
            fxGrid.GroupHeaderConverter = new GroupHeaderConverter();
            fxGrid.MergeManager = new MyMergeManager();
            fxGrid.CellFactory = _cellFactory;
        }

        /// <summary>
        /// Shows or hides the first column by an and the last by sc, then reapplies saved collapse
        /// states; while the control is hidden the call is ignored entirely.
        /// </summary>
        public void UpdateTable(bool an, bool sc)
        {
            if (!IsVisible)
                return;

            fxGrid.Columns[0].Visible = an;
            fxGrid.Columns[fxGrid.Columns.Count - 1].Visible = sc;
            CollapseRestore();
        }

        private void CollapseRestore()
        {
            // Only group rows with a saved entry that differs from their current state are
            // changed, so groups never toggled keep whatever state the grid gives them.
            for (int i = 0; i < fxGrid.Rows.Count; i++)
            {
                var gr = fxGrid.Rows[i] as GroupRow;
                if (gr == null || gr.Group.Name == null)
                    continue;
                string gn = gr.Group.Name.ToString();
                if (_collapsedStates.ContainsKey(gn) && gr.IsCollapsed != _collapsedStates[gn])
                    gr.IsCollapsed = _collapsedStates[gn];
            }
        }

        private void FxGrid_GroupCollapsedChanged(object sender, CellRangeEventArgs e)
        {
            // Skips events whose row index lies beyond the current rows.
            if (e.Row >= fxGrid.Rows.Count)
                return;
            var gr = fxGrid.Rows[e.Row] as GroupRow;
            if (gr == null || gr.Group.Name == null)
                return;
            string gn = gr.Group.Name.ToString();
            // Adds a new entry or overwrites the old one, so the latest toggle for a name wins.
            if (_collapsedStates.ContainsKey(gn))
                _collapsedStates[gn] = gr.IsCollapsed;
            else
                _collapsedStates.Add(gn, gr.IsCollapsed);
        }

        public void SetCellFactory(Dictionary<SatSystem, Dictionary<int, SignalFreq>> signals)
        {
            _cellFactory.SlotSignals = signals;
        }

        private void fxGrid_SortedColumn(object sender, CellRangeEventArgs e)
        {
        }

        /// <summary>
        /// Reacts to SlotSignals, IsAn and IsSc changes on the view model.
        /// Updates the cell factory or the table's column visibility.
        /// </summary>
        private void CurModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var satViewModel = sender as SatellitesViewModel;
            if (satViewModel == null)
                return;
            switch (e.PropertyName)
            {
                case "SlotSignals":
                    // Only replaces the factory's signal map, so it needs no dispatcher call.
                    SetCellFactory(satViewModel.SlotSignals);
                    break;
                case "IsAn":
                case "IsSc":
                    // Invoke runs the column update on the control's UI thread and blocks the
                    // raising thread until it finishes.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        UpdateTable(satViewModel.IsAn, satViewModel.IsSc);
                    }));
                    break;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Unsubscribe();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // obtain a view model we are working with
            var tempModel = DataContext as SatellitesViewModel;
            // If the DataContext is not a SatellitesViewModel, nothing is subscribed and a later
            // Unsubscribe returns at once.
            if (tempModel != null)
            {
                _curModel = tempModel;
                Subscribe();
            }
        }

        /// <summary>
        /// Subscribes the content control to a view model.
        /// </summary>
        private void Subscribe()
        {
            if (_curModel == null)
                return;
            if (_curModel.SlotSignals != null)
                SetCellFactory(_curModel.SlotSignals);
            _curModel.PropertyChanged += CurModel_PropertyChanged;
            _curModel.IsActive = true;
        }

        /// <summary>
        /// If the work is already subscribed to a view model, empties the view
        /// and unsubscribes from the model.
        /// </summary>
        private void Unsubscribe()
        {
            if (_curModel == null)
                return;
            // clear data
            _curModel.PropertyChanged -= CurModel_PropertyChanged;
            _curModel.IsActive = false;
            _curModel.ClearData(false);
            // Clearing the reference makes a repeated Unloaded a no-op.
            _curModel = null;
        }
    }
}
