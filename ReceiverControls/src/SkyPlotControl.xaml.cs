/*
 * Drives a WPF sky-plot user control built on a C1 chart. The constructor fills a background
 * series, and the axis annotation handlers relabel the compass and elevation ticks. Two filters
 * decide which items of the "sats" collection view are shown: Filter and SysFilter store an
 * antenna-character set and a satellite-system list, then call RefreshView so that
 * CollectionViewSource_Filter re-reads them for every item. SetPosMask and SetLockMask both pass
 * the positioning and lock elevation thresholds to SetMasks, which turns them into offsets and
 * colours on the background series' gradient fill.
 */
using C1.WPF.C1Chart;
using C1.WPF.FlexGrid;
using Gnss;
using DorvoTor.Enums;
using Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for SkyPlotControl.xaml
    /// </summary>
    public partial class SkyPlotControl : UserControl
    {
        /// <summary>
        /// Antenna characters to show; null means no antenna filtering, while an empty set rejects
        /// every SatInfo item.
        /// </summary>
        private IEnumerable<char> _filter;
        /// <summary>
        /// Satellite systems to show; null means no system filtering.
        /// </summary>
        private List<SatSystem> _sysFilter;

        /// <summary>
        /// Цвет блокировки.
        /// </summary>
        private Color _lockColor = Color.FromArgb(102, 30, 144, 255);

        /// <summary>
        /// Цвет позиционирования.
        /// </summary>
        private Color _posColor = Color.FromArgb(102, 135, 206, 250);

        public SkyPlotControl()
        {
            InitializeComponent();

            // Gives backDs 360 points, one per index, each with the value 90.
            backDs.Values = new DoubleCollection(Enumerable.Repeat(90, 360).Select(i => (double)i));
        }

        /// <summary>
        /// Replaces the angle labels at 0, 90, 180 and 270 with N, E, S and W in a larger bold
        /// font. N is blue, S is red, and each margin moves the letter outward from its side. Any
        /// other angle keeps its default label.
        /// </summary>
        private void skyX_AnnoCreated(object sender, AnnoCreatedEventArgs e)
        {
            if (e.Label is TextBlock lbl)
            {
                switch (e.Value)
                {
                    case 0:
                        lbl.Text = "N";
                        lbl.Foreground = Brushes.Blue;
                        lbl.FontSize = 14;
                        lbl.FontWeight = FontWeights.Bold;
                        lbl.Margin = new Thickness(0, 0, 0, 10);
                        break;
                    case 90:
                        lbl.Text = "E";
                        lbl.FontSize = 14;
                        lbl.FontWeight = FontWeights.Bold;
                        lbl.Margin = new Thickness(7, 0, 0, 0);
                        break;
                    case 180:
                        lbl.Text = "S";
                        lbl.Foreground = Brushes.Red;
                        lbl.FontSize = 14;
                        lbl.FontWeight = FontWeights.Bold;
                        lbl.Margin = new Thickness(7, 0, 0, 0);
                        break;
                    case 270:
                        lbl.Text = "W";
                        lbl.FontSize = 14;
                        lbl.FontWeight = FontWeights.Bold;
                        lbl.Margin = new Thickness(0, 0, 7, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Blanks the radial labels at 0 and 90 and lifts every other label 10 units up with a
        /// negative top margin.
        /// </summary>
        private void skyY_AnnoCreated(object sender, AnnoCreatedEventArgs e)
        {
            if (e.Label is TextBlock lbl)
            {
                if (e.Value == 0 || e.Value == 90)
                    lbl.Text = string.Empty;
                else
                    lbl.Margin = new Thickness(0, -10, 0, 0);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The sequence is kept by reference, not copied, and is read again on each later refresh.
        /// </summary>
        public void Filter(IEnumerable<char> filter)
        {
            _filter = filter;

            RefreshView();
        }

        /// <summary>
        /// Copies the systems into a list, so later changes to the caller's sequence have no
        /// effect. A null argument makes ToList throw before anything is stored.
        /// </summary>
        internal void SysFilter(IEnumerable<SatSystem> sysFilter)
        {
            _sysFilter = sysFilter.ToList();
            RefreshView();
        }

        /// <summary>
        /// Does nothing if the "sats" resource is missing, is not a CollectionViewSource, or has no
        /// view yet. Otherwise Refresh re-runs CollectionViewSource_Filter for every item.
        /// </summary>
        private void RefreshView()
        {
            if (this.Resources["sats"] is CollectionViewSource src && src.View != null)
                src.View.Refresh();
        }

        /// <summary>
        /// With both filters null every item is accepted, including items that are not SatInfo.
        /// Once either filter is set, only SatInfo items that pass each non-null filter are
        /// accepted. For example, filter "AB" with a null system list accepts satellites whose
        /// Antenna is 'A' or 'B'.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (_filter == null)
            {
                e.Accepted = _sysFilter == null ? true : e.Item is SatInfo sat && _sysFilter.Contains(sat.SatSys);
            }
            else if (_sysFilter != null)
            {
                e.Accepted = e.Item is SatInfo sat ? _filter.Contains(sat.Antenna) && _sysFilter.Contains(sat.SatSys) : false;
            }
            else
            {
                e.Accepted = e.Item is SatInfo sat ? _filter.Contains(sat.Antenna) : false;
            }
        }

        /// <summary>
        /// Установка порога по позиционированию.
        /// </summary>
        /// <param name="posElm">Позиционирование.</param>
        /// <param name="lockElm">Маска блокировки</param>
        internal void SetPosMask(int posElm, int lockElm)
        {
            // Forwards both thresholds unchanged, exactly as SetLockMask does, so either call
            // recomputes the whole gradient.
            SetMasks(posElm, lockElm);
        }

        /// <summary>
        /// Установка порога по маске угла места.
        /// </summary>
        /// <param name="posElm">Позиционирование.</param>
        /// <param name="lockElm">Маска блокировки</param>
        internal void SetLockMask(int posElm, int lockElm)
        {
            SetMasks(posElm, lockElm);
        }

        /// <summary>
        /// Requires backDs.ConnectionFill to be a GradientBrush with at least five stops. Stops 0
        /// and 1 mark the start of the first band, stops 2 and 3 the boundary between bands, and
        /// stop 4 the outer colour.
        /// </summary>
        private void SetMasks(int posElm, int lockElm)
        {
            // Maps an elevation in degrees to a gradient offset: 90 gives 0, 0 gives 1 and a
            // negative elevation gives more than 1. For example, 10 degrees gives 1 - 10/90 ≈
            // 0.889.
            var lockOffset = 1 - lockElm / 90d;
            // If both offsets exceed 1 (both elevations negative), the brush is left as it was. If
            // only one threshold is at or below zero, every stop offset is set from the other and
            // its colour fills the band. Otherwise the lower-elevation band gets the outer colour.
            // For example, pos 15 and lock 5 give posOffset ≈ 0.833 and lockOffset ≈ 0.944, so
            // positioning colour covers 0.833 to 0.944 and lock colour lies beyond 0.944.
            var posOffset = 1 - posElm / 90d;

            // None
            if (lockOffset > 1 && posOffset > 1)
            {
            }
            // Pos
            else if (lockOffset >= 1)
            {
                (backDs.ConnectionFill as GradientBrush).GradientStops[0].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[4].Color = _posColor;
            }
            // Lock
            else if (posOffset >= 1)
            {
                (backDs.ConnectionFill as GradientBrush).GradientStops[0].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[4].Color = _lockColor;
            }
            else if (lockOffset >= posOffset)
            {
                (backDs.ConnectionFill as GradientBrush).GradientStops[0].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[4].Color = _lockColor;
            }
            else
            {
                (backDs.ConnectionFill as GradientBrush).GradientStops[0].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Offset = lockOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[1].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[2].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _lockColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Offset = posOffset;
                (backDs.ConnectionFill as GradientBrush).GradientStops[3].Color = _posColor;
                (backDs.ConnectionFill as GradientBrush).GradientStops[4].Color = _posColor;
            }
        }
    }
}
