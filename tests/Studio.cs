using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VisualStudioStandIn;

namespace Tests
{
    // The add-on's start, run once for its tests as the program runs it, on one UI thread that runs
    // each test: the Skype client is one per process. Its Skype network is a new folder with two
    // contacts, and it opens two documents.
    public class Studio
    {
        private static readonly Control ui = StartUiThread();

        public Studio()
        {
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            WriteContacts("alice\tAlice Smith\tolsOnline\tali\nbob\t\tolsAway\n");
            File.WriteAllText(Path.Combine(Folder, "first.txt"), "alpha beta");
            File.WriteAllText(Path.Combine(Folder, "second.txt"), "gamma delta");
            Environment.SetEnvironmentVariable("SKYPE_HOME", Folder);
            Run(() =>
            {
                Ide = Valdezo.SkypeVs.Example.Program.Start(new[] { Path.Combine(Folder, "first.txt"), Path.Combine(Folder, "second.txt") });
                Ide.MainWindow.Show();
            });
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

        public static void Run(Action test)
        {
            ui.Invoke(test);
        }

        // Runs the UI thread's messages until the condition holds, ten seconds at most.
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return condition();
        }

        // Clicks View, Skype Application and returns the window that it shows.
        public Form OpenSkypeWindow()
        {
            ToolStripMenuItem view = (ToolStripMenuItem)Ide.MainWindow.MainMenuStrip.Items[0];
            view.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Skype Application").PerformClick();
            return Application.OpenForms.Cast<Form>().Single(form => form.Text == "Skype Application");
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)OpenSkypeWindow().Controls.Find(name, true).Single();
        }

        // Selects the contacts as clicks would, the last one getting the focus.
        public void SelectContacts(params int[] indexes)
        {
            ListView contacts = Find<ListView>("axSkypeContactList1");
            contacts.SelectedItems.Clear();
            foreach (int index in indexes)
            {
                contacts.Items[index].Focused = true;
                contacts.Items[index].Selected = true;
            }
        }

        // Replaces contacts.txt at once, so that the Skype client never reads half of it.
        public void WriteContacts(string text)
        {
            string path = Path.Combine(Folder, "contacts.txt");
            File.WriteAllText(path + ".new", text);
            File.Delete(path);
            File.Move(path + ".new", path);
        }

        public string[] Sent()
        {
            string path = Path.Combine(Folder, "sent.txt");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        // Raises an input event (OnKeyUp, OnMouseUp) as the user's key or mouse would.
        public static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }
    }
}
