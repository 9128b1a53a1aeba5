using System.Collections.Generic;

namespace NetFwBase {
  /// <summary>
  /// Представляет связь пути параметра с типом, значением и наименованием
  /// </summary>
  public class ParameterRule {
    /// <summary>
    /// Возвращает или задает путь к параметру
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Возваращает или задает строку для поиска совпадения
    /// </summary>
    public string SearchString { get; set; }
    /// <summary>
    /// Возвращает или задает описание параметра
    /// </summary>
    public List<string> RuleItems { get; set; }
  }
}
