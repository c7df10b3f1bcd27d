/*
 * Handles a button tied to a server slot. ApplyElementData picks a slot and a caption, and
 * CollectControls adds a caption and the dialog's ServerComboBox. IsValidName accepts only
 * StringTable.BT(), the same value written as the action.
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
	internal sealed class LaunchButtonDataHandler : IEditorLayout
	{
		public string Title
		{
			get { return StringTable.BT(); }
		}

		public void ApplyElementData(LauncherElementData data, MainWindow owner)
		{
			data.ButtonAction = StringTable.BT();
			// A new slot is taken only when the index is zero or less and Text is also blank. A
			// record that already has its own text keeps index 0 even if 0 was never chosen.
			if (data.ButtonServerIndex <= 0 && string.IsNullOrWhiteSpace(data.Text))
			{
				data.ButtonServerIndex = owner.GetNextFreeIndex();
			}
			if (string.IsNullOrWhiteSpace(data.Text))
			{
				string text = owner.GetAppSettings().A(StringTable.HX(), owner.GetCurrentLanguage());
				// The number shown is the index plus one: index 2 gives a caption ending in 3.
				data.Text = text + StringTable.Gf() + (data.ButtonServerIndex + 1);
			}
		}

		public void CollectControls(List<UIElement> controls, AddDataDialogContext dialog)
		{
			controls.Add(ControlFactory.CreateCaption(dialog.Owner.GetAppSettings().A(StringTable.HX(), dialog.Owner.GetCurrentLanguage())));
			controls.Add(dialog.ServerComboBox);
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
			return value == StringTable.BT();
		}
	}
}
