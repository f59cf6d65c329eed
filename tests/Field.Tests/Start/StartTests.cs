using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Field.Tests.Start
{
    public class StartTests
    {
        /// <summary>
        /// The start as Android runs it (stubs/AndroidHost: MainActivity.OnCreate → FieldMainActivity → new App),
        /// for a user who never logged in on this machine: the app shows the login page.
        /// </summary>
        [Fact]
        public async Task FirstStartShowsTheLoginPage()
        {
            // The host is built beside this test project: bin/<configuration>/<framework> of its own project folder.
            var build = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var tail = Path.Combine(build.Parent.Parent.Name, build.Parent.Name, build.Name);
            var project = build.Parent.Parent.Parent.FullName;
            var host = new[]
            {
                Path.Combine(project, "..", "AndroidHost", tail, "AndroidHost.dll"),
                Path.Combine(project, "..", "..", "stubs", "AndroidHost", tail, "AndroidHost.dll"),
            }.First(File.Exists);

            var home = Directory.CreateTempSubdirectory("field-start").FullName;
            var start = new ProcessStartInfo("dotnet", $"\"{host}\"") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.Environment["HOME"] = home;
            start.Environment.Remove("XDG_DATA_HOME");
            start.Environment.Remove("XDG_CONFIG_HOME");
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            var output = await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync(new CancellationTokenSource(120000).Token);

            Assert.True(process.ExitCode == 0, output + await error);
            Assert.Contains("Common.Controls.ExtendedNavigationPage shows Common.Views.LoginPage", output);
        }
    }
}
