/*
 * Lets a user ask for a password reset code by email, or move on to the page where the code is
 * entered. The constructor shares one view model as the binding context and wires both buttons.
 * The request handler checks the email, runs the web service call on a background task behind a
 * loading indicator, and turns the response into an alert.
 */
using WellaZo.Models;
using WellaZo.Services;
using WellaZo.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WellaZo.Views
{
    using Acr.UserDialogs;
    using System.Net.Mail;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestResetCodePage : ContentPage
    {
        /// <summary>
        /// The same instance is the BindingContext, so the handlers read values the page's bindings
        /// place in TokenRequest.
        /// </summary>
        RequestCodeViewModel model = null;

        public RequestResetCodePage()
        {
            InitializeComponent();

            BindingContext = model = new RequestCodeViewModel();

            btnReset.Clicked += BtnReset_Clicked;
            btnRequest.Clicked += BtnRequest_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void BtnRequest_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtEmail.Text) == true)
            {
                await DisplayAlert("Error", "Email field is required to reset password.", "OK");
                return;
            }

            // The empty check reads the entry text directly, while the format check reads the
            // email held in the view model.
            if (this.IsValidEmail(this.model.TokenRequest.email) == false)
            {
                await DisplayAlert("Error", "Email field does not contain a valid email address.", "OK");
                return;
            }

            Console.WriteLine(this.model.TokenRequest.email);
            UserDialogs.Instance.ShowLoading();

            // Runs the request on a background task so the UI thread is free while the call waits.
            WebResponse response = await Task.Factory.StartNew(() => WebServiceClient.Current.RequestResetToken(model.TokenRequest));

            UserDialogs.Instance.HideLoading();

            // A null response means no server contact; 200 is success, 404 is an unknown email,
            // and any other code is a generic failure.
            if (response == null)
            {
                await DisplayAlert("Error", "Unable to contact server.", "OK");
            }
            else if (response.code == 200)
            {
                await DisplayAlert("Success", $"You will receive an email containing your code shortly.", "OK");

                // After success the page returns to the navigation root.
                Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            else if (response.code == 404)
            {
                await DisplayAlert("Error", $"User not found. Please confirm that you have registered with this email address.", "OK");
            }
            else
            {
                await DisplayAlert("Error", $"Password reset request failed.", "OK");
            }
        }

        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PushAsync(new ResetPasswordPage());
        }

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
