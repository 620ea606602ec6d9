/*
 * Pairs a reset token with the new password for the password-reset call.
 */
namespace WellaZo.Models
{
    public class ResetPasswordRequest
    {
        public string token { get; set; }
        public string password { get; set; }
    }
}
