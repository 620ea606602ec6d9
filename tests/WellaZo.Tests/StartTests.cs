/*
 * Checks that a fresh phone, with empty HOME and no server, starts on the Login page.
 */
using Xunit;

namespace WellaZo.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheLoginPage()
        {
            var screen = new PhoneRun().Run()[0];

            Assert.StartsWith("== Login ==\n[txtEmail: <Email>]\n[txtPassword: <Password>]\n(Login)\n(Forgot Password)\n(Register)\n", screen);
        }
    }
}
