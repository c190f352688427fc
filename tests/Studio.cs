using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Valdezo.SkypeVs;
using VisualStudioStandIn;

namespace Tests
{
    /// <summary>
    /// The add-on's start, run once for the tests on one UI thread with its message loop, as the
    /// program runs it: the Skype client is one per process. Its Skype network is a new folder
    /// with two contacts, and it opens two documents.
    /// </summary>
    public class Studio
    {
        private static readonly Control ui = StartUiThread();

        public Studio()
        {
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(Folder, "contacts.txt"), "alice\tAlice Smith\tolsOnline\tali\nbob\t\tolsAway\n");
            File.WriteAllText(Path.Combine(Folder, "first.txt"), "alpha beta");
            File.WriteAllText(Path.Combine(Folder, "second.txt"), "gamma delta");
            Environment.SetEnvironmentVariable("SKYPE_HOME", Folder);
            Ide = Run(() => Valdezo.SkypeVs.Example.Program.Start(new[] { Path.Combine(Folder, "first.txt"), Path.Combine(Folder, "second.txt") }));
        }

        public string Folder { get; private set; }

        public Ide Ide { get; private set; }

        private static Control StartUiThread()
        {
            Control control = new Control();
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return control;
        }

        public static T Run<T>(Func<T> step)
        {
            return (T)ui.Invoke(step);
        }

        public static void Run(Action step)
        {
            ui.Invoke(step);
        }

        /// <summary>
        /// Waits up to ten seconds while the UI thread runs.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (Run(condition))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// Clicks View, Skype Application and returns the window that it shows.
        /// </summary>
        public Form OpenSkypeWindow()
        {
            return Run(() =>
            {
                ToolStripMenuItem view = (ToolStripMenuItem)Ide.MainWindow.MainMenuStrip.Items[0];
                view.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Skype Application").PerformClick();
                return Application.OpenForms.Cast<Form>().Single(form => form.Text == "Skype Application");
            });
        }

        public T Find<T>(string name) where T : Control
        {
            return Run(() => (T)OpenSkypeWindow().Controls.Find(name, true).Single());
        }
    }
}
