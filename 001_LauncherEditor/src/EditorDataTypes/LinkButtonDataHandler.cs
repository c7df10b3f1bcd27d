/*
 * Handles a link button. ButtonAction and the accepted name are StringTable.eo(), while Title uses
 * BQ(). CollectControls adds a caption and the dialog's LinkTextBox, BuildOptions returns two
 * pairs and BuildDefaults returns none.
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
	internal sealed class LinkButtonDataHandler : IEditorLayout
	{
		public string Title
		{
			get { return StringTable.BQ(); }
		}

		public void ApplyElementData(LauncherElementData data, MainWindow owner)
		{
			data.ButtonAction = StringTable.eo();
			// Text and ButtonLink are each filled only when blank, and each is checked on its own.
			// A record with a link but no text keeps its link and gains the default text; one with
			// text but no link keeps its text and gains the StringTable link.
			if (string.IsNullOrWhiteSpace(data.Text))
			{
				data.Text = owner.GetAppSettings().A(StringTable.abL(), owner.GetCurrentLanguage());
			}
			if (string.IsNullOrWhiteSpace(data.ButtonLink))
			{
				data.ButtonLink = StringTable.GetString4019();
			}
		}

		public void CollectControls(List<UIElement> controls, AddDataDialogContext dialog)
		{
			controls.Add(ControlFactory.CreateCaption(dialog.Owner.GetAppSettings().A(StringTable.zC(), dialog.Owner.GetCurrentLanguage())));
			controls.Add(dialog.LinkTextBox);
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
			return value == StringTable.eo();
		}
	}
}
