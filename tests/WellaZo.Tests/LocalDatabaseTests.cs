/*
 * Tests LocalDatabase.Current against the bundled data. A fresh Init with no mpc.db fills the chip
 * and conversion tables with no user. A second Init keeps a saved user and stamps the current
 * DBVersion. The static constructor first points HOME at a new temporary home so Documents
 * resolves there.
 */
using System;
using System.IO;
using WellaZo.Models;
using WellaZo.Services;
using Xunit;

// LocalDatabase and MessagingCenter are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WellaZo.Tests
{
    public class LocalDatabaseTests
    {
        static readonly string Documents;

        // MyDocuments is "" on Linux until $HOME/Documents exists, so HOME points at a fresh
        // folder holding one before LocalDatabase is first used.
        static LocalDatabaseTests()
        {
            // A GUID keeps each run's home empty of any earlier mpc.db.
            var home = Path.Combine(Path.GetTempPath(), "wellazo-db-" + Guid.NewGuid().ToString("N"));
            Documents = Directory.CreateDirectory(Path.Combine(home, "Documents")).FullName;
            Environment.SetEnvironmentVariable("HOME", home);
        }

        [Fact]
        public void FirstStartCopiesTheBundledData()
        {
            // File.Delete does not throw when the file is absent, so this works whichever test
            // runs first.
            File.Delete(Path.Combine(Documents, "mpc.db"));
            var db = LocalDatabase.Current;
            db.Init();

            Assert.Equal(Path.Combine(Documents, "mpc.db"), db.FullPath);
            Assert.Contains(db.GetSOC_Chips(), c => c.ColorName == "Signal Red" && c.MPNumber == 12);
            Assert.Contains(db.GetPMS_Conversions(), c => c.COLOR_NAME == "PMS 185 C" && c.MPC_NUMBER == "12");
            Assert.Contains(db.GetRAL_Conversions(), c => c.COLOR_ID_NUMBER == "3020");
            Assert.Contains(db.GetRGB_Conversions(), c => c.COLOR_ID_NUMBER == "R 235 G 34 B 11");
            Assert.Contains(db.GetCMYK_Conversions(), c => c.COLOR_ID_NUMBER == "C 0 M 90 Y 80 K 0");
            Assert.Null(db.GetUserInfo());
        }

        [Fact]
        public void RefreshKeepsTheUserAndStampsTheVersion()
        {
            var db = LocalDatabase.Current;
            // The stale "V1" stamp lets the test see Init overwrite it, as long as
            // LocalDatabase.DBVersion differs from it.
            db.SetUserInfo(new UserInfo { ID = 1, Email = "ann@example.com", HasLoggedIn = true, DBVersion = "V1" });

            db.Init();

            var user = db.GetUserInfo();
            Assert.Equal("ann@example.com", user.Email);
            Assert.True(user.HasLoggedIn);
            Assert.Equal(LocalDatabase.DBVersion, user.DBVersion);
            // The chip count is still the five bundled rows after another Init.
            Assert.Equal(5, db.GetSOC_Chips().Count);
        }
    }
}
