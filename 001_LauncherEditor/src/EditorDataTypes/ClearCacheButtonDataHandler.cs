/*
 * Handles a button whose Title, ButtonAction and accepted name all come from the single value
 * StringTable.BS(). It adds no dialog controls, offers two option pairs and supplies no defaults.
 */
using LauncherEditor;
using LauncherSupport;
using Localization;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EditorDataTypes
{
	internal sealed class ClearCacheButtonDataHandler : IEditorLayout
	{
		public string Title
		{
			get { return StringTable.BS(); }
		}

		public void ApplyElementData(LauncherElementData data, MainWindow owner)
		{
			data.ButtonAction = StringTable.BS();
			// Blank Text gets the value A returns for abQ() and the current language, and existing
			// text is kept. The window title and content are cleared on every call.
			if (string.IsNullOrWhiteSpace(data.Text))
			{
				data.Text = owner.GetAppSettings().A(StringTable.abQ(), owner.GetCurrentLanguage());
			}
			data.ButtonWindowTitle = string.Empty;
			data.ButtonWindowContent = string.Empty;
		}

		public void CollectControls(List<UIElement> controls, AddDataDialogContext dialog)
		{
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
			return value == StringTable.BS();
		}
	}
}
