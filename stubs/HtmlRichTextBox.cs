// Stand-in for HtmlRichText.HtmlRichTextBox, a third-party RichTextBox that shows simple HTML:
// text between <b> and </b> in bold, other tags dropped, entities decoded, line breaks kept.
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace HtmlRichText
{
    public class HtmlRichTextBox : RichTextBox
    {
        public void AddHTML(string html)
        {
            bool bold = false;
            foreach (string part in Regex.Split(html, "(<[^>]*>)"))
            {
                if (part.StartsWith("<"))
                {
                    string tag = part.ToLowerInvariant();
                    if (tag == "<b>")
                        bold = true;
                    else if (tag == "</b>")
                        bold = false;
                }
                else if (part.Length > 0)
                {
                    int start = TextLength;
                    AppendText(WebUtility.HtmlDecode(part));
                    Select(start, TextLength - start);
                    SelectionFont = new Font(Font, bold ? FontStyle.Bold : FontStyle.Regular);
                }
            }
            Select(TextLength, 0);
        }
    }
}
