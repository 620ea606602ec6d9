/*
 * Carries the email and password that are posted as the JSON body of a login call.
 */
namespace WellaZo.Models
{
    public class LoginRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
