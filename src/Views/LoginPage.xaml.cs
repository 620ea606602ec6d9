/*
 * Runs the login screen. It checks the entered email and password, then sends the view model's
 * Login object to the web service on a background task. The response code picks an error alert or,
 * on success, a locally stored user record and a "Login" message. The register and reset buttons
 * push further pages onto the app's navigation stack.
 */
using System;
using WellaZo.Models;
using WellaZo.Services;
using WellaZo.ViewModels;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Mail;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private LoginViewModel model;

        public LoginPage()
        {
            InitializeComponent();

            // The view model is kept in a field because the login handler reads the credentials
            // from model.Login.
            BindingContext = model = new LoginViewModel();

            btnLogin.Clicked += BtnLogin_Clicked;
            btnRegister.Clicked += BtnRegister_Clicked;
            btnReset.Clicked += BtnReset_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The next line requires the app's main page to be a NavigationPage.
            var navbar = Application.Current.MainPage as NavigationPage;
            navbar.BackgroundColor = Constants.NavBarColor;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            // The raw entry text is checked for emptiness, while the format check that follows
            // reads model.Login.email.
            if (string.IsNullOrEmpty(txtEmail.Text) || string.IsNullOrEmpty(txtPassword.Text))
            {
                await DisplayAlert("Error", "All fields are required.", "OK");
                return;
            }
            else if (!IsValidEmail(model.Login.email))
            {
                await DisplayAlert("Error", "Email field does not contain a valid email address.", "OK");
                return;
            }

            Console.WriteLine(model.Login.email);
            UserDialogs.Instance.ShowLoading();
            // The synchronous Login call runs on a thread pool task, so the UI thread stays free
            // while the loading dialog shows.
            var response = await Task<WebResponse>.Factory.StartNew(() => {
                return WebServiceClient.Current.Login(model.Login);
            });
            UserDialogs.Instance.HideLoading();

            // A null response means no server reply, 404 means an unknown user, and any other code
            // that is not 200 is a generic failure.
            if(response == null)
            {
                await DisplayAlert("Error", "Unable to contact server.", "OK");
            }
            else if(response.code == 404)
            {
                await DisplayAlert("Error", "User not found. Please confirm that you have registered with this email address.", "OK");
            }
            else if(response.code != 200)
            {
                await DisplayAlert("Error", "Login failed. Please confirm your email address and pasword were entered correctly.", "OK");
            }
            else
            {
                // Records the successful login with a fixed ID of 1 and the current database
                // version.
                LocalDatabase.Current.SetUserInfo(new UserInfo
                {
                    ID = 1,
                    Email = model.Login.email,
                    HasLoggedIn = true,
                    DBVersion = LocalDatabase.DBVersion
                });

                // Subscribers listening for "Login" from LoginPage react to the successful
                // sign-in.
                MessagingCenter.Send<LoginPage>(this, "Login");
            }
        }

        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PushAsync(new RequestResetCodePage());
        }

        private void BtnRegister_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PushAsync(new RegisterPage());
        }

        /// <summary>
        /// The MailAddress constructor throws FormatException on malformed input. For example,
        /// "abc" lands in the catch and returns false.
        /// </summary>
        public bool IsValidEmail(string emailaddress)
        {
            try
            {
                MailAddress m = new MailAddress(emailaddress);

                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
