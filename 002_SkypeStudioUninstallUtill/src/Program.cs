/*
 * Unregisters two COM components in the program's folder by running the system regsvr32 with /u on
 * each, one after the other.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace SkypeStudio.UninstallUtill
{
	internal class Program
	{
		private static void Main(string[] args)
		{
			// regsvr32 is taken from the system directory rather than looked up on PATH.
			string regsvr32ExecutablePath = string.Format("{0}\\regsvr32.exe", Environment.SystemDirectory);
			ProcessStartInfo skypeControlUnregisterInfo = new ProcessStartInfo(regsvr32ExecutablePath, "/u skypecontacts.ocx");
			// Bare file names resolve against this directory: the program's own folder, which holds them.
			skypeControlUnregisterInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			Process.Start(skypeControlUnregisterInfo);
			// Process.Start does not wait, so this 100 ms pause only spaces the two launches and
			// does not wait for the first to finish.
			Thread.Sleep(100);
			ProcessStartInfo skype4ComUnregisterInfo = new ProcessStartInfo(regsvr32ExecutablePath, "/u skype4com.dll");
			skype4ComUnregisterInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			// Main returns without waiting for either regsvr32 or checking its exit code.
			Process.Start(skype4ComUnregisterInfo);
		}
	}
}
