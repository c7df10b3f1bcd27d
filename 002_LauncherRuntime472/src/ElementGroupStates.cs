using System;
using System.Collections.Generic;

namespace LauncherRuntime472
{
    /// <summary>
    /// Elements that share a GroupName are the states of one set (GroupState), as the editor's
    /// button details describe them: at load each group shows the state IsDefaultGroupState marks,
    /// and a SwitchGroupState button shows its ButtonTargetState of its ButtonTargetGroup instead.
    /// </summary>
    internal static class ElementGroupStates
    {
        /// <summary>
        /// The state shown of each group that marks a default (the first marked one).
        /// </summary>
        public static Dictionary<string, string> Defaults(IEnumerable<ElementData> elements)
        {
            var shown = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (ElementData item in elements)
            {
                if (item != null && item.IsDefaultGroupState && !string.IsNullOrWhiteSpace(item.GroupName) && !shown.ContainsKey(item.GroupName.Trim()))
                    shown[item.GroupName.Trim()] = (item.GroupState ?? string.Empty).Trim();
            }
            return shown;
        }

        /// <summary>
        /// An element of no group, or of a group with no state chosen, is shown.
        /// </summary>
        public static bool IsShown(ElementData item, IDictionary<string, string> shown)
        {
            string state;
            return string.IsNullOrWhiteSpace(item.GroupName) || !shown.TryGetValue(item.GroupName.Trim(), out state)
                || string.Equals((item.GroupState ?? string.Empty).Trim(), state, StringComparison.OrdinalIgnoreCase);
        }
    }
}
