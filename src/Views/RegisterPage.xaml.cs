/*
 * Registration page that creates its view model as the binding context and chains each entry's
 * Completed event so Return moves focus from email through password, confirm, first name, last
 * name and company to the register button. The click handler checks the entries, the password
 * match and the email format in turn, stopping at the first failure with an alert. It then sends
 * the view model's Register object to the web service on a background task while a loading
 * indicator shows. The response code picks the final alert.
 */
using System;
using Xamarin.Forms;
using WellaZo.ViewModels;
using WellaZo.Services;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace WellaZo.Views
{
	public partial class RegisterPage : ContentPage
	{
		public RegisterPage()
		{
			InitializeComponent();

			// The same instance is kept in the model field, so the click handler reads and sends
			// model.Register rather than the entry texts.
			BindingContext = model = new RegisterViewModel();

			btnRegister.Clicked += BtnRegister_Clicked;
			txtEmail.Completed += TxtEmail_Completed;
			txtPassword.Completed += TxtPassword_Completed;
			txtConfirm.Completed += TxtConfirm_Completed;
			txtFirstName.Completed += TxtFirstName_Completed;
			txtLastName.Completed += TxtLastName_Completed;
			txtCompany.Completed += TxtCompany_Completed;
		}

        private void TxtCompany_Completed(object sender, EventArgs e)
        {
            btnRegister.Focus();
        }

        private void TxtLastName_Completed(object sender, EventArgs e)
        {
            txtCompany.Focus();
        }

        private void TxtFirstName_Completed(object sender, EventArgs e)
        {
            txtLastName.Focus();
        }

        private void TxtConfirm_Completed(object sender, EventArgs e)
        {
            txtFirstName.Focus();
        }

        private void TxtPassword_Completed(object sender, EventArgs e)
        {
            txtConfirm.Focus();
        }

        private void TxtEmail_Completed(object sender, EventArgs e)
        {
            txtPassword.Focus();
        }

        private async void BtnRegister_Clicked(object sender, EventArgs e)
        {
            // IsNullOrEmpty treats both a null Text and "" as missing, but whitespace-only input
            // passes.
            if (string.IsNullOrEmpty(txtEmail.Text) ||
                string.IsNullOrEmpty(txtPassword.Text) ||
                string.IsNullOrEmpty(txtConfirm.Text) ||
                string.IsNullOrEmpty(txtFirstName.Text) ||
                string.IsNullOrEmpty(txtLastName.Text) ||
                string.IsNullOrEmpty(txtCompany.Text))
            {
                await DisplayAlert("Error", "All fields are required for registration.", "OK");
                return;
            }

            // Plain string inequality, so the comparison is ordinal and case-sensitive.
            if (txtPassword.Text != txtConfirm.Text)
            {
                await DisplayAlert("Error", "Password and Confirm Password fields do not match.", "OK");
                return;
            }

            // Validates the email held by model.Register, not txtEmail.Text directly.
            if (!IsValidEmail(model.Register.email))
            {
                await DisplayAlert("Error", "Email field does not contain a valid email address.", "OK");
                return;
            }

            Console.WriteLine(model.Register.email);
            UserDialogs.Instance.ShowLoading();
            // RegisterUser runs on a thread-pool task so the UI thread stays free for the loading
            // dialog, and the await resumes here for the alerts.
            var response = await Task.Factory.StartNew(() => WebServiceClient.Current.RegisterUser(model.Register));
            UserDialogs.Instance.HideLoading();

            // A null response is reported as the server being unreachable, and 409 as an existing
            // user.
            if (response == null)
            {
                await DisplayAlert("Error", "Unable to contact server.", "OK");
            }
            else if (response.code == 200)
            {
                await DisplayAlert("Success", "Registration complete.", "OK");
                Application.Current.MainPage.Navigation.PopToRootAsync();
            }
            else if (response.code == 409)
            {
                await DisplayAlert("Error", "That user is already registered.", "OK");
            }
            else
            {
                await DisplayAlert("Error", "Login failed.", "OK");
            }
        }

        public bool IsValidEmail(string emailaddress)
        {
            try
            {
                System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(emailaddress);

                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        RegisterViewModel model = null;
	}
}
