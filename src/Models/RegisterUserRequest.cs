/*
 * Holds the sign-up fields posted as JSON to the registration endpoint; the snake_case property
 * names become the JSON keys as written.
 */
namespace WellaZo.Models
{
    public class RegisterUserRequest
    {
        public string email { get; set; }
        public string password { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string company_name { get; set; }
    }
}
