/*
 * Lets the user set a new password with a reset code. The click handler checks the three text
 * fields on the page, then sends the view model's request to the web service on a background task
 * while a loading indicator shows. It then turns the reply into an alert: a null reply means the
 * server could not be reached, 200 means success and returns to the root page, 404 means a wrong
 * or expired code.
 */
using WellaZo.Services;
using WellaZo.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        /// <summary>
        /// The same instance is the BindingContext, and its Request is what gets sent.
        /// </summary>
        ResetPasswordViewModel model;

        public ResetPasswordPage()
        {
            InitializeComponent();

            BindingContext = model = new ResetPasswordViewModel();

            btnReset.Clicked += BtnReset_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        async void BtnReset_Clicked(object sender, EventArgs e)
        {
            // A null or empty field stops the handler before any network call.
            if (string.IsNullOrEmpty(txtToken.Text) || string.IsNullOrEmpty(txtPassword.Text) || string.IsNullOrEmpty(txtConfirm.Text))
            {
                await DisplayAlert("Error", "All fields are required.", "OK");
                return;
            }

            if (txtPassword.Text != txtConfirm.Text)
            {
                await DisplayAlert("Error", "Password and Confirm Password fields do not match.", "OK");
                return;
            }

            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();

            // The synchronous service call runs inside StartNew, off the UI thread, so the page
            // stays responsive while the loading indicator shows.
            WebResponse response = await Task.Factory.StartNew(() =>
            {
                return WebServiceClient.Current.ResetPassword(model.Request);
            });

            // The indicator is hidden before any result alert is shown.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            if (response == null)
            {
                await DisplayAlert("Error", "Unable to contact server.", "OK");
            }
            else
            {
                if (response.code == 200)
                {
                    await DisplayAlert("Success", "Password reset.", "OK");
                    // PopToRootAsync is not awaited, so the handler returns while navigation is
                    // still running.
                    Application.Current.MainPage.Navigation.PopToRootAsync();
                }
                else if (response.code == 404)
                {
                    await DisplayAlert("Error", "Password reset code invalid. Password reset code was entered incorrectly or has expired.", "OK");
                }
                else
                {
                    await DisplayAlert("Error", "Password reset failed.", "OK");
                }
            }


        }

    }
}
