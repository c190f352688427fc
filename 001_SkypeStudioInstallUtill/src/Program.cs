using System;
using System.Diagnostics;
using System.Threading;

namespace SkypeStudio.InstallUtill
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string regsvr32ExecutablePath = string.Format("{0}\\regsvr32.exe", Environment.SystemDirectory);
                ProcessStartInfo skypeControlRegisterInfo = new ProcessStartInfo(regsvr32ExecutablePath, "/s skypecontacts.ocx");
                skypeControlRegisterInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                Process.Start(skypeControlRegisterInfo);
                Thread.Sleep(100);
                ProcessStartInfo skype4ComRegisterInfo = new ProcessStartInfo(regsvr32ExecutablePath, "/s skype4com.dll");
                skype4ComRegisterInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                Process.Start(skype4ComRegisterInfo);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
            }
        }
    }
}
