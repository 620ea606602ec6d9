/*
 * Picks the first screen from stored user info and then swaps the app's root page whenever one of
 * seven page types sends a "Navigate" message with a menu title. Menu pages are built the first
 * time their title is requested, wrapped in a NavigationPage, and cached by title in MenuPages, so
 * later visits reuse the same instance. CurrentPage tracks the page most recently chosen for the
 * root. A "Login" message replaces the root with a new Home navigation page and leaves CurrentPage
 * as it was.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WellaZo.Views;
using System.Threading.Tasks;

namespace WellaZo
{
    public partial class App : Application
    {
        private HomePage BrowserPage;
        /// <summary>
        /// Cache of root pages keyed by the exact title string sent in "Navigate" messages; only
        /// "Home" is added up front.
        /// </summary>
        private Dictionary<string, NavigationPage> MenuPages = new Dictionary<string, NavigationPage>();
        private NavigationPage CurrentPage;
        public App()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(
                Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

            InitializeComponent();

            // MessagingCenter matches by sender type, so each page type that can request
            // navigation needs its own subscription to the same handler.
            MessagingCenter.Subscribe<HomePage, string>(this, "Navigate", (sender, e) =>
            {
                NavigateToPage(e);
            });

            MessagingCenter.Subscribe<ChipSearchPage, string>(this, "Navigate", (sender, e) =>
            {
                NavigateToPage(e);
            });

            MessagingCenter.Subscribe<ContactPage, string>(this, "Navigate", (sender, e) =>
            {
                NavigateToPage(e);
            });

            MessagingCenter.Subscribe<CrossReferencePage, string>(this, "Navigate", (sender, e) =>
            {
                NavigateToPage(e);
            });

            MessagingCenter.Subscribe<RALCrossPage, string>(this, "Navigate", (sender, e) =>
            {
                NavigateToPage(e);
            });

            MessagingCenter.Subscribe<RGBCrossPage, string>(this, "Navigate", (sender, e) =>
            {
                NavigateToPage(e);
            });

            MessagingCenter.Subscribe<CMYKCrossPage, string>(this, "Navigate", (sender, e) =>
            {
                NavigateToPage(e);
            });

            MessagingCenter.Subscribe<LoginPage>(this, "Login", (sender) =>
            {
                MainPage = new NavigationPage(new HomePage(false));
            });

            // One HomePage(true) instance, reused for the "MPC on the Web" entry and flagged again
            // on repeat visits.
            BrowserPage = new HomePage(true);

            MenuPages.Add("Home", new NavigationPage(new HomePage(false)));

            // No stored user info is handled the same as a user who has not logged in.
            var userInfo = Services.LocalDatabase.Current.GetUserInfo();
            if (userInfo == null || !userInfo.HasLoggedIn)
            {
                MainPage = CurrentPage = new NavigationPage(new LoginPage());
            }
            else
            {
                MainPage = CurrentPage = MenuPages["Home"];
            }
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
      
        }

        private async void NavigateToPage(string title)
        {
            // A title that matches no case adds nothing, so the MenuPages lookup below throws
            // KeyNotFoundException.
            if (!MenuPages.ContainsKey(title))
            {
                switch (title)
                {
                    case "SOC Chip Search":
                        MenuPages.Add(title, new NavigationPage(new ChipSearchPage()));
                        break;

                    case "PMS Cross Reference":
                        MenuPages.Add(title, new NavigationPage(new CrossReferencePage()));
                        break;

                    case "RAL Cross Reference":
                        MenuPages.Add(title, new NavigationPage(new RALCrossPage()));
                        break;

                    case "RGB Cross Reference":
                        MenuPages.Add(title, new NavigationPage(new RGBCrossPage()));
                        break;

                    case "CMYK Cross Reference":
                        MenuPages.Add(title, new NavigationPage(new CMYKCrossPage()));
                        break;

                    case "MPC on the Web":
                        MenuPages.Add(title, new NavigationPage(BrowserPage));
                        break;

                    case "Contact Us":
                        MenuPages.Add(title, new NavigationPage(new ContactPage()));
                        break;
                }
            }
            else
            {
                // On the first visit a new wrapper is built around BrowserPage, so OpenBrowser is
                // set only when the title is already cached.
                if(title == "MPC on the Web")
                {
                    BrowserPage.OpenBrowser = true;
                }
            }

            var newPage = MenuPages[title];

            // Cached entries are never null, so CurrentPage changes only when a different page is
            // requested.
            if (newPage != null && CurrentPage != newPage)
            {
                CurrentPage = newPage;    
            }

            // The handler returns to its caller at this await, and the root page is replaced only
            // after the 100 ms delay ends.
            await Task.Delay(100);

            MainPage = CurrentPage;
        }
    }
}
