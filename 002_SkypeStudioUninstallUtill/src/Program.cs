using System;
using System.Diagnostics;
using System.Threading;

namespace SkypeStudio.UninstallUtill
{
	internal class Program
	{
		private static void Main(string[] args)
		{
			string path = string.Format("{0}\\regsvr32.exe", Environment.SystemDirectory);
			ProcessStartInfo processStartInfo = new ProcessStartInfo(path, "/u skypecontacts.ocx");
			// Bare file names resolve against this directory: the program's own folder, which holds them.
			processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			Process.Start(processStartInfo);
			// Fixed 100 ms pause only staggers the two launches; the first unregister may still be
			// running, since Process.Start never waits for exit.
			Thread.Sleep(100);
			ProcessStartInfo processStartInfo2 = new ProcessStartInfo(path, "/u skype4com.dll");
			processStartInfo2.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			Process.Start(processStartInfo2);
		}
	}
}
