using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using NetFwBase;

namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// Walks the typed GREIS command down the command grammar and the firmware parameter tree and
    /// lists what may come next, e.g. "print,/par/p" gives "print,/par/pos", "print,/par/pwr".
    /// </summary>
    class PlaceHolder
    {
        private static readonly Regex PrefixRegEx = new Regex("^%[^%]*%");

        /// <summary>
        /// Start an argument or option list that the grammar does not describe.
        /// </summary>
        private const string ArgumentSeparators = ",:";

        private readonly PlaceItem _start;

        public PlaceHolder(PlaceItem start)
        {
            _start = start;
        }

        /// <summary>
        /// The commands other than print and set; they take no suggestions after their name.
        /// </summary>
        public static IEnumerable<object> InitList
        {
            get
            {
                return new List<object>
                {
                    new PlaceItemContent("dm", null),
                    new PlaceItemContent("list", null),
                    new PlaceItemContent("em", null) { SendOnSelect = false },
                    new PlaceItemContent("out", null) { SendOnSelect = false },
                    new PlaceItemContent("init", null) { SendOnSelect = false },
                    new PlaceItemContent("create", null) { SendOnSelect = false },
                    new PlaceItemContent("remove", null) { SendOnSelect = false }
                };
            }
        }

        public DescendResult Descend()
        {
            string command = _start.Command ?? string.Empty;
            int length = Math.Min(command.Length, _start.CursorPos + 1);
            string text = length > 0 ? command.Substring(0, length) : string.Empty;
            string path = _start.CPath ?? string.Empty;

            // A %...% prefix is kept as typed; the command follows it.
            if (_start.AllowPrefix)
            {
                Match prefix = PrefixRegEx.Match(text);
                if (prefix.Success)
                {
                    path += prefix.Value;
                    text = text.Substring(prefix.Length);
                }
            }

            return Descend(_start.Content, false, string.Empty, path, text);
        }

        /// <param name="node">The word matched so far.</param>
        /// <param name="setValues">A set command lies above, so parameters take values.</param>
        /// <param name="treePath">Firmware tree path of the node ("" outside the tree).</param>
        /// <param name="path">Command text of the node.</param>
        /// <param name="rest">Typed text after it.</param>
        private DescendResult Descend(PlaceItemContent node, bool setValues, string treePath, string path, string rest)
        {
            StringComparison comparison = _start.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            setValues |= node.SetValues;
            List<Next> nexts = GetNext(node, setValues, treePath).ToList();

            // The longest word ending on a separator (or on the text end) is taken as typed.
            Next taken = null;
            foreach (Next next in nexts)
            {
                string word = node.SepB + next.Word;
                if (!rest.StartsWith(word, comparison))
                    continue;
                bool ends = rest.Length == word.Length ||
                    (next.Content.Items.Count > 0 && next.Content.SepB.Length > 0 && rest[word.Length] == next.Content.SepB[0]) ||
                    (next.Content.Items.Count == 0 && ArgumentSeparators.IndexOf(rest[word.Length]) >= 0);
                if (ends && (taken == null || word.Length > node.SepB.Length + taken.Word.Length))
                    taken = next;
            }

            if (taken != null)
            {
                string word = node.SepB + taken.Word;
                string rem = rest.Substring(word.Length);
                // A word with nothing after it is offered itself, so it can be chosen and sent.
                if (rem.Length == 0 && taken.Content.Items.Count == 0)
                    return new DescendResult { parsed = true, match = MatchRes.Exact, helpTip = new List<PlaceItem> { Tip(taken, path, word) } };
                // Arguments past a last word are free text (a value, options): nothing to suggest.
                if (taken.Content.Items.Count == 0)
                    return new DescendResult { parsed = false, match = MatchRes.Exact, helpTip = new List<PlaceItem>() };
                return Descend(taken.Content, setValues, taken.TreePath, path + word, rem);
            }

            var tips = nexts.Where(n => (node.SepB + n.Word).StartsWith(rest, comparison))
                .Select(n => Tip(n, path, node.SepB + n.Word))
                .ToList();
            return new DescendResult
            {
                parsed = true,
                match = tips.Count == 0 ? MatchRes.NonExistentPath : rest.Length == 0 ? MatchRes.Exact : MatchRes.Partial,
                helpTip = tips
            };
        }

        private PlaceItem Tip(Next next, string path, string word)
        {
            return new PlaceItem(next.Content, false, _start.IgnoreCase)
            {
                Command = _start.Command,
                CPath = path,
                CursorPos = _start.CursorPos,
                Replace = path + word,
                IsParameter = next.IsParameter,
                IsValue = next.IsValue
            };
        }

        /// <summary>
        /// What may follow the node: grammar words, tree folders, parameters, or the values of a
        /// parameter.
        /// </summary>
        private static IEnumerable<Next> GetNext(PlaceItemContent node, bool setValues, string treePath)
        {
            foreach (object item in node.Items)
            {
                if (item is PlaceItemContent)
                {
                    var content = (PlaceItemContent)item;
                    yield return new Next { Word = content.Name, Content = content, TreePath = string.Empty };
                }
                else if (item is FwPath)
                {
                    var fwPath = (FwPath)item;
                    yield return new Next
                    {
                        Word = fwPath.Name,
                        Content = new PlaceItemContent(fwPath.Name, fwPath.Items) { SepB = "/", SendOnSelect = false },
                        TreePath = treePath + "/" + fwPath.Name
                    };
                }
                else if (item is FwParameter)
                {
                    var parameter = (FwParameter)item;
                    // The parameter's full name gives the words below the folder (templated names
                    // such as /par/pwr/bat/1/v sit directly under /par/pwr).
                    string word = parameter.Name != null && parameter.Name.StartsWith(treePath + "/")
                        ? parameter.Name.Substring(treePath.Length + 1)
                        : parameter.Title;
                    var values = setValues ? GetValues(parameter) : new List<object>();
                    yield return new Next
                    {
                        Word = word,
                        Content = new PlaceItemContent(word, values) { SepB = ",", SendOnSelect = !setValues },
                        TreePath = parameter.Name,
                        IsParameter = true
                    };
                }
                else if (item is string)
                {
                    yield return new Next { Word = (string)item, Content = new PlaceItemContent((string)item, null), IsValue = true };
                }
            }
        }

        /// <summary>
        /// The listed values of a boolean or enumerated parameter.
        /// </summary>
        private static List<object> GetValues(FwParameter parameter)
        {
            if ((parameter.Type != "boolean" && parameter.Type != "enumerated") || string.IsNullOrEmpty(parameter.Values))
                return new List<object>();
            return parameter.Values.Split(',')
                .Select(v => v.Trim())
                .Where(v => v.Length > 0)
                .Cast<object>()
                .ToList();
        }

        private class Next
        {
            public string Word;
            public PlaceItemContent Content;
            public string TreePath;
            public bool IsParameter;
            public bool IsValue;
        }
    }
}
