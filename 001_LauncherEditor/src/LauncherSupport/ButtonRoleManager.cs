using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Launcher;
using LauncherEditor;
using Localization;

namespace LauncherSupport
{
    /// <summary>
    /// Maps role titles to editor layouts and routes every role-specific build step through the
    /// matching layout.
    /// </summary>
    internal sealed class ButtonRoleManager
    {
        private readonly MainWindow owner;
        private readonly Dictionary<string, IEditorLayout> layouts;

        public ButtonRoleManager(MainWindow aa)
        {
            this.owner = aa;

            IEditorLayout[] allLayouts = new IEditorLayout[]
            {
                new global::C.k(),
                new global::C.i(),
                new global::C.H(),
                new global::C.K(),
                new global::C.j(),
                new global::C.J(),
                new global::C.I(),
                new global::C.h()
            };

            // Lookups ignore case, so "X" and "x" find the same layout; ToDictionary throws if two
            // layouts report titles equal under that comparison.
            layouts = allLayouts.ToDictionary(layout => layout.Title(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An explicit known role wins; otherwise the first layout accepting the action decides,
        /// and if none does the default role is returned.
        /// </summary>
        public string ResolveRole(string? role, string? action)
        {
            if (!string.IsNullOrWhiteSpace(role) && layouts.ContainsKey(role))
            {
                return role;
            }

            // Dictionary value order is not guaranteed, so if two layouts accept the same action
            // the chosen role is not fixed.
            foreach (IEditorLayout layout in layouts.Values)
            {
                if (layout.IsValidName(action))
                {
                    return layout.Title();
                }
            }

            return StringTable.Bo();
        }

        /// <summary>
        /// Stores the resolved role back on the data even when the incoming role was empty or
        /// unknown, so later reads see a valid title.
        /// </summary>
        public void ApplyRole(LauncherElementData data, string? role)
        {
            string resolved = ResolveRole(role, data.ButtonAction);
            data.ButtonRole = resolved;

            if (layouts.TryGetValue(resolved, out IEditorLayout? layout))
            {
                layout.ApplyElementData(data, owner);
            }
        }

        public ComboBox CreateRoleCombo(LauncherElementData data, Func<(string, string)[], string, ComboBox> taoCombo)
        {
            string role = ResolveRole(data.ButtonRole, data.ButtonAction);
            IEditorLayout layout = GetLayout(role);
            // A null action is replaced before the combo is built, so the selection argument is
            // never null.
            return taoCombo(layout.BuildDefaults(owner), data.ButtonAction ?? StringTable.BP());
        }

        public ComboBox CreateSelectorCombo(string? role, string? selectedValue, Func<(string, string)[], string, ComboBox> taoCombo, Func<string?, string> chuanHoaAnHien)
        {
            // Passing no action means an unknown role falls straight to the default layout rather
            // than being inferred.
            IEditorLayout layout = GetLayout(ResolveRole(role, null));
            return taoCombo(layout.BuildOptions(owner), chuanHoaAnHien(selectedValue));
        }

        public Border BuildButtonBorder(string role, string action, ComboBox roleCombo, TextBox argumentBox, TextBox extraArgumentBox, TextBox pathBox, TextBox iconPathBox, TextBox labelBox, ComboBox modeCombo, CheckBox showCheckBox, CheckBox enabledCheckBox, CheckBox confirmCheckBox, CheckBox hiddenCheckBox)
        {
            return ControlFactory.CreateSection(owner.GetAppSettings().Translate(StringTable.Bp(), owner.GetCurrentLanguage()), BuildControlList(role, action, roleCombo, argumentBox, extraArgumentBox, pathBox, iconPathBox, labelBox, modeCombo, showCheckBox, enabledCheckBox, confirmCheckBox, hiddenCheckBox));
        }

        public UIElement[] BuildControlList(string role, string action, ComboBox roleCombo, TextBox argumentBox, TextBox extraArgumentBox, TextBox pathBox, TextBox iconPathBox, TextBox labelBox, ComboBox modeCombo, CheckBox showCheckBox, CheckBox enabledCheckBox, CheckBox confirmCheckBox, CheckBox hiddenCheckBox)
        {
            List<UIElement> elements = new List<UIElement>();
            AddDataDialogContext controls = new AddDataDialogContext(owner, action, roleCombo, argumentBox, extraArgumentBox, pathBox, iconPathBox, labelBox, modeCombo, showCheckBox, enabledCheckBox, confirmCheckBox, hiddenCheckBox);
            GetLayout(role).CollectControls(elements, controls);
            return elements.ToArray();
        }

        public string[] GetRoleNames()
        {
            return new string[] { StringTable.Bo(), StringTable.BQ(), StringTable.Bq(), StringTable.BR(), StringTable.Br(), StringTable.BS(), StringTable.Bs(), StringTable.BT() };
        }

        /// <summary>
        /// Unknown roles fall back to the default layout; this throws only if no layout title
        /// matches that default.
        /// </summary>
        private IEditorLayout GetLayout(string role)
        {
            if (!layouts.TryGetValue(role, out IEditorLayout? layout))
            {
                return layouts[StringTable.Bo()];
            }

            return layout;
        }
    }
}
