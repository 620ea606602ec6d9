/*
 * Holds the login form's request object. The constructor creates an empty one so bindings have a
 * target. Replacing the object raises a Login notification, but editing its fields does not.
 */
using WellaZo.Models;
using WellaZo.Services;

namespace WellaZo.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private LoginRequest login;
        public LoginRequest Login
        {
            get { return login; }
            set
            {
                login = value;
                OnPropertyChanged("Login");
            }
        }

        public LoginViewModel()
        {
            login = new LoginRequest();
        }
    }
}
