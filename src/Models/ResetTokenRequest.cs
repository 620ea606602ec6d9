/*
 * Holds the email for which a password-reset token is requested.
 */
namespace WellaZo.Models
{
    public class ResetTokenRequest
    {
        public string email { get; set; }
    }
}
