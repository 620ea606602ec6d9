using System.Linq;
using Xunit;

namespace WellaZo.Tests
{
    /// <summary>
    /// A phone whose user has registered and logged in through the pages, so that it starts on
    /// Home; the server is gone afterwards, as the section pages don't need it.
    /// </summary>
    public sealed class LoggedIn
    {
        public PhoneRun Phone { get; } = new PhoneRun();

        public LoggedIn()
        {
            var email = SignInTests.NewEmail();
            using (var server = new ApiServerRun())
            {
                Phone.ServerUrl = server.Url;
                var home = Phone.Run(SignInTests.Register(email, "secret", "secret").Concat(SignInTests.Login(email, "secret")).ToArray())[^1];
                Assert.Contains("\n== Home ==\n", home);
            }
            Phone.ServerUrl = null;
        }

        /// <summary>
        /// Raises the menu sheet to show every row and taps the row that reads the title; the
        /// cross references open the Cross Reference group first.
        /// </summary>
        public static string[] Menu(string row)
        {
            return new[] { "PMS", "RAL", "RGB", "CMYK" }.Contains(row)
                ? new[] { "drag -500", "tap Cross Reference", "tap " + row }
                : new[] { "drag -500", "tap " + row };
        }
    }

    [CollectionDefinition("Logged in")]
    public class LoggedInCollection : ICollectionFixture<LoggedIn>
    {
    }
}
