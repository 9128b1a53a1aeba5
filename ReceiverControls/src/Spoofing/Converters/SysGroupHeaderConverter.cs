/*
 * Formats the header text of top-level group rows in a C1 FlexGrid of satellite-system spoofing
 * data. It reads the group from the GroupRow passed as the converter parameter rather than from
 * the bound value, and it makes those rows bold as a side effect.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Documents;
using C1.WPF;
using C1.WPF.FlexGrid;
using DataTable = System.Data.DataTable;
using DorvoTor;
using DorvoTor.Enums;

namespace Spoofing.Converters
{
    public class SysGroupHeaderConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GroupRow row = parameter as GroupRow;
            if (row != null)
            {
                CollectionViewGroup group = row.Group;
                if (group != null)
                {
                    // Only named level-0 groups with a string target are reformatted; every other
                    // case returns the bound value unchanged.
                    if (group.Name != null && targetType == typeof(string) && row.Level == 0)
                    {
                        row.FontWeight = FontWeights.Bold;
                        try
                        {
                            // workaround dummy to avoid empty grid
                            if (row.Group.ItemCount == 1 &&
                                ((DataRowView) row.Group.Items[0]).Row.RowError == "dummy")
                            {
                                // GNSS is Enum
                                return string.Format("{0} : (0)", (SatSystemSpoofEnum) group.Name);
                            }
                            // GNSS is Enum
                            return row.Grid.CollectionView.GroupDescriptions[row.Level] is PropertyGroupDescription
                                       ? string.Format("{0} : ({1:n0})", (SatSystemSpoofEnum) group.Name, group.ItemCount)
                                       : string.Format("{0} ({1:n0} items)", group.Name, group.ItemCount);
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the casts or group lookups is logged, and the
                            // original value is then returned.
                            Debug.WriteLine(ex);
                        }
                    }
                }
            }
            else
            {
                // Without a GroupRow parameter the converter yields null.
                return null;
            }
            return value;
        }

        /// <summary>
        /// Edited values are not converted back; they pass through unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }

    
}
