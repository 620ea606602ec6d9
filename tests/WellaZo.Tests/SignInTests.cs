/*
 * Exercises registration, login, forgot password and reset password against one ApiServerRun
 * shared by this class's tests. Each test gets a fresh PhoneRun from Phone, with its own empty
 * HOME, so it starts on the Login page. NewEmail supplies new addresses, so accounts on the shared
 * server don't collide. Register and Login return action lists that LoggedIn reuses, and screen
 * index i follows action i.
 */
using System;
using System.Linq;
using Xunit;

namespace WellaZo.Tests
{
    public class SignInTests : IClassFixture<ApiServerRun>
    {
        readonly ApiServerRun server;

        public SignInTests(ApiServerRun server)
        {
            this.server = server;
        }

        /// <summary>
        /// Each call gives a new temporary HOME, so no saved login carries over; keep the same
        /// instance when a later run must see it.
        /// </summary>
        PhoneRun Phone() => new PhoneRun { ServerUrl = server.Url };

        public static string NewEmail() => "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        public static string[] Register(string email, string password, string confirm)
        {
            // These are eight actions starting from the Login page: open Register, fill every
            // field and submit. A completed registration returns to Login.
            return new[]
            {
                "tap Register", "type txtEmail " + email, "type txtPassword " + password, "type txtConfirm " + confirm,
                "type txtFirstName Ann", "type txtLastName Lee", "type txtCompany Paints Ltd", "tap btnRegister"
            };
        }

        public static string[] Login(string email, string password)
        {
            // These are three actions typed on the Login page; on success the screen is Home.
            return new[] { "type txtEmail " + email, "type txtPassword " + password, "tap Login" };
        }

        [Fact]
        public void RegisterCompletesOnceAnEmail()
        {
            var email = NewEmail();

            var first = Phone().Run(Register(email, "secret", "secret"))[^1];
            // A second phone with the same address gets the already-registered error and stays on
            // Register.
            var again = Phone().Run(Register(email, "secret", "secret"))[^1];

            Assert.Contains("ALERT Success: Registration complete. [OK]\n== Login ==", first);
            Assert.Contains("ALERT Error: That user is already registered. [OK]\n== Register ==", again);
        }

        [Fact]
        public void RegisterPageChecksItsFields()
        {
            // Action 2 submits an empty form. Actions 3 to 9 fill every field, with Confirm
            // differing only in case, and submit. Actions 10 to 12 fix Confirm, enter an address
            // with no @ and submit.
            var screens = Phone().Run(new[] { "tap Register", "tap btnRegister" }
                .Concat(Register(NewEmail(), "secret", "Secret").Skip(1))
                .Concat(new[] { "type txtConfirm secret", "type txtEmail ann.example.com", "tap btnRegister" }).ToArray());

            // Each error alert prints before the screen, so it starts the text after its submit.
            Assert.StartsWith("ALERT Error: All fields are required for registration. [OK]\n", screens[2]);
            Assert.StartsWith("ALERT Error: Password and Confirm Password fields do not match. [OK]\n", screens[9]);
            Assert.StartsWith("ALERT Error: Email field does not contain a valid email address. [OK]\n== Register ==", screens[^1]);
        }

        [Fact]
        public void LoginShowsHomeAndTheNextStartOpensHome()
        {
            var email = NewEmail();
            var phone = Phone();

            var screens = phone.Run(Register(email, "secret", "secret").Concat(Login(email, "secret")).ToArray());
            // Run with no actions on the same PhoneRun returns only the start screen, which is
            // Home because the login is kept in that HOME.
            var nextStart = phone.Run()[0];

            Assert.Contains("\n== Home ==\n<image splash.png>\n(hamburger.png)\n", screens[^1]);
            Assert.StartsWith("== Home ==\n", nextStart);
        }

        [Fact]
        public void LoginFailsForAnUnknownEmailAWrongPasswordOrNoServer()
        {
            var email = NewEmail();

            // After the eight registration actions, actions 9 to 11 log in with an unregistered
            // address, so screens[11] shows its error; actions 12 to 14 use the wrong password.
            var screens = Phone().Run(Register(email, "secret", "secret").Concat(Login(NewEmail(), "secret")).Concat(Login(email, "wrong")).ToArray());
            // This new phone points at a port from FreePort, where this test starts no server.
            var noServer = new PhoneRun { ServerUrl = $"http://127.0.0.1:{ApiServerRun.FreePort()}/" }.Run(Login(email, "secret"))[^1];

            Assert.Contains("ALERT Error: User not found. Please confirm that you have registered with this email address. [OK]\n== Login ==", screens[11]);
            Assert.Contains("ALERT Error: Login failed.", screens[^1]);
            Assert.Contains("ALERT Error: Unable to contact server. [OK]\n== Login ==", noServer);
        }

        [Fact]
        public void ForgotPasswordMailsACode()
        {
            var email = NewEmail();

            var screens = Phone().Run(Register(email, "secret", "secret").Concat(new[]
            {
                "tap Forgot Password", "type txtEmail " + NewEmail(), "tap Request Code", "type txtEmail " + email, "tap Request Code"
            }).ToArray());

            // Action 11 requests a code for an unregistered address and stays on Forgot Password;
            // action 13 succeeds and returns to Login.
            Assert.Contains("ALERT Error: User not found. Please confirm that you have registered with this email address. [OK]\n== Forgot Password ==", screens[11]);
            Assert.Contains("ALERT Success: You will receive an email containing your code shortly. [OK]\n== Login ==", screens[^1]);
            // MailedCode reads what the shared server sent to the registered address.
            Assert.NotNull(server.MailedCode(email));
        }

        [Fact]
        public void ResetPasswordTakesTheMailedCode()
        {
            var email = NewEmail();
            var phone = Phone();
            // The first run registers and requests a code, ending on Login; the second run, in the
            // same HOME and still logged out, starts there too.
            phone.Run(Register(email, "secret", "secret").Concat(new[] { "tap Forgot Password", "type txtEmail " + email, "tap Request Code" }).ToArray());
            var code = server.MailedCode(email);
            // The first Reset Password tap opens that page from Forgot Password; the last one
            // submits the form.
            var reset = new[] { "tap Forgot Password", "tap Reset Password", "type txtToken 000000", "type txtPassword fresh", "type txtConfirm fresh", "tap Reset Password" };

            // After the error the page stays, so the code can be corrected.
            var screens = phone.Run(reset.Concat(new[] { "type txtToken " + code, "tap Reset Password" }).Concat(Login(email, "fresh")).ToArray());

            // screens[6] follows submitting 000000. screens[8] follows retyping the mailed code
            // and submitting, and the last three actions log in with the new password.
            Assert.Contains("ALERT Error: Password reset code invalid. Password reset code was entered incorrectly or has expired. [OK]\n== Reset Password ==", screens[6]);
            Assert.Contains("ALERT Success: Password reset. [OK]\n== Login ==", screens[8]);
            Assert.Contains("\n== Home ==\n", screens[^1]);
        }
    }
}
