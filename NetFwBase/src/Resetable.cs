using System;
using System.Linq;

namespace NetFwBase {
  /// <summary>
  /// Представляет запись о необходимости перезагрузки
  /// </summary>
  public class Resetable : IReset {
    /// <summary>
    /// Возвращает условие необходимости перезагрузки
    /// </summary>
    public string Reset { get; set; }
    /// <summary>
    /// True only when Reset parses as a bool, that bool is true, and neither name is excluded.
    /// </summary>
    public  bool ResetRequired(string model, string asiq) {
      bool reset;
      // Entries match the model or asiq in any letter case.
      if (!string.IsNullOrEmpty(Reset) && bool.TryParse(Reset, out reset)) return reset && !ResetExclude.Contains(model, StringComparer.OrdinalIgnoreCase) && !ResetExclude.Contains(asiq, StringComparer.OrdinalIgnoreCase);
      return false;
    }

    /// <summary>
    /// Never null by default, so Contains is safe to call unless a caller assigns null.
    /// </summary>
    public string[] ResetExclude { get; set; } = new string[] { };
  }
}
