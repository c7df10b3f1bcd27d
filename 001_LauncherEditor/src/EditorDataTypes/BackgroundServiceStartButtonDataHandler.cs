/*
 * Fills in and describes one kind of button through the IEditorLayout members. ApplyElementData
 * writes StringTable.ep() as the button action, and IsValidName accepts only that same value, so a
 * record this handler filled passes its own check. Title uses a different key, Bq().
 * CollectControls adds one description control built from the dialog's owner. BuildOptions returns
 * four pairs, each a StringTable value paired with the text A returns for a second key and the
 * current language.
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
	internal sealed class BackgroundServiceStartButtonDataHandler : IEditorLayout
	{
		public string Title
		{
			get { return StringTable.Bq(); }
		}

		public void ApplyElementData(LauncherElementData data, MainWindow owner)
		{
			data.ButtonAction = StringTable.ep();
			// Text is replaced only when it is null, empty or whitespace, so text the user already
			// typed is kept. The update flag and the two cleared strings are set on every call.
			if (string.IsNullOrWhiteSpace(data.Text))
			{
				data.Text = owner.GetAppSettings().A(StringTable.abm(), owner.GetCurrentLanguage());
			}
			data.UpdateGameWithButton = true;
			data.ButtonLink = string.Empty;
			data.UpdateLauncherExecutable = string.Empty;
		}

		public void CollectControls(List<UIElement> controls, AddDataDialogContext dialog)
		{
			controls.Add(ControlFactory.CreateDescription(dialog.Owner.GetAppSettings().A(StringTable.aAf(), dialog.Owner.GetCurrentLanguage())));
		}

		public ValueTuple<string, string>[] BuildOptions(MainWindow owner)
		{
			return new ValueTuple<string, string>[4]
			{
				new ValueTuple<string, string>(StringTable.eM(), owner.GetAppSettings().A(StringTable.zn(), owner.GetCurrentLanguage())),
				new ValueTuple<string, string>(StringTable.em(), owner.GetAppSettings().A(StringTable.zr(), owner.GetCurrentLanguage())),
				new ValueTuple<string, string>(StringTable.eN(), owner.GetAppSettings().A(StringTable.zt(), owner.GetCurrentLanguage())),
				new ValueTuple<string, string>(StringTable.en(), owner.GetAppSettings().A(StringTable.zv(), owner.GetCurrentLanguage()))
			};
		}

		public ValueTuple<string, string>[] BuildDefaults(MainWindow owner)
		{
			return Array.Empty<ValueTuple<string, string>>();
		}

		public bool IsValidName(string value)
		{
			return value == StringTable.ep();
		}
	}
}
