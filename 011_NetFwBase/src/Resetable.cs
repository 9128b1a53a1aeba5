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
      // Both inputs are lowercased but the entries are not, so an entry "X1" never matches. A null
      // model or asiq throws.
      if (!string.IsNullOrEmpty(Reset) && bool.TryParse(Reset, out reset)) return reset && !ResetExclude.Contains(model.ToLower()) && !ResetExclude.Contains(asiq.ToLower());
      return false;
    }

    /// <summary>
    /// Never null by default, so Contains is safe to call unless a caller assigns null.
    /// </summary>
    public string[] ResetExclude { get; set; } = new string[] { };
  }
}
