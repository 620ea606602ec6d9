/*
 * Holds the reset-token form's request. The constructor creates an empty one so the email binding
 * has a target. Replacing the object raises a TokenRequest notification.
 */
using WellaZo.Models;

namespace WellaZo.ViewModels
{
    public class RequestCodeViewModel : BaseViewModel
    {
        private ResetTokenRequest tokenRequest;
        public ResetTokenRequest TokenRequest
        {
            get { return tokenRequest; }
            set { tokenRequest = value; OnPropertyChanged("TokenRequest"); }
        }

        public RequestCodeViewModel()
        {
            tokenRequest = new ResetTokenRequest();
        }
    }
}
