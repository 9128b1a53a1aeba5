using System;
using System.Globalization;
using System.Windows.Data;
using Utilities;

namespace ConnectionControls
  {
  /// <summary>
  /// Shows a protocol (any enum value) by its localized name, e.g. Direct as the terminal.
  /// </summary>
  public class ProtocolNameConverter : IValueConverter
    {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
      var e = value as Enum;
      return e == null ? value : e.GetLocalizedDescription();
      }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
      throw new NotSupportedException();
      }
    }
  }
