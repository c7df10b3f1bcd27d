/*
 * Shows a WPF dialog where the user picks a server and an interface language before the editor
 * opens. The constructor attaches one shared Checked handler to three checkboxes, then seeds the
 * combo box and checkboxes from the values passed in. The shared handler makes the checkboxes act
 * as mutually exclusive radio buttons, and the _suppressRadioClick flag stops it from reacting to
 * the dialog's own IsChecked assignments. Each language change re-translates every visible label
 * through the shared Translator right away. Confirming turns the combo box index back into a
 * server and sets DialogResult; the caller then reads GetSelectedServer and GetSelectedLanguage.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    public partial class StartupDialog : Window
    {
        /// <summary>
        /// True while code is setting IsChecked itself, so OnAnyRadioChecked ignores the Checked
        /// events those assignments raise.
        /// </summary>
        private bool _suppressRadioClick;
        /// <summary>
        /// Set from the constructor argument and rewritten from the combo box only in
        /// OpenButton_Click.
        /// </summary>
        private EditorServer _selectedServer;
        private EditorLanguage _selectedLanguage = EditorLanguage.Vietnamese;

        public StartupDialog(EditorServer server, EditorLanguage language)
        {
            FileLogger.LogInfo(StringTable.ajJ());
            try
            {
                InitializeComponent();
                LoadLogo();
                // The handlers are attached before SetSelectedState runs, so during seeding only
                // _suppressRadioClick keeps them from firing.
                EnglishCheckBox.Checked += OnAnyRadioChecked;
                VietnameseCheckBox.Checked += OnAnyRadioChecked;
                ChineseCheckBox.Checked += OnAnyRadioChecked;
                SetSelectedState(server, language);

                FileLogger.LogInfo(StringTable.ajj());
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown, so the caller still receives the
                // exception.
                FileLogger.LogException(StringTable.ajK(), ex);
                throw;
            }
        }

        public EditorServer GetSelectedServer() => _selectedServer;

        public EditorLanguage GetSelectedLanguage() => _selectedLanguage;

        private void SetSelectedState(EditorServer server, EditorLanguage language)
        {
            _selectedServer = server;
            _selectedLanguage = language;

            // This index mapping must stay the inverse of the switch in OpenButton_Click:
            // International gives index 2, and index 2 on confirm gives International again. Any
            // server other than China or International lands on index 0.
            switch (server)
            {
                case EditorServer.China:
                    ServerComboBox.SelectedIndex = 1;
                    break;
                case EditorServer.International:
                    ServerComboBox.SelectedIndex = 2;
                    break;
                default:
                    ServerComboBox.SelectedIndex = 0;
                    break;
            }

            // With the flag set, checking the matching box does not reach the handler. A language
            // that is none of the three leaves every box unchecked.
            _suppressRadioClick = true;
            EnglishCheckBox.IsChecked = language == EditorLanguage.English;
            VietnameseCheckBox.IsChecked = language == EditorLanguage.Vietnamese;
            ChineseCheckBox.IsChecked = language == EditorLanguage.Chinese;
            _suppressRadioClick = false;
            // Called directly because the suppressed handler did not refresh the labels.
            UpdateTexts(GetSelectedLanguage());
        }

        private void OnAnyRadioChecked(object sender, RoutedEventArgs e)
        {
            if (_suppressRadioClick)
            {
                return;
            }

            // Held true while the other boxes are unchecked, so those assignments cannot re-enter
            // this method.
            _suppressRadioClick = true;

            if (!ReferenceEquals(sender, EnglishCheckBox))
            {
                EnglishCheckBox.IsChecked = false;
            }

            if (!ReferenceEquals(sender, VietnameseCheckBox))
            {
                VietnameseCheckBox.IsChecked = false;
            }

            if (!ReferenceEquals(sender, ChineseCheckBox))
            {
                ChineseCheckBox.IsChecked = false;
            }

            // Any sender that is neither the English nor the Chinese checkbox resolves to
            // Vietnamese.
            _selectedLanguage = ReferenceEquals(sender, EnglishCheckBox)
                ? EditorLanguage.English
                : ReferenceEquals(sender, ChineseCheckBox)
                    ? EditorLanguage.Chinese
                    : EditorLanguage.Vietnamese;

            _suppressRadioClick = false;
            UpdateTexts(GetSelectedLanguage());
        }

        private void UpdateTexts(EditorLanguage language)
        {
            Translator translator = Translator.Shared();
            // The window title and the heading text use the same translation key.
            Title = translator.Translate(StringTable.aG(), language);
            TitleText.Text = translator.Translate(StringTable.aG(), language);
            DescriptionText.Text = translator.Translate(StringTable.HV(), language);
            HintText.Text = translator.Translate(StringTable.HX(), language);
            SettingsLabel.Text = translator.Translate(StringTable.bA(), language);
            VietnamServerItem.Content = translator.Translate(StringTable.Hz(), language);
            ChinaServerItem.Content = translator.Translate(StringTable.hb(), language);
            InternationalServerItem.Content = translator.Translate(StringTable.hd(), language);
            EnglishCheckBox.Content = translator.Translate(StringTable.Jf(), language);
            VietnameseCheckBox.Content = translator.Translate(StringTable.Jh(), language);
            ChineseCheckBox.Content = translator.Translate(StringTable.Jj(), language);
            ConfirmButton.Content = translator.Translate(StringTable.hf(), language);
            CancelButton.Content = translator.Translate(StringTable.eU(), language);
            StatusText.Text = translator.Translate(StringTable.hH(), language);
        }

        private void LoadLogo()
        {
            try
            {
                // Looks for the logo relative to the application's base directory. If the file is
                // absent, a fixed absolute URI is used instead.
                string logoPath = Path.Combine(AppContext.BaseDirectory, StringTable.ajk(), StringTable.ajL());
                if (File.Exists(logoPath))
                {
                    FlagImage.Source = BitmapFrame.Create(new Uri(logoPath, UriKind.Absolute));
                    FlagImage.Visibility = Visibility.Visible;
                    NoFlagText.Visibility = Visibility.Collapsed;
                }
                else
                {
                    FlagImage.Source = BitmapFrame.Create(new Uri(StringTable.ajl(), UriKind.Absolute));
                    FlagImage.Visibility = Visibility.Visible;
                    NoFlagText.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // Any load failure, including a bad fallback URI, hides the image and shows the
                // placeholder text instead of failing the dialog.
                FileLogger.LogException(StringTable.ajM(), ex);
                FlagImage.Visibility = Visibility.Collapsed;
                NoFlagText.Visibility = Visibility.Visible;
            }
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that case also maps to Vietnam.
            EditorServer server = ServerComboBox.SelectedIndex switch
            {
                1 => EditorServer.China,
                2 => EditorServer.International,
                _ => EditorServer.Vietnam
            };

            _selectedServer = server;
            FileLogger.LogInfo($"{StringTable.ajm()}{GetSelectedServer()}{StringTable.aN()}{GetSelectedLanguage()}{StringTable.aA()}");
            // Setting DialogResult on a dialog opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            FileLogger.LogInfo(StringTable.ajN());
            DialogResult = false;
        }
    }
}
