/*
 * Builds the editor panel that adds new settings-surface elements: Rebuild fills the main window's
 * layer stack with one section of add buttons, and each button runs a factory that returns a
 * preset LauncherElementData. Any non-null result is passed to window.AddNewElement. Most
 * factories are static presets with fixed sizes. The background factory asks the user for an image
 * and returns null if nothing is picked. The primary and secondary button factories share
 * CreateRoleButton and differ only in their label and action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor;

internal sealed class SettingsSurfacePanel
{
	/// <summary>
	/// Owner window: it supplies the layer stack, the app settings, the current language and the
	/// panel size, and it receives every created element.
	/// </summary>
	private readonly MainWindow window;

	public SettingsSurfacePanel(MainWindow mainWindow)
	{
		window = mainWindow;
	}

	/// <summary>
	/// Rebuild empties the layer stack, sets the property title, and adds one section holding a
	/// description and nine add buttons, in the order shown.
	/// </summary>
	public void Rebuild()
	{
		// Clearing first lets repeated calls replace the panel's contents instead of stacking
		// duplicate sections.
		window.GetLayerStack().Children.Clear();
		window.SetPropertyTitle(window.GetAppSettings().A(StringTable.ju(), window.GetCurrentLanguage()));
		StackPanel stackPanel = new StackPanel();
		stackPanel.Children.Add(ControlFactory.CreateDescription(window.GetAppSettings().A(StringTable.jw(), window.GetCurrentLanguage())));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.vC(), window.GetCurrentLanguage()), CreateBackground));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.Vt(), window.GetCurrentLanguage()), CreateActionSelect));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.vZ(), window.GetCurrentLanguage()), CreateLanguageSelect));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.WB(), window.GetCurrentLanguage()), CreateInput));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.WD(), window.GetCurrentLanguage()), CreateCheckedBox));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.WF(), window.GetCurrentLanguage()), CreateUncheckedBox));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.WM(), window.GetCurrentLanguage()), CreateTextLabel));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.WK(), window.GetCurrentLanguage()), CreatePrimaryButton));
		stackPanel.Children.Add(CreateAddButton(window.GetAppSettings().A(StringTable.vB(), window.GetCurrentLanguage()), CreateSecondaryButton));
		// All the buttons sit in one StackPanel, passed as the single child of the section.
		window.GetLayerStack().Children.Add(ControlFactory.CreateSection(window.GetAppSettings().A(StringTable.VH(), window.GetCurrentLanguage()), new UIElement[] { stackPanel }));
	}

	/// <summary>
	/// The factory runs on every click, not when the button is built, so each click yields a fresh
	/// element instance.
	/// </summary>
	private Button CreateAddButton(string text, Func<LauncherElementData> create)
	{
		Button button = ControlFactory.CreateButton(text);
		// A fixed width of 240 and an 8-unit bottom margin keep the buttons aligned in one column.
		button.Width = 240.0;
		button.Margin = new Thickness(0.0, 0.0, 0.0, 8.0);
		button.Click += delegate
		{
			LauncherElementData launcherElementData = create();
			// A null return means the factory produced nothing, as when the background picker is
			// cancelled, so nothing is added.
			if (launcherElementData != null)
			{
				window.AddNewElement(launcherElementData);
			}
		};
		return button;
	}

	/// <summary>
	/// Sets ButtonKind, ButtonAction and SelectOptions to the same values that ButtonKindNormalizer
	/// enforces on action selects, so a new one already passes normalization.
	/// </summary>
	private static LauncherElementData CreateActionSelect()
	{
		LauncherElementData launcherElementData = CauHinhNutChung.TaoDuLieuMacDinh(StringTable.Bz());
		launcherElementData.ButtonKind = StringTable.BV();
		launcherElementData.ButtonAction = StringTable.agt();
		launcherElementData.Text = StringTable.Bz();
		launcherElementData.SelectOptions = StringTable.agW();
		launcherElementData.Background = StringTable.CO();
		launcherElementData.Width = 220.0;
		launcherElementData.Height = 34.0;
		return launcherElementData;
	}

	/// <summary>
	/// The background defaults to the panel's size and is then resized to the image's pixel size
	/// when the file can be read.
	/// </summary>
	private LauncherElementData CreateBackground()
	{
		string path = ImageFileFilter.PickImage();
		if (string.IsNullOrWhiteSpace(path))
		{
			return null;
		}
		LauncherElementData launcherElementData = new LauncherElementData
		{
			Type = LauncherElementType.Background,
			ImagePath = path,
			Width = window.GetPanelWidth(),
			Height = window.GetPanelHeight()
		};
		if (!string.IsNullOrWhiteSpace(path))
		{
			// If creating the frame or reading its size throws, the exception is swallowed and the
			// panel-sized defaults stay.
			try
			{
				BitmapFrame bitmapFrame = BitmapFrame.Create(new Uri(path), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
				// A dimension of zero keeps the panel value; for example, a 1920x1080 image gives
				// Width 1920 and Height 1080.
				launcherElementData.Width = (bitmapFrame.PixelWidth > 0) ? bitmapFrame.PixelWidth : launcherElementData.Width;
				launcherElementData.Height = (bitmapFrame.PixelHeight > 0) ? bitmapFrame.PixelHeight : launcherElementData.Height;
			}
			catch
			{
			}
		}
		return launcherElementData;
	}

	/// <summary>
	/// Uses the same ButtonKind as the action select but a different action and option list, and
	/// also sets SettingsLanguageMode.
	/// </summary>
	private static LauncherElementData CreateLanguageSelect()
	{
		LauncherElementData launcherElementData = CauHinhNutChung.TaoDuLieuMacDinh(StringTable.bA());
		launcherElementData.ButtonKind = StringTable.BV();
		launcherElementData.ButtonAction = StringTable.agT();
		launcherElementData.Text = StringTable.bA();
		launcherElementData.SelectOptions = StringTable.aJq();
		launcherElementData.SettingsLanguageMode = StringTable.ags();
		launcherElementData.Background = StringTable.CO();
		launcherElementData.Width = 220.0;
		launcherElementData.Height = 34.0;
		return launcherElementData;
	}

	/// <summary>
	/// Built with a plain object initializer rather than CauHinhNutChung.TaoDuLieuMacDinh, so only
	/// the properties listed here are set.
	/// </summary>
	private static LauncherElementData CreateInput()
	{
		return new LauncherElementData
		{
			Type = LauncherElementType.Input,
			Text = StringTable.Wb(),
			FontFamily = StringTable.Cl(),
			FontSize = 14.0,
			Foreground = StringTable.CL(),
			Background = StringTable.CO(),
			Width = 250.0,
			Height = 34.0
		};
	}

	/// <summary>
	/// Unlike the unchecked preset, this one does not set ButtonAction, so it keeps whatever
	/// TaoDuLieuMacDinh assigned.
	/// </summary>
	private static LauncherElementData CreateCheckedBox()
	{
		LauncherElementData launcherElementData = CauHinhNutChung.TaoDuLieuMacDinh(StringTable.aJo());
		launcherElementData.ButtonKind = StringTable.BX();
		launcherElementData.Text = StringTable.aJo();
		launcherElementData.Background = StringTable.CO();
		launcherElementData.Width = 180.0;
		launcherElementData.Height = 34.0;
		launcherElementData.IsChecked = true;
		return launcherElementData;
	}

	private static LauncherElementData CreateUncheckedBox()
	{
		LauncherElementData launcherElementData = CauHinhNutChung.TaoDuLieuMacDinh(StringTable.Wf());
		launcherElementData.ButtonKind = StringTable.BX();
		launcherElementData.ButtonAction = StringTable.agw();
		launcherElementData.Text = StringTable.Wf();
		launcherElementData.Background = StringTable.CO();
		launcherElementData.Width = 180.0;
		launcherElementData.Height = 34.0;
		launcherElementData.IsChecked = false;
		return launcherElementData;
	}

	/// <summary>
	/// Text label at font size 18, sized 220x38, with its own background and font style key.
	/// </summary>
	private static LauncherElementData CreateTextLabel()
	{
		return new LauncherElementData
		{
			Type = LauncherElementType.Text,
			Text = StringTable.vE(),
			FontFamily = StringTable.Cl(),
			FontStyleKey = StringTable.Lh(),
			FontSize = 18.0,
			Foreground = StringTable.CL(),
			Background = StringTable.bR(),
			Width = 220.0,
			Height = 38.0
		};
	}

	/// <summary>
	/// The background is picked by comparing the action with StringTable.eq(), the action
	/// CreatePrimaryButton passes, so only primary buttons get the first colour.
	/// </summary>
	private static LauncherElementData CreateRoleButton(string text, string action)
	{
		LauncherElementData launcherElementData = CauHinhNutChung.TaoDuLieuMacDinh(text);
		launcherElementData.ButtonRole = StringTable.Bo();
		launcherElementData.ButtonAction = action;
		launcherElementData.Width = 100.0;
		launcherElementData.Height = 36.0;
		launcherElementData.Background = ((action == StringTable.eq()) ? StringTable.bp() : StringTable.aJk());
		launcherElementData.Foreground = StringTable.CL();
		return launcherElementData;
	}

	private LauncherElementData CreatePrimaryButton()
	{
		return CreateRoleButton(window.GetAppSettings().A(StringTable.Ij(), window.GetCurrentLanguage()), StringTable.eq());
	}

	private LauncherElementData CreateSecondaryButton()
	{
		// Same as the primary button except for its label and action, which give it the other
		// background.
		return CreateRoleButton(window.GetAppSettings().A(StringTable.eU(), window.GetCurrentLanguage()), StringTable.eR());
	}
}
