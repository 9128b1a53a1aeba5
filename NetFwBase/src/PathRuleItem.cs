using System.Collections.Generic;

namespace NetFwBase {
  /// <summary>
  /// Представляет связку для поиска совпадений
  /// </summary>
  public class PathRuleItem {
    /// <summary>
    /// Возвращает или задает заголовок
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Возвращает или задает строку для поиска совпадения
    /// </summary>
    public string ReplaceString { get; set; }
    /// <summary>
    /// Возвращает или задает состояние доступности параметра
    /// </summary>
    public string ReplaceRule { get; set; }
    /// <summary>
    /// Возвращает или задает список правил поиска
    /// </summary>
    public List<PathRuleItem> RuleItems { get; set; }

  }
}
