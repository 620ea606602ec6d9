/*
 * Holds the sign-up form's request object. The constructor creates an empty one so field bindings
 * have a target. Replacing the object raises a Register notification.
 */
using WellaZo.Models;

namespace WellaZo.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        private RegisterUserRequest register;
        public RegisterUserRequest Register
        {
            get { return register; }
            set { register = value; OnPropertyChanged("Register"); }
        }

        public RegisterViewModel()
        {
            register = new RegisterUserRequest();
        }
    }
}
