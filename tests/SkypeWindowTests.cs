using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using SKYPE4COMLib;
using Valdezo.SkypeVs;
using VisualStudioStandIn;
using Xunit;

namespace Tests
{
    public class SkypeWindowTests : IClassFixture<Studio>
    {
        private readonly Studio studio;

        public SkypeWindowTests(Studio studio)
        {
            this.studio = studio;
        }

        private string Inbox
        {
            get { return Path.Combine(studio.Folder, "inbox.txt"); }
        }

        [Fact]
        public void ViewCommandOpensOneSkypeApplicationWindowWithTheContacts()
        {
            Studio.Run(() =>
            {
                Form window = studio.OpenSkypeWindow();

                Assert.Same(window, studio.OpenSkypeWindow());
                Assert.True(window.Visible);
                Assert.IsType<SkypeStudioControl>(window.Controls[0]);
                ListView contacts = studio.Find<ListView>("axSkypeContactList1");
                Assert.Equal(new[] { "Alice Smith", "bob" }, contacts.Items.Cast<ListViewItem>().Select(item => item.Text));
            });
        }

        [Fact]
        public void TypedTextGoesToEachSelectedContact()
        {
            Studio.Run(() =>
            {
                TextBox box = studio.Find<TextBox>("txtSendText");
                Button send = studio.Find<Button>("btnSend");
                int sent = studio.Sent().Length;
                studio.SelectContacts(0, 1);
                Assert.False(send.Enabled);

                box.Text = "hello";
                send.PerformClick();
                Assert.Equal(new[] { "alice\thello", "bob\thello" }, studio.Sent().Skip(sent));
                Assert.Equal("", box.Text);

                box.Text = "line\r\n";
                Studio.Raise(box, "OnKeyUp", new KeyEventArgs(Keys.Enter | Keys.Shift));
                Assert.Equal(sent + 2, studio.Sent().Length);
                Studio.Raise(box, "OnKeyUp", new KeyEventArgs(Keys.Enter));
                Assert.Equal(new[] { "alice\tline\\r\\n", "bob\tline\\r\\n" }, studio.Sent().Skip(sent + 2));

                studio.SelectContacts();
                box.Text = "lost";
                send.PerformClick();
                Assert.Equal(sent + 4, studio.Sent().Length);
                Assert.Equal("", box.Text);
            });
        }

        [Fact]
        public void ReceivedMessagesShowWithTheSenderInBold()
        {
            Studio.Run(() =>
            {
                RichTextBox messages = studio.Find<RichTextBox>("htmlRichTextBox1");
                int start = messages.TextLength;

                File.AppendAllText(Inbox, "alice\thi <i>there</i> &amp;\n<b>zed\tyo\n");

                string expected = "Alice Smith : \nhi <i>there</i> &amp;\n\n<b>zed : \nyo\n\n";
                Assert.True(Studio.WaitFor(() => messages.TextLength >= start + expected.Length));
                Assert.Equal(expected, messages.Text.Substring(start));
                messages.Select(start, 1);
                Assert.True(messages.SelectionFont.Bold);
                messages.Select(start + 15, 1);
                Assert.False(messages.SelectionFont.Bold);

                studio.SelectContacts(0);
                studio.Find<TextBox>("txtSendText").Text = "mine";
                studio.Find<Button>("btnSend").PerformClick();
                Assert.Equal(start + expected.Length, messages.TextLength);
            });
        }

        [Fact]
        public void ContactStatusChangeShowsAliasesAndStatus()
        {
            Studio.Run(() =>
            {
                studio.OpenSkypeWindow();
                string[] texts = null;
                Timer closer = new Timer();
                closer.Tick += (sender, e) =>
                {
                    Form box = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name.Contains("MessageBox"));
                    if (box != null)
                    {
                        texts = box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(field => field.GetValue(box) as string).ToArray();
                        box.Close();
                    }
                };
                closer.Start();

                studio.WriteContacts("alice\tAlice Smith\tolsOnline\tali\nbob\t\tolsOnline\tbobby\n");
                Assert.True(Studio.WaitFor(() => texts != null));
                Assert.Contains("bobby olsOnline", texts);

                texts = null;
                studio.WriteContacts("alice\tAlice Smith\tolsOnline\tali\nbob\t\tolsAway\n");
                Assert.True(Studio.WaitFor(() => texts != null));
                Assert.Contains(" olsAway", texts);
                closer.Dispose();
            });
        }

