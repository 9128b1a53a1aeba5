using System.Collections.Generic;

namespace NetFwBase {
  /// <summary>
  /// Представляет связь пути параметра с наименованием и состоянием доступности
  /// </summary>
  public class PathRule {
    /// <summary>
    /// Возвращает или задает путь к параметру
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Возваращает или задает строку для поиска совпадения
    /// </summary>
    public string SearchString { get; set; }
    /// <summary>
    /// Возвращает или задает список правил поиска
    /// </summary>
    public List<PathRuleItem> RuleItems { get; set; }
  }
}
