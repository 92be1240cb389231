/*
 * WPF application start-up and shutdown: startup logs, checks the registry for .NET 4.8,
 * configures GDAL, validates the licence, derives the KOSTRA2020 demo flag from it, then shows a
 * splash screen and the main window bound to a new view model. The current culture is applied to
 * all WPF elements, and class handlers make every TextBox select its whole text when focused by
 * mouse or keyboard. The licence is released on exit, on session end and on an unhandled
 * dispatcher exception; on exit the ribbon's online service choice is saved to settings.
 */
using Evdania.Gis.WebMaps;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Kostra.AlvoRio.Windows;
using Evdania.Libs.KOSTRA2020;
using AlvoRio.Data;
using Syncfusion.Licensing;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        private MainWindowViewModel _mainWindowViewModel;

        public App()
        {
            // This preference has to be set before any TextBox is created, which is why it sits in
            // the constructor rather than in OnStartup.
            System.Windows.FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LizenzManager.Instance.QuitLicence();
            Logger.Log.Fatal(e.Exception);
            // Leaving the exception unhandled lets it still end the application; logging and
            // releasing the licence happen first.
            e.Handled = false;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.Log.Info("Programmstart");

            RegistryCheck.CheckNet48InRegistry();

            // Sonst ist die Ribbon nicht lizenziert
            SyncfusionLicenseProvider.RegisterLicense(
                "YOUR-SYNCFUSION-LICENSE-KEY");

            GdalConfig.ConfigureGdal();

            LizenzManager.Instance.ValidateLicence(false, true, true, false);

            // The flag is reset and then taken from the licence manager, so it depends on
            // ValidateLicence having run just before.
            KOSTRA2020.IsDemo = false;
            if (LizenzManager.Instance.IsDemo)
            {
                KOSTRA2020.IsDemo = true;
            }

            base.OnStartup(e);

            // May be null when the splash image cannot be loaded; the window then receives null.
            var splash = ShowSplashScreen();

            _mainWindowViewModel = new MainWindowViewModel();
            MainWindow window = new MainWindow()
            {
                DataContext = _mainWindowViewModel,
                OnInit = false
            };
            window.Splash = splash;
            LizenzManager.OwnerWindow = window;

            WorkaroundStringFormatLocalizationProblem();

            window.Show();

            // The window position is stored whenever the view model asks to close.
            _mainWindowViewModel.RequestClose += (c, d) => window.SaveWndPosition();

            // Alle Textboxen beim Markieren alle Texte auswählen
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton));
            // Together with the mouse handler above, a first click on an unfocused box only
            // focuses it, so this focus handler's select-all is not undone by the click placing
            // the caret.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText));
            EventManager.RegisterClassHandler(typeof(TextBox), Control.MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText));
        }

        /// <summary>
        /// Show(true) closes the splash automatically once the application has loaded; any failure
        /// creating it is swallowed and yields null.
        /// </summary>
        private static SplashScreen ShowSplashScreen()
        {
            try
            {
                SplashScreen splash = new SplashScreen("Images\\SplashImage.png");
                splash.Show(true);

                return splash;
            }
            catch
            {
                return null;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Relies on OnStartup having created the view model.
            Settings.Default.Onlinedienst = _mainWindowViewModel.RibbonViewModel.KartenthemaOnlinedienst;

            Settings.Default.Save();

            LizenzManager.Instance.QuitLicence();

            base.OnExit(e);
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            // Logoff or shutdown may not reach OnExit, so the licence is released here as well.
            LizenzManager.Instance.QuitLicence();

            base.OnSessionEnding(e);
        }

        /// <summary>
        /// Setzen der Locale statt der milliarden Mal notwendigen überschreibung von format
        /// </summary>
        private void WorkaroundStringFormatLocalizationProblem()
        {
            // OverrideMetadata for a type can only be done once, so this must run only once per
            // process, as OnStartup does.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;
            // The click usually originates in an element inside the TextBox template, so the
            // visual tree is walked upward to find the TextBox itself.
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox)parent;
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focused, give it the focus and
                    // stop further processing of this click event.
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        private void SelectAllText(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }
    }
}
