using System;
using System.IO;
using System.Linq;
using Android.App;
using JaldaVex.Droid;
using JaldaVex.Example;
using Xunit;

namespace JaldaVex.Tests
{
    // The app as Android starts it (MainApplication, then MainActivity), against one backend replacement
    // for the whole run, with its own settings file; driven with the example's commands.
    public sealed class Phone : IDisposable
    {
        static readonly Lazy<string> backend = new Lazy<string>(() =>
            JaldaVex.Backend.Program.Start("http://127.0.0.1:0").Urls.First() + "/api/WebServices");

        public readonly string Settings;

        public Phone(string settings = null)
        {
            Settings = settings ?? Path.Combine(Path.GetTempPath(), "jaldavex-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("JALDAVEX_SETTINGS", Settings);
            Environment.SetEnvironmentVariable("JALDAVEX_BASE_URL", backend.Value);
            AndroidHost.Launch<MainApplication, MainActivity>();
        }

        public string Screen => JaldaVex.Example.Screen.Render();

        // Carries out the commands in turn; each must succeed.
        public Phone Do(params string[] commands)
        {
            foreach (var command in commands)
                Assert.Null(JaldaVex.Example.Screen.Command(command));
            return this;
        }

        // Waits until the screen shows the text.
        public Phone Sees(string text, int seconds = 10)
        {
            if (!AndroidHost.WaitUntil(() => JaldaVex.Example.Screen.Render().Contains(text), TimeSpan.FromSeconds(seconds)))
                Assert.Fail("not shown: " + text + "\n" + Screen);
            return this;
        }

        public void Dispose()
        {
            AndroidHost.Shutdown();
        }
    }
}