        [Fact]
        public void UserStatusAndContactFocusAreWrittenToTheGeneralPane()
        {
            Studio.Run(() =>
            {
                studio.OpenSkypeWindow();
                OutputWindow output = (OutputWindow)studio.Ide.GetService(typeof(SVsOutputWindow));
                int start = output.Text.Length;

                new Skype().CurrentUserStatus = TUserStatus.cusAway;
                studio.SelectContacts(0);
                studio.SelectContacts(1);

                Assert.StartsWith("skype_UserStatusskype_ContactsFocused", output.Text.Substring(start));
            });
        }

        [Fact]
        public void ReceiveMessageTextIsTheNameTheBodyAndANewline()
        {
            Studio.Run(() =>
            {
                ChatMessage received = null;
                new Skype().MessageStatus += (message, status) => received = message;

                File.AppendAllText(Inbox, "alice\thowdy\n");

                Assert.True(Studio.WaitFor(() => received != null));
                Assert.Equal("Alice Smith : howdy\n", new ReceiveMessage(received).ToString());
            });
        }

        // A command filter of the test's own: counts the commands that reach it and passes them on.
        private class CommandProbe : IOleCommandTarget
        {
            public IOleCommandTarget Next;
            public int Commands;

            public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
            {
                Commands++;
                return Next.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            }

            public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
            {
                Commands++;
                return Next.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
            }
        }

        private static void SelectWithMouse(TextBox editor, int start, int length)
        {
            editor.Select(start, length);
            Studio.Raise(editor, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        [Fact]
        public void SelectedEditorTextGoesToEachSelectedContact()
        {
            Studio.Run(() =>
            {
                IOleCommandTarget control = (IOleCommandTarget)studio.OpenSkypeWindow().Controls[0];
                ToolStripItem sendSelection = studio.Find<ToolStrip>("toolStrip1").Items[0];
                int sent = studio.Sent().Length;
                TabControl documents = (TabControl)studio.Ide.MainWindow.Controls[0];
                TextBox first = (TextBox)documents.TabPages[0].Controls[0];
                TextBox second = (TextBox)documents.TabPages[1].Controls[0];
                IntPtr codeWindow;
                Guid codeWindowGuid = typeof(IVsCodeWindow).GUID;
                ((IVsWindowFrame)documents.TabPages[0].Tag).QueryViewInterface(ref codeWindowGuid, out codeWindow);
                IVsTextView firstView;
                ((IVsCodeWindow)Marshal.GetObjectForIUnknown(codeWindow)).GetPrimaryView(out firstView);
                CommandProbe probe = new CommandProbe();
                firstView.AddCommandFilter(probe, out probe.Next);

                documents.SelectedIndex = 1;
                documents.SelectedIndex = 0;
                studio.SelectContacts(0, 1);
                SelectWithMouse(first, 0, 0);
                Assert.False(sendSelection.Enabled);
                SelectWithMouse(first, 0, 5);
                Assert.True(sendSelection.Enabled);
                sendSelection.PerformClick();
                Assert.Equal(new[] { "alice\talpha", "bob\talpha" }, studio.Sent().Skip(sent));
                studio.SelectContacts();
                Assert.False(sendSelection.Enabled);

                OLECMD[] commands = new OLECMD[1];
                Guid group = VSConstants.VSStd2K;
                Assert.Equal(VSConstants.S_OK, control.QueryStatus(ref group, 1, commands, IntPtr.Zero));
                Assert.NotEqual(0u, commands[0].cmdf);
                Assert.Equal(3, probe.Commands);

                documents.SelectedIndex = 1;
                studio.SelectContacts(1);
                SelectWithMouse(second, 6, 5);
                SelectWithMouse(first, 6, 4);
                Assert.Equal(4, probe.Commands);
                sendSelection.PerformClick();
                Assert.Equal(new[] { "bob\tdelta" }, studio.Sent().Skip(sent + 2));
            });
        }
    }
}
