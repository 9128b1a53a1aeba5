/*
 * Expands templated entries of a parameter tree using replacement rules read from XML. Replace
 * first runs ReplaceRec, which swaps each parameter naming a ReplaceRule for one copy per rule
 * item. It then takes each top-level path through ReplacePathSearch, where a path naming a rule is
 * replaced by paths that BuildPathByRule and BiuldReplaceTree build. Finally MergePath folds
 * same-titled sibling paths together. ReplaceRec assigns new Items lists to the input's paths, so
 * the input tree is changed as well as returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NetFwBase
{
    internal class XmlBaseReplacer
    {
        private readonly List<ParameterRule> _parRules;
        private readonly List<PathRule> _pathRules; 

        public XmlBaseReplacer(List<ParameterRule> parRules, List<PathRule> pathRules)
        {
            _parRules = parRules;
            _pathRules = pathRules;
        }

        /// <summary>
        /// Top-level parameters are kept as ReplaceRec leaves them; only path entries go through
        /// path expansion and merging.
        /// </summary>
        public List<object> Replace(List<object> list)
        {
            var res = ReplaceRec(list);
            var expandedItems = new List<object>();
            foreach(var item in res)
            {
                if (item is FwPath)
                {
                    var expandedPaths = ReplacePathSearch((FwPath) item);
                    foreach (var ii in expandedPaths)
                    {
                        MergePath(ii);
                        expandedItems.Add(ii);
                    }
                }
                else
                    expandedItems.Add(item);
            }

            return expandedItems;
        }

        public List<object> ReplaceRec(List<object> input)
        {
            var result = new List<object>();
            foreach (var item in input)
            {
                // A parameter with no ReplaceRule passes through unchanged. One with a rule is
                // replaced by its expansions and disappears entirely when no rule has that name.
                if (item is FwParameter)
                {
                    var param = (FwParameter) item;
                    if (!string.IsNullOrEmpty(param.ReplaceRule))
                    {
                        result.AddRange(ReplaceParameter(param));
                    }
                    else
                    {
                        result.Add(param);
                    }
                }
                // Items that are neither parameter nor path are dropped; a path is kept, with its
                // Items replaced by the recursively expanded list.
                if (!(item is FwPath)) continue;
                {
                    var path = (FwPath) item;
                    path.Items = ReplaceRec(path.Items);
                    result.Add(path);
                }
            }
            return result;
        }
  
        private IEnumerable<object> ReplaceParameter(FwParameter par)
        {
            var local = new List<object>();
            if (!string.IsNullOrEmpty(par.ReplaceRule))
            {
                if (par.ReplaceRule.Contains("push/dest/[a"))
                {
                    Debug.WriteLine("a");
                }
            }
            // The loop returns after the first rule whose Name equals the parameter's ReplaceRule,
            // so only that rule applies. Each rule item yields a copy whose Title is the item and
            // whose Name has SearchString replaced by it. For example, Name "/a/[n]/v",
            // SearchString "[n]" and items "1" and "2" give "/a/1/v" and "/a/2/v".
            foreach (var rule in _parRules.Where(rule => par.ReplaceRule == rule.Name))
            {
                foreach (var ruleItem in rule.RuleItems)
                {
                    var copy = FwParameter.Dup(par);
                    copy.Title = ruleItem;
                    copy.Name = par.Name.Replace(rule.SearchString, ruleItem);
                    // Descriptions change by name pattern. For /pwr/bat names the item is
                    // appended; for /ajm names it replaces the literal "Band B."; for /wlan key
                    // names the description becomes the item with each "k" made "K".
                    if (par.Name.Contains("/pwr/bat"))
                        copy.Description = copy.Description + " " + ruleItem;
                    else if(par.Name.Contains("/ajm"))
                        copy.Description = copy.Description.Replace("Band B.", ruleItem);
                    else if(par.Name.Contains("/wlan") && par.Name.Contains("/key"))
                        copy.Description = ruleItem.Replace("k", "K");
                    local.Add(copy);
                }
                return local;
            }
            return local;
        }

        /// <summary>
        /// The original path is not kept: for the first rule matching its ReplaceRule, each rule
        /// item builds new paths over the original's Items. With no matching rule the result is
        /// empty and the path vanishes.
        /// </summary>
        private IEnumerable<FwPath> ReplacePath(FwPath path)
        {
            var lst = new List<FwPath>();
            foreach (var rule in _pathRules)
            {
                if (path.ReplaceRule != rule.Name)
                    continue;
                var locTree = path.Items;
                foreach (var ruleItme in rule.RuleItems)
                {
                    lst.AddRange(BuildPathByRule(ruleItme, locTree, rule.SearchString));
                }
                return lst;
            }
            return lst;
        }

        /// <summary>
        /// A leaf rule item gets a copy of the remaining subtree, with searchString swapped for its
        /// ReplaceString in parameter names. An item with nested items gets one child per nested
        /// item, each built from the same remaining subtree. A built path that names its own
        /// ReplaceRule is expanded again through ReplacePath instead of being returned directly.
        /// </summary>
        private IEnumerable<FwPath> BuildPathByRule(PathRuleItem rule, IEnumerable<object> remainsItems, string searchString)
        {
            var lst = new List<FwPath>();
            var path = new FwPath
            {
                Title = rule.Name,
                Name = rule.Name,
                ReplaceRule = rule.ReplaceRule,
                Items = new List<object>()
            };
            if (rule.RuleItems.Count == 0)
            {
                path.Items = BiuldReplaceTree(remainsItems, searchString, rule.ReplaceString);
            }
            else
            {
                foreach (var ii in rule.RuleItems.SelectMany(ruleItem => BuildPathByRule(ruleItem, remainsItems, searchString)))
                {
                    path.Items.Add(ii);
                }
            }
            if (!string.IsNullOrEmpty(path.ReplaceRule))
                lst.AddRange(ReplacePath(path));
            else
                lst.Add(path);

            return lst;
        }

        private IEnumerable<FwPath> ReplacePathSearch(FwPath path)
        {
            var lst = new List<FwPath>();
            // Expands this path first, then replaces each child path of every result with that
            // child's own expansions, so nested rules apply at any depth.
            if (!string.IsNullOrEmpty(path.ReplaceRule))
            {
                lst.AddRange(ReplacePath(path));
            }
            else
                lst.Add(path);
            foreach (var li in lst)
            {             
                var locL = new List<object>();
                foreach (var ji in li.Items)
                {
                    if (ji is FwPath)
                        locL.AddRange(ReplacePathSearch((FwPath)ji));
                    else
                        locL.Add(ji);
                }
                li.Items = locL;
            }
            return lst;
        }

        /// <summary>
        /// Builds new FwPath objects at every level and takes each parameter through
        /// FwParameter.Dup. Only parameter Names are rewritten; path Names and all Titles stay as
        /// in the source.
        /// </summary>
        private static List<object> BiuldReplaceTree(IEnumerable<object> localTree, string searchString, string replaceString)
        {
            var list = new List<object>();
            foreach (var item in localTree)
            {
                if (item is FwParameter)
                {
                    var parameter = (FwParameter)item;
                    var dup = FwParameter.Dup(parameter);
                    dup.Name = parameter.Name.Replace(searchString, replaceString);
                    list.Add(dup);
                }
                if (item is FwPath)
                {
                    var sourcePath = (FwPath)item;
                    var path = new FwPath
                    {
                        Title = sourcePath.Title,
                        Name = sourcePath.Name,
                        ReplaceRule = sourcePath.ReplaceRule,
                        Items = BiuldReplaceTree(sourcePath.Items, searchString, replaceString)
                    };
                    list.Add(path);
                }
            }
            return list;
        }

        /// <summary>
        /// Sibling paths with equal Titles are combined: the first one is kept and gets the Items
        /// of the later ones, which are then dropped. Parameters are keyed by Name, so two
        /// parameters with the same Name make Dictionary.Add throw ArgumentException. A clash
        /// between a parameter Name and a path Title also throws. Merging then recurses into each
        /// remaining child path.
        /// </summary>
        private static void MergePath(FwPath path)
        {
            var localItems = new Dictionary<string, object>();
            foreach (var item in path.Items)
            {
                if (item is FwPath)
                {
                    var subPath = (FwPath)item;
                    if (localItems.ContainsKey(subPath.Title))
                    {
                        ((FwPath)localItems[subPath.Title]).Items.AddRange(subPath.Items);
                    }
                    else
                        localItems.Add(subPath.Title, subPath);
                }
                else
                    localItems.Add(((FwParameter)item).Name, item);
            }
            path.Items = localItems.Values.ToList();
            foreach (var p in path.Items.OfType<FwPath>())
            {
                MergePath(p);
            }
        }
    }
}
