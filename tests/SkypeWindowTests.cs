using System.Linq;
using System.Windows.Forms;
using Valdezo.SkypeVs;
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

        [Fact]
        public void ViewCommandOpensOneSkypeApplicationWindowWithTheContacts()
        {
            Form window = studio.OpenSkypeWindow();

            Assert.Same(window, studio.OpenSkypeWindow());
            Assert.Equal(1, Studio.Run(() => Application.OpenForms.Cast<Form>().Count(form => form.Text == "Skype Application")));
            Assert.True(Studio.Run(() => window.Visible && window.Controls[0] is SkypeStudioControl));
            ListView contacts = studio.Find<ListView>("axSkypeContactList1");
            Assert.Equal(new[] { "Alice Smith", "bob" }, Studio.Run(() => contacts.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray()));
        }
    }
}
