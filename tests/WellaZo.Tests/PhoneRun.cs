using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace WellaZo.Tests
{
    /// <summary>
    /// Runs the phone stand-in as its users do: its own process and HOME, the actions typed on
    /// its standard input, and what it printed read back.
    /// </summary>
    public class PhoneRun
    {
        public static readonly string Root = FindRoot();
        public static readonly string Configuration = Path.GetFileName(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));

        public string Home { get; } = Directory.CreateTempSubdirectory("wellazo-phone-").FullName;
        public string ServerUrl { get; set; }

        /// <summary>
        /// Starts the app, takes the actions and quits. Returns what it printed at the start and
        /// then after each action: alerts and device lines, then the screen.
        /// </summary>
        public string[] Run(params string[] actions)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add(Path.Combine(Root, "stubs", "Phone", "bin", Configuration, "net10.0", "Phone.dll"));
            if (ServerUrl != null)
                start.ArgumentList.Add(ServerUrl);
            start.Environment["HOME"] = Home;
            using var phone = Process.Start(start);
            var error = phone.StandardError.ReadToEndAsync();
            foreach (var action in actions.Append("quit"))
                phone.StandardInput.WriteLine(action);
            var output = phone.StandardOutput.ReadToEnd();
            phone.WaitForExit();
            Assert.True(phone.ExitCode == 0, output + error.Result);
            var after = Regex.Split(output, "^> .*\n", RegexOptions.Multiline);
            Assert.True(after.Length == actions.Length + 2, output + error.Result);
            return after.Take(actions.Length + 1).ToArray();
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "WellaZo.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
