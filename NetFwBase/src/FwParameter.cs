using System;

namespace NetFwBase
{
  /// <summary>
  /// Представляет элемент списка параметров
  /// </summary>
  public class FwParameter 
  {
    /// <summary>
    /// Возвращает или задает путь к параметру
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Возвращает или задает заголовок параметра
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// Возвращает или задает описание типа параметра
    /// </summary>
    public string ReplaceRule { get; set; }
    /// <summary>
    /// Возвращает или задает значение параметра
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// Возвращает или задает состояние доступности параметра на чтение
    /// </summary>
    public bool AccessRead { get; set; }
    /// <summary>
    /// Возвращает или задает состояние доступности параметра на запись
    /// </summary>
    public bool AccessWrite { get; set; }
    /// <summary>
    /// Возвращает или задает значение типа параметра
    /// </summary>
    public string Type { get; set; }
    /// <summary>
    /// Возвращает или задает список возможных значений параметра
    /// </summary>
    public string Values { get; set; }
    /// <summary>
    /// Возвращает или задает значение параметра по умолчанию
    /// </summary>
    public string DefaultValue { get; set; }
    /// <summary>
    /// Возвращает или задает наименование для параметра
    /// </summary>
    public string ReferenceDescription { get; set; }

    /// <summary>
    /// Copies all ten properties into a new object. The copy shares no mutable state, since every
    /// field is a string or bool.
    /// </summary>
    public static FwParameter Dup (FwParameter par) {
      var dp = new FwParameter {
        Name = par.Name,
        Title = par.Title,
        ReplaceRule = par.ReplaceRule,
        Description = par.Description,
        AccessRead = par.AccessRead,
        AccessWrite = par.AccessWrite,
        Type = par.Type,
        Values = par.Values,
        DefaultValue = par.DefaultValue,
        ReferenceDescription = par.ReferenceDescription
      };
      return dp;
    }
  }
}
