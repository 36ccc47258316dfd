/*
 * Keeps child lookup scopes in a dictionary keyed by each child's own name, filled through
 * AddChild after construction. Both search methods ask every child in turn and collect the keys of
 * those that respond, so results reflect only children added before the call.
 */
using System.Collections.Generic;
using Lookup;
using Sinks;
using NamespaceScopes;

namespace App.Trees
{
    public class TreeNode : LookupScope
    {
        private readonly string _name;
        private readonly Dictionary<string, LookupScope> _subSources;
        public string GetLabel()
        {
            return _name;
        }

        public static void ReportDiagnostic(object sink, Context.SourceLocation location)
        {
            ((DiagnosticSink)sink).Report(1681, location, Messages.StringTable.Get(151318));
        }

        public void AddChild(LookupScope source)
        {
            if (source == this)
            {
                return;
            }
            // The key comes from the child's GetName, so a second child with an existing name
            // makes Dictionary.Add throw, and a null source fails here because the self-check
            // passes.
            _subSources.Add(source.GetName(), source);
        }

        public List<string> FindMatchingKeys(MemberContexts.VisitContext info, string value, int argIndex)
        {
            // This stays null until the first match, so callers get null rather than an empty list
            // when no child answers.
            List<string> result = null;
            foreach (KeyValuePair<string, LookupScope> pair in _subSources)
            {
                if (pair.Value.GetCompletions(info, value, argIndex, BindingKind.None, Context.SourceLocation.None) != null)
                {
                    if (result == null)
                    {
                        result = new List<string>();
                    }
                    result.Add(pair.Key);
                }
            }

            return result;
        }

        public List<string> FindNamedMatches(MemberContexts.VisitContext info, string value, int argIndex)
        {
            List<string> result = null;
            foreach (KeyValuePair<string, LookupScope> pair in _subSources)
            {
                // Children stored under an empty name are skipped here, unlike in
                // FindMatchingKeys.
                if (pair.Key.Length != 0 && pair.Value.GetCompetionInfo(info, value, argIndex) != null)
                {
                    if (result == null)
                    {
                        result = new List<string>();
                    }
                    result.Add(pair.Key);
                }
            }

            return result;
        }
        
        public TreeNode(string name)
        {
            _name = name;
            _subSources = new Dictionary<string, LookupScope>();
        }

        public override string ToString()
        {
            return _name + " (Group)";
        }

        /// <summary>
        /// Reports an extern alias that takes the reserved name of the root namespace's alias.
        /// </summary>
        public static void CheckReserved(Sinks.DiagnosticSink report, Context.SourceLocation location)
        {
            report.Report(1681, location, string.Empty);
        }
    }
}
