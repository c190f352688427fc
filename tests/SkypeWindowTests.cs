using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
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
    }
}
