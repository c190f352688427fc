/*
 * Wraps a Skype chat message; ToString gives the sender's full name, a colon and the body, ending
 * in a newline.
 */
namespace Valdezo.SkypeVs
{
    public class ReceiveMessage
    {
        private SKYPE4COMLib.ChatMessage m_ChatMessage;

        public ReceiveMessage(SKYPE4COMLib.ChatMessage msg)
        {
            m_ChatMessage = msg;
        }

        public SKYPE4COMLib.ChatMessage Message
        {
            get { return m_ChatMessage; }
        }

        public override string ToString()
        {
            return string.Format("{0} : {1}\n", m_ChatMessage.Sender.FullName, m_ChatMessage.Body);
        }
    }
}
