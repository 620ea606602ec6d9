/*
 * Holds the password-reset form's request. The constructor creates an empty one so bindings have a
 * target. Replacing the object raises a Request notification.
 */
using WellaZo.Models;

namespace WellaZo.ViewModels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        private ResetPasswordRequest request;
        public ResetPasswordRequest Request
        {
            get { return request; }
            set { request = value; OnPropertyChanged("Request"); }
        }

        public ResetPasswordViewModel()
        {
            request = new ResetPasswordRequest();
        }
    }
}
