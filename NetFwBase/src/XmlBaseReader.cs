/*
 * Turns two XML containers into trees, one holding Path and Parameter elements and the other
 * holding replacement rules. GetBaseNodes walks Path and Parameter elements recursively into
 * FwPath and FwParameter objects, and GetRulesNodes reads ReplaceParameter and ReplacePath rules.
 * Both rely on GetNodeAttribute and GetNodeElement, which turn absent attributes or children into
 * empty strings. GetFullTree passes the rules and the node list to XmlBaseReplacer to expand
 * templated entries, then Sort orders each level by Title. GetDescriptionTree skips the rules and
 * returns the tree as written, sorted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace NetFwBase
{
    internal class XmlBaseReader
    {
        private readonly XContainer _xParameters;
        private readonly XContainer _xRules;

        public static object Logger { get; private set; }
        /// <summary>
        /// GetRulesNodes refills these on each call and GetRulesTree reads them, so they hold only
        /// the rules from the latest read.
        /// </summary>
        private List<object> _parRules = new List<object>();
        private List<object> _pathRules = new List<object>();

        public XmlBaseReader(XContainer parameters, XContainer rules)
        {
            _xParameters = parameters;
            _xRules = rules;
        }

        /// <summary>
        /// Returns the rules as two untyped lists, PathRules holding PathRule objects and ParRules
        /// holding ParameterRule objects.
        /// </summary>
        public Data GetRulesTree()
        { 
            GetRulesNodes(_xRules);
            return new Data { PathRules = _pathRules, ParRules = _parRules };
        }

        /// <summary>
        /// The tree is returned as written: ReplaceRule attributes are kept but not applied, and
        /// the root FwPath has only Items set.
        /// </summary>
        public FwPath GetDescriptionTree()
        {
            var res = new FwPath {Items = GetBaseNodes(_xParameters)};
            Sort(res);
            return res;
        }

        /// <summary>
        /// Reads the rules again and splits them by runtime type, because XmlBaseReplacer takes
        /// typed ParameterRule and PathRule lists rather than the mixed list.
        /// </summary>
        public FwPath GetFullTree()
        {
            List<object> list = GetBaseNodes(_xParameters);

            List<object> localTree = GetRulesNodes(_xRules);
            List<ParameterRule> parRules = new List<ParameterRule>();
            List<PathRule> pathRules = new List<PathRule>();
            foreach (var node in localTree)
            {
                if (node is ParameterRule)
                    parRules.Add((ParameterRule)node);
                if (node is PathRule)
                    pathRules.Add((PathRule)node);
            }
            var replacer = new XmlBaseReplacer(parRules, pathRules);
            var res = new FwPath
            {
                Items = replacer.Replace(list)
            };
            // Sorting runs after replacement so that expanded copies, whose Titles are rule item
            // names, are ordered among their siblings.
            Sort(res);
            return res;
        }

        /// <summary>
        /// Only top-level ReplaceParameter and ReplacePath elements become rules. Any other element
        /// name is ignored.
        /// </summary>
        private List<object> GetRulesNodes(XContainer rules)
        {
            // The lists are reset on each call so that repeated reads do not pile duplicate rules
            // into the lists GetRulesTree returns.
            _parRules = new List<object>();
            _pathRules = new List<object>();
            var nodes = new List<object>();

            foreach (XElement parameter in rules.Elements().ToList())
            {
                if (parameter.Name.ToString() == "ReplaceParameter")
                {
                    var nameP = GetNodeAttribute(parameter, "Name");
                    var searchString = GetNodeAttribute(parameter, "SearchString");
                    // Each nested Parameter child gives only its Name text; ReplaceParameter later
                    // puts each of these strings in place of SearchString, one copy per string.
                    var ruleItems = (from parameterRule in parameter.Elements()
                                     where parameterRule.Name == "Parameter"
                                     select GetNodeAttribute(parameterRule, "Name")).ToList();
                    var rule = new ParameterRule
                    {
                        Name = nameP,
                        SearchString = searchString,
                        RuleItems = ruleItems
                    };
                    nodes.Add(rule);
                    _parRules.Add(rule);
                }
                if (parameter.Name.ToString() == "ReplacePath")
                {
                    var name = GetNodeAttribute(parameter, "Name");
                    var searchString = GetNodeAttribute(parameter, "SearchString");
                    // Path children can hold further Path children, which the recursive
                    // GetPathRuleItem reads to any depth.
                    var ruleItems = (from parameterRule in parameter.Elements()
                                     where parameterRule.Name == "Path"
                                     select GetPathRuleItem(parameterRule)).ToList();
                    var rule = new PathRule
                    {
                        Name = name,
                        SearchString = searchString,
                        RuleItems = ruleItems
                    };
                    nodes.Add(rule);
                    _pathRules.Add(rule);
                }
            }
            return nodes;
        }

        /// <summary>
        /// The rule is read from "ReplaceRule", as for parameters and paths, or from the older
        /// spelling "ReplaseRule".
        /// </summary>
        private static PathRuleItem GetPathRuleItem(XElement parameterRule)
        {
            var res = new PathRuleItem
            {
                Name = GetNodeAttribute(parameterRule, "Name"),
                ReplaceString = GetNodeAttribute(parameterRule, "ReplaceString"),
                ReplaceRule = GetNodeAttribute(parameterRule, "ReplaceRule"),
                RuleItems = new List<PathRuleItem>()
            };
            // GetNodeAttribute returns an empty string for an absent attribute, so the check
            // covers a missing ReplaceRule; if neither spelling is present the field stays empty.
            if (string.IsNullOrEmpty(res.ReplaceRule))
                res.ReplaceRule = GetNodeAttribute(parameterRule, "ReplaseRule");
            // Only child Path elements become nested items.
            var paths = from ruleItem in parameterRule.Elements()
                        where ruleItem.Name == "Path"
                        select GetPathRuleItem(ruleItem);

            foreach (var path in paths)
            {
                res.RuleItems.Add(path);
            }

            return res;
        }

        private static List<object> GetBaseNodes(XContainer nodes)
        {
            var res = new List<object>();
            // ToList snapshots the child elements before walking them; element names other than
            // Path and Parameter are skipped at this level.
            foreach (XElement child in nodes.Elements().ToList())
            {
                switch (child.Name.ToString())
                {
                    case "Path":
                        res.Add(GetPathFromNode(child));
                        break;
                    case "Parameter":
                        FwParameter p = GetParameterFromNode(child);
                        res.Add(p);
                        break;
                    default:
                        break;
                }
            }
            return res;
        }

        private static FwPath GetPathFromNode(XElement node)
        {
            // A path uses its Name attribute for both Title and Name, and its nested elements
            // become its Items recursively.
            var path = GetNodeAttribute(node, "Name");
            var res = new FwPath
            {
                Title = path,
                Name = path,
                ReplaceRule = GetNodeAttribute(node, "ReplaceRule"),
                Items = GetBaseNodes(node)
            };
            return res;
        }

        private static FwParameter GetParameterFromNode(XElement node)
        {
            // Unlike a path, a parameter takes its Title from the PathName attribute while Name
            // holds the Name attribute; Sort orders parameters by this Title.
            var parent = GetNodeAttribute(node, "PathName");
            string parameter = GetNodeAttribute(node, "Name");
            FwParameter res = new FwParameter {
                Title = parent,
                Name = parameter,
                ReplaceRule = GetNodeAttribute(node, "ReplaceRule"),
                Description = GetNodeElement(node, "Description")
            };
            // Without an Access element the flags keep their defaults. With one, both Read and
            // Write must hold text that bool.Parse accepts, such as "true" or "False", because a
            // missing attribute gives an empty string and bool.Parse throws FormatException on it.
            var access = node.Element("Access");
            if (access != null)
            {
                res.AccessRead = bool.Parse(GetNodeAttribute(access, "Read"));
                res.AccessWrite = bool.Parse(GetNodeAttribute(access, "Write"));
            }
            res.Type = GetNodeElement(node, "Type");
            res.Values = GetNodeElement(node, "Values");
            res.DefaultValue = GetNodeElement(node, "DefaultValue");
            res.ReferenceDescription = GetNodeElement(node, "ReferenceDescription");
            return res;
        }

        /// <summary>
        /// Returns an empty string, never null, when the attribute is absent, so callers use the
        /// result without null checks.
        /// </summary>
        public static string GetNodeAttribute(XElement element, string attribute)
        {
            var res = "";
            var xAttribute = element.Attribute(attribute);
            if (xAttribute != null)
                res = xAttribute.Value;
            return res;
        }

        /// <summary>
        /// Reads the first child with the given name, where XElement.Value joins the text of all
        /// its descendants; an absent child gives an empty string.
        /// </summary>
        public static string GetNodeElement(XContainer element, string elenment)
        {
            var res = "";
            var childElenment = element.Element(elenment);
            if (childElenment != null)
                res = childElenment.Value;
            return res;
        }

        /// <summary>
        /// Sorts each level in place, then recurses into child paths. A path whose Name is in
        /// Constants.NotSortParams returns early, so neither it nor anything below it is reordered.
        /// </summary>
        private static void Sort(FwPath path)
        {
            if (path == null)
                return;
            if (Constants.NotSortParams.Contains(path.Name))
                return;
            // Items are compared by Title, numerically when both parse as int and as strings
            // otherwise. For example, "2" and "10" compare as 2 < 10, while "10" and "A" fall back
            // to string comparison.
            path.Items.Sort((s1, s2) =>
            {
                string string1 = s1 is FwParameter ? ((FwParameter)s1).Title : ((FwPath)s1).Title;
                string string2 = s2 is FwParameter ? ((FwParameter) s2).Title : ((FwPath) s2).Title;
                try
                {
                    int int1, int2;
                    if (int.TryParse(string1, out int1) && int.TryParse(string2, out int2))
                    {

                        return int1.CompareTo(int2);
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
                return string1.CompareTo(string2);
            });
            foreach (var p in path.Items.OfType<FwPath>())
            {
                Sort(p);
            }
        }
    }
    
    /// <summary>
    /// Holds the result of GetRulesTree; the lists are untyped, so readers cast each entry to
    /// PathRule or ParameterRule.
    /// </summary>
    public class Data
    {
        public List<object> PathRules;
        public List<object> ParRules;
    }
}
