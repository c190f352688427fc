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

        public RegistrationTests()
        {
            File.WriteAllText(Path.Combine(folder, "skypecontacts.ocx"), "");
            File.WriteAllText(Path.Combine(folder, "skype4com.dll"), "");
        }

        private string Registry
        {
            get { return Path.Combine(folder, "registry"); }
        }

        private void Run(string program)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program));
            start.UseShellExecute = false;
            start.WorkingDirectory = folder;
            start.EnvironmentVariables["REGSVR32_REGISTRY"] = Registry;
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
            }
        }

        private string[] WaitForRegistrations(int count)
        {
            string[] lines = new string[0];
            for (int i = 0; i < 100 && lines.Length != count; i++)
            {
                Thread.Sleep(100);
                lines = File.Exists(Registry) ? File.ReadAllLines(Registry) : lines;
            }
            return lines;
        }

        [Fact]
        public void InstallRegistersBothModules()
        {
            Run("SkypeStudio.InstallUtill.exe");

            string[] expected = { Path.Combine(folder, "skype4com.dll"), Path.Combine(folder, "skypecontacts.ocx") };
            Assert.Equal(expected, WaitForRegistrations(2).OrderBy(line => line));
        }

        [Fact]
        public void UninstallRemovesBothRegistrations()
        {
            Run("SkypeStudio.InstallUtill.exe");
            Assert.Equal(2, WaitForRegistrations(2).Length);

            Run("SkypeStudio.UninstallUtill.exe");

            Assert.Empty(WaitForRegistrations(0));
        }
    }
}
