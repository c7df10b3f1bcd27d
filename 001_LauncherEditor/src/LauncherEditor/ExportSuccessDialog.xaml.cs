/*
 * Shows a localized confirmation window after an export, with three fixed translated lines, an
 * optional extra line from the caller, and the export path. Its Open button starts a
 * shell-executed process built from StringTable values placed around the stored path. Both buttons
 * close the window by setting DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using LauncherSupport;
using Localization;

namespace LauncherEditor;

public partial class ExportSuccessDialog : Window
{
    private readonly string exportPath;
    
    public ExportSuccessDialog(string path, string message, EditorLanguage language)
    {
        InitializeComponent();
        exportPath = path;
        Title = Translator.Shared().Translate(StringTable.fB(), language);

        TitleBlock.Text = Translator.Shared().Translate(StringTable.fB(), language);
        var lines = new List<string>
        {
            Translator.Shared().Translate(StringTable.fb(), language),
            Translator.Shared().Translate(StringTable.fC(), language),
            Translator.Shared().Translate(StringTable.fc(), language)
        };

        // A message equal to StringTable.fD() is replaced by the translated fd() text. Any other
        // non-blank message is shown as given, and a null or blank message adds no line.
        if (string.Equals(message, StringTable.fD(), System.StringComparison.Ordinal))
        {
            lines.Add(Translator.Shared().Translate(StringTable.fd(), language));
        }
        else if (!string.IsNullOrWhiteSpace(message))
        {
            lines.Add(message);
        }

        MessageBlock.Text = string.Join(StringTable.M(), lines);
        PathBlock.Text = path;
        OpenButton.Content = Translator.Shared().Translate(StringTable.fE(), language);
        CloseButton.Content = Translator.Shared().Translate(StringTable.fe(), language);
    }
    
    private void OnOpenClick(object sender, RoutedEventArgs e)
    {
        var directory = Path.GetDirectoryName(exportPath);
        // The process is started only when the export's folder exists. DialogResult is set to true
        // in either case, which closes the window.
        if (!string.IsNullOrWhiteSpace(directory) && Directory.Exists(directory))
        {
            Process.Start(new ProcessStartInfo(StringTable.fF(), StringTable.ff() + exportPath + StringTable.fG())
            {
                UseShellExecute = true
            });
        }

        DialogResult = true;
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }
}
