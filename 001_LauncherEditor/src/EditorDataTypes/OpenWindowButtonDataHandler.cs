/*
 * Handles a button that opens a window. CollectControls adds a caption and text box for the window
 * title, then a caption and text box for its content, in that order. Title uses Bs(), while the
 * action and the accepted name use eQ().
 */
using Launcher;
using LauncherEditor;
using LauncherSupport;
using Localization;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EditorDataTypes
{
	internal sealed class OpenWindowButtonDataHandler : IEditorLayout
	{
		public string Title
		{
			get { return StringTable.Bs(); }
		}

		public void ApplyElementData(LauncherElementData data, MainWindow owner)
		{
			// Unlike the other button handlers, only the action is set. Text, the link and the
			// window fields keep whatever they already held.
			data.ButtonAction = StringTable.eQ();
		}

		public void CollectControls(List<UIElement> controls, AddDataDialogContext dialog)
		{
			controls.Add(ControlFactory.CreateCaption(dialog.Owner.GetAppSettings().A(StringTable.zI(), dialog.Owner.GetCurrentLanguage())));
			controls.Add(dialog.WindowTitleTextBox);
			controls.Add(ControlFactory.CreateCaption(dialog.Owner.GetAppSettings().A(StringTable.zK(), dialog.Owner.GetCurrentLanguage())));
			controls.Add(dialog.WindowContentTextBox);
		}

		public ValueTuple<string, string>[] BuildOptions(MainWindow owner)
		{
			return new ValueTuple<string, string>[2]
			{
				new ValueTuple<string, string>(StringTable.eM(), owner.GetAppSettings().A(StringTable.zn(), owner.GetCurrentLanguage())),
				new ValueTuple<string, string>(StringTable.eO(), owner.GetAppSettings().A(StringTable.zp(), owner.GetCurrentLanguage()))
			};
		}

		public ValueTuple<string, string>[] BuildDefaults(MainWindow owner)
		{
			return Array.Empty<ValueTuple<string, string>>();
		}

		public bool IsValidName(string value)
		{
			return value == StringTable.eQ();
		}
	}
}
