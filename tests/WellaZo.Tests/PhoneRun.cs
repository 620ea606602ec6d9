using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        static readonly string Configuration = Path.GetFileName(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));

        public string Home { get; } = Directory.CreateTempSubdirectory("wellazo-phone-").FullName;
        public string ServerUrl { get; set; }

        /// <summary>
        /// Starts the app, takes the actions and quits; returns the whole transcript.
        /// </summary>
        public string Run(params string[] actions)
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
            return output;
        }

        /// <summary>
        /// The last screen printed after the given action: alerts and device lines first, then the page.
        /// </summary>
        public static string After(string transcript, string action)
        {
            int at = transcript.LastIndexOf("> " + action + "\n");
            Assert.True(at >= 0, "no action " + action + " in\n" + transcript);
            var rest = transcript.Substring(at + action.Length + 3);
            int next = rest.IndexOf("\n> ");
            return next < 0 ? rest : rest.Substring(0, next + 1);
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
