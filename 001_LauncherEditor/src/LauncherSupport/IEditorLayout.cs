/*
 * Describes one editor layout: a title and a name check, filling controls from element data, and
 * building string pairs for options and defaults from the main window.
 */
using System.Collections.Generic;
using System.Windows;
using LauncherEditor;

namespace LauncherSupport
{
	internal interface IEditorLayout
	{
		string Title { get; }

		void ApplyElementData(LauncherElementData element, MainWindow w);

		void CollectControls(List<UIElement> enumerable, AddDataDialogContext s7);

		(string, string)[] BuildOptions(MainWindow w2);

		(string, string)[] BuildDefaults(MainWindow w);

		bool IsValidName(string interfaceId);
	}
}
