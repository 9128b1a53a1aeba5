/*
 * Styles FlexGrid group rows by satellite system. Each group row's text gets its system's brush,
 * and cells in columns 5 through 10 show the signal name for that slot, looked up in SlotSignals.
 * The first styled cell of a group parses its name into a SatSystem and creates a GroupProp entry
 * in _readyGroup. Later cells of the same group take the cached path, which reuses that entry and
 * fills in missing column headers one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

using C1.WPF.FlexGrid;

using ReceiverControls.Converters;
using DorvoTor;
using DorvoTor.Enums;

namespace ReceiverControls
{
    class GroupCellFactory : CellFactory
    {
        /// <summary>
        /// обязательно установить перед построением таблицы
        /// </summary>
        public Dictionary<SatSystem, Dictionary<int, SignalFreq>> SlotSignals { get; set; }

        /// <summary>
        /// Если было вращение, то не происходит пересчета свойств
        /// </summary>
        private Dictionary<string, GroupProp> _readyGroup = new Dictionary<string, GroupProp>();

        /// <summary>
        /// Per-group data cached under the group name, so the enum parse and brush lookup happen
        /// once per group.
        /// </summary>
        class GroupProp
        {
            public string Name { get; set; }
            public SatSystem SatSystem { get; set; }
            public Brush SysBrush { get; set; }

            /// <summary>
            /// заголовки колонок
            /// </summary>
            public Dictionary<int, string> ColHeaders = new Dictionary<int, string>();
        }

        // пример для индикации в таблице разным цветом фона линии доступности
        static readonly Brush greyBrushes = (new BrushConverter().ConvertFromString("#bb000000")) as SolidColorBrush;

        public override void ApplyCellStyles(C1.WPF.FlexGrid.C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
        {
            if (this.SlotSignals == null)
            {
                return;
            }

            // добавим трюк, что если вставляли строку, а потом удалили
            // сначала пришла группа а потом удалили
            int column = range.Column;
            int row = range.Row;


            if (cellType == CellType.ColumnHeader)
            {
                return;
            }

            // Guards against a row index past the current row count, which can happen when a row
            // was inserted and then removed.
            if (grid.Rows.Count <= row)
            {
                return;
            }

            // Only group rows are styled; ordinary data rows are left untouched.
            GroupRow gr = grid.Rows[row] as GroupRow;
            if (gr == null)
            {
                return;
            }

            // Also used by Enum.Parse on first use, so the group name must match a SatSystem
            // member name, or the parse throws.
            var grpName = gr.Group.Name.ToString();

            GroupProp grpProp;
            if (_readyGroup.ContainsKey(grpName))
            {
                grpProp = _readyGroup[grpName];
                gr.Foreground = grpProp.SysBrush;

                // Columns 5..10 map to slots 0..5 through column - 5, so column 7 reads slot 2.
                if (column > 4 && column <=10)
                {
                    TextBlock tb = bdr.Child as TextBlock;
                    if (!grpProp.ColHeaders.ContainsKey(column))
                    {
                        // The header is resolved lazily, one column at a time, so a column first
                        // seen on the cached path is still filled in.
                        SignalFreq sf = SysSignalUtils.GetSlotSignal(this.SlotSignals, grpProp.SatSystem, column - 5);
                        // A null name exits without setting text. An empty name adds no entry, so
                        // the cell text is left as is.
                        if (sf.Name==null)
                        {
                            return;
                        }
                        if (!String.IsNullOrEmpty(sf.Name))
                        {
                            // Case-insensitive, so "B2" or "b2" shows as "B2(B)". Other names are
                            // upper-cased, for example "l1" becomes "L1".
                            if (sf.Name.ToLower() == "b2")
                            {
                                grpProp.ColHeaders.Add(column, "B2(B)");
                            }
                            else
                            {
                                grpProp.ColHeaders.Add(column, sf.Name.ToUpper());
                            }
                           
                        }
                    }
                    if (grpProp.ColHeaders.ContainsKey(column))
                    {
                        tb.Text = grpProp.ColHeaders[column];
                    }
                }
                return;
            }

            // First cell of this group: build its properties from scratch.
            SatSystem ss = (SatSystem)Enum.Parse(typeof(SatSystem), grpName);
            var sb = SatSysColorConverter.SysToColor(ss.ToString());
            gr.Foreground = sb;

            grpProp = new GroupProp()
            {
                Name = grpName,
                SatSystem = ss,
                SysBrush = sb,
            };

            if (column > 4 && column <= 10)
            {
                TextBlock tb = bdr.Child as TextBlock;
                SignalFreq sf = SysSignalUtils.GetSlotSignal(this.SlotSignals, ss, column - 5);
                if (!String.IsNullOrEmpty(sf.Name))
                {
                    tb.Text = sf.Name.ToUpper();
                    if (!grpProp.ColHeaders.ContainsKey(column))
                    {
                        grpProp.ColHeaders[column] = sf.Name.ToUpper();
                    }

                }
            }

            // Reached once per name, because any later call with a cached name returns earlier, so
            // Add never sees a duplicate key.
            _readyGroup.Add(grpName, grpProp);
        }

        public override void CreateColumnHeaderContent(C1.WPF.FlexGrid.C1FlexGrid grid, System.Windows.Controls.Border bdr, CellRange rng)
        {
            // Adds no behaviour beyond the base header content.
            base.CreateColumnHeaderContent(grid, bdr, rng);
        }

        /// <summary>
        /// Replaces the border's content with an unchecked CheckBox tagged with the row index and
        /// named from it, so row 3 gives "cb3".
        /// </summary>
        private CheckBox CreateCheckBox(Border bdr, int row)
        {
            bdr.Child = null;
            CheckBox chk = new CheckBox()
            {
                IsChecked = false,
                Margin = new Thickness(2),
                Tag = row,
                Name = "cb" + row.ToString(),
                VerticalAlignment = VerticalAlignment.Center
            };
            bdr.Child = chk;

            return chk;
        }
    }
}
