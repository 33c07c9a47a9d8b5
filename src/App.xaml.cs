using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.ObjectModel;
using FlickrNet;
using ImageViewer.Helper;
using System.Globalization;

namespace ImageViewer
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Photo selected on a list page, read by the detail page after navigation.
        /// </summary>
        public Photo Photo
        {
            get;
            set;
        }

        /// <summary>
        /// Position of Photo within Photos; set together with Photos before navigating to the
        /// detail page.
        /// </summary>
        public int PhotoIndex
        {
            get;
            set;
        }

        /// <summary>
        /// List the selected photo came from, so the detail page can step through neighbours.
        /// </summary>
        public ObservableCollection<Photo> Photos
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;


            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            // Runs after InitializeComponent so the stored culture is set on AppResource before
            // any page reads localized strings.
            InitialLanguage();
            Helper.LatestPhotoInLiveTitle.CreateLiveTiles();
        }

        /// <summary>
        /// Loads the saved language setting; on first run (empty value) stores "es-US" as the
        /// default so later launches read it back.
        /// </summary>
        private void InitialLanguage()
        {
                string language = SelectLanguageHelper.GetValueOrDefault<string>("language", "");
                if (language == "")
                {
                    language = "es-US";
                    SelectLanguageHelper.AddOrUpdateValue("language", language);
                }
                // Throws if the stored value is not a valid culture name, and this runs inside the
                // App constructor.
                CultureInfo cultureInfo = new CultureInfo(language);
                AppResource.Culture = cultureInfo;
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            if (!e.IsApplicationInstancePreserved)
            {
            }
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }

        }

        /// <summary>
        /// Guarded by phoneApplicationInitialized so handlers are attached to the frame only once.
        /// </summary>
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            // RootVisual is assigned only after the first navigation completes, keeping the splash
            // screen up until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
            // Attached after the flag is set, so the redirect below applies to every navigation,
            // including the first one.
            RootFrame.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(RootFrame_Navigating);
        }

        /// <summary>
        /// Sends navigation to the public page on to the signed-in PicturePage when
        /// Configration.Validate does not throw; the same query string is kept.
        /// </summary>
        void RootFrame_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri.ToString().Contains("/View/PublicPicPage.xaml"))
            {
                try
                {
                    // Throws MissTokenException when there is no token, which lets the public page
                    // load as requested.
                    Configration.Validate();
                    // The new navigation is queued on the dispatcher because the current one is
                    // cancelled in this handler and has not finished yet.
                    RootFrame.Dispatcher.BeginInvoke(() =>
                        {
                            string str = e.Uri.ToString().Replace("/View/PublicPicPage.xaml", "/View/PicturePage.xaml");
                            RootFrame.Navigate(new Uri(str, UriKind.Relative));
                        });
                    e.Cancel = true;
                }
                catch (ImageViewer.Util.MissTokenException)
                {
                    // No token: the public page is shown.
                    e.Cancel = false;
                }
            }
            
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private bool phoneApplicationInitialized = false;
    }
}
