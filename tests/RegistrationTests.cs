using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class RegistrationTests
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        // Runs the program as a user does, from a folder that holds it and the two modules, started
        // in another directory, and returns the registry once it lists that many modules (ten
        // seconds at most).
        private string[] Run(string program, int registered)
        {
            File.WriteAllText(Path.Combine(folder, "skypecontacts.ocx"), "");
            File.WriteAllText(Path.Combine(folder, "skype4com.dll"), "");
            string registry = Path.Combine(folder, "registry");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program), Path.Combine(folder, program), true);
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(folder, program));
            start.UseShellExecute = false;
            start.EnvironmentVariables["REGSVR32_REGISTRY"] = registry;
            Process.Start(start).WaitForExit();
            string[] lines = new string[0];
            for (int i = 0; i < 100 && lines.Length != registered; i++)
            {
                Thread.Sleep(100);
                lines = File.Exists(registry) ? File.ReadAllLines(registry) : lines;
            }
            return lines;
        }

        [Fact]
        public void InstallRegistersBothModules()
        {
            string[] modules = { Path.Combine(folder, "skype4com.dll"), Path.Combine(folder, "skypecontacts.ocx") };
            Assert.Equal(modules, Run("SkypeStudio.InstallUtill.exe", 2).OrderBy(line => line));
        }

        [Fact]
        public void UninstallRemovesBothRegistrations()
        {
            Assert.Equal(2, Run("SkypeStudio.InstallUtill.exe", 2).Length);
            Assert.Empty(Run("SkypeStudio.UninstallUtill.exe", 0));
        }
    }
}
