/*
 * Declares two small enums for comparison kind and level, and two interfaces: IContainer, a named
 * group of items with path, panel and handler strings, and IReset, reset settings with a check
 * over two strings.
 */
using System.Collections.Generic;

namespace NetFwBase
{
    public enum Condition
    {
        Equal = 0,
        NotEqual = 1
    };

    public enum ConditionLevel
    {
        Block = 0,
        Confirmation = 1,
        Root = 2
    };

    public interface IContainer
    {
        string Name { get; set; }
        string Path { get; set; }
        string Panel { get; set; }
        bool GetRecursively { get; set; }
        string Handler { get; set; }
        List<object> Items { get; set; }
    }

    public interface IReset
    {
        string Reset { get; set; }
        string[] ResetExclude { get; set; }
        bool ResetRequired(string model, string asiq);
    }
}
