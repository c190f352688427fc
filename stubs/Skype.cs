// Stand-in for Skype4COM (SKYPE4COMLib), the COM library of the Skype client. One client per
// process, as there is one Skype per machine; its network is a folder (SKYPE_HOME, else the
// current directory): contacts.txt lists the contacts (handle, TAB, full name, TAB, status as a
// TOnlineStatus name, and optionally TAB and aliases), SendMessage appends to sent.txt, and lines
// appended to inbox.txt (handle, TAB, text) arrive as messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AxSKYPECONTACTSLib;

namespace SKYPE4COMLib
{
    public enum TUserStatus
    {
        cusUnknown = -1,
        cusOffline,
        cusOnline,
        cusAway,
        cusNotAvailable,
        cusDoNotDisturb,
        cusInvisible
    }

    public enum TOnlineStatus
    {
        olsUnknown = -1,
        olsOffline,
        olsOnline,
        olsAway,
        olsNotAvailable,
        olsDoNotDisturb
    }

    public enum TChatMessageStatus
    {
        cmsSending,
        cmsSent,
        cmsReceived,
        cmsRead
    }

    public delegate void _ISkypeEvents_MessageStatusEventHandler(ChatMessage pMessage, TChatMessageStatus Status);

    public delegate void _ISkypeEvents_UserStatusEventHandler(TUserStatus Status);

    public delegate void _ISkypeEvents_ContactsFocusedEventHandler(string Username);

    public delegate void _ISkypeEvents_ApplicationReceivingEventHandler(Application pApp, ApplicationStreamCollection pStreams);

    public class User
    {
        public string Handle { get; internal set; }

        public string FullName { get; internal set; }

        public string Aliases { get; internal set; }

        public TOnlineStatus OnlineStatus { get; internal set; }
    }

    public class UserCollection : IEnumerable
    {
        private readonly List<User> users;

        internal UserCollection(List<User> users)
        {
            this.users = users;
        }

        public int Count
        {
            get { return users.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return users.GetEnumerator();
        }
    }

    public class ChatMessage
    {
        public User Sender { get; internal set; }

        public string Body { get; internal set; }

        public TChatMessageStatus Status { get; internal set; }
    }

    public class Application
    {
    }

    public class ApplicationStreamCollection
    {
    }

    // Its static members are the Skype client, one per process: it reads its folder on a timer, on
    // the thread that made the first Skype object. ApplicationReceiving is declared only: the
    // stand-in has no application streams.
    public class Skype
    {
        private static readonly string folder = Environment.GetEnvironmentVariable("SKYPE_HOME") ?? Environment.CurrentDirectory;
        private static readonly List<Skype> skypes = new List<Skype>();
        private static readonly User currentUser = new User { Handle = Environment.UserName, FullName = "" };
        private static TUserStatus userStatus = TUserStatus.cusOnline;
        private static int inboxRead = ReadLines("inbox.txt").Length;
        private static Timer timer;
        internal static readonly List<User> contacts = new List<User>();
        internal static readonly List<AxSkypeContactList> contactLists = new List<AxSkypeContactList>();

        static Skype()
        {
            ReadContacts();
        }

        public Skype()
        {
            skypes.Add(this);
            if (timer == null)
            {
                timer = new Timer();
                timer.Interval = 500;
                timer.Tick += (sender, e) => Read();
                timer.Start();
            }
        }

        public event _ISkypeEvents_MessageStatusEventHandler MessageStatus;

        public event _ISkypeEvents_UserStatusEventHandler UserStatus;

        public event _ISkypeEvents_ContactsFocusedEventHandler ContactsFocused;

        public event _ISkypeEvents_ApplicationReceivingEventHandler ApplicationReceiving;

        public TUserStatus CurrentUserStatus
        {
            get { return userStatus; }
            set
            {
                userStatus = value;
                foreach (Skype skype in skypes)
                {
                    if (skype.UserStatus != null)
                        skype.UserStatus(value);
                }
            }
        }

        public ChatMessage SendMessage(string Username, string Text)
        {
            File.AppendAllText(Path.Combine(folder, "sent.txt"), Username + "\t" + Text.Replace("\r", "\\r").Replace("\n", "\\n") + "\n");
            ChatMessage message = new ChatMessage { Sender = currentUser, Body = Text, Status = TChatMessageStatus.cmsSent };
            RaiseMessageStatus(message);
            return message;
        }

        private static void RaiseMessageStatus(ChatMessage message)
        {
            foreach (Skype skype in skypes)
            {
                if (skype.MessageStatus != null)
                    skype.MessageStatus(message, message.Status);
            }
        }

        internal static void FocusContact(string handle)
        {
            foreach (Skype skype in skypes)
            {
                if (skype.ContactsFocused != null)
                    skype.ContactsFocused(handle);
            }
        }

        private static string[] ReadLines(string name)
        {
            string path = Path.Combine(folder, name);
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        private static void Read()
        {
            ReadContacts();
            string[] inbox = ReadLines("inbox.txt");
            for (; inboxRead < inbox.Length; inboxRead++)
            {
                string[] fields = inbox[inboxRead].Split(new[] { '\t' }, 2);
                User sender = contacts.Find(user => user.Handle == fields[0]) ?? new User { Handle = fields[0], FullName = "" };
                RaiseMessageStatus(new ChatMessage { Sender = sender, Body = fields[1], Status = TChatMessageStatus.cmsReceived });
            }
        }

        // New contacts join every contact list; one whose status changed is announced to them.
        private static void ReadContacts()
        {
            foreach (string line in ReadLines("contacts.txt"))
            {
                string[] fields = line.Split('\t');
                if (fields.Length < 3)
                    continue;
                User user = contacts.Find(contact => contact.Handle == fields[0]);
                bool added = user == null;
                if (added)
                {
                    user = new User { Handle = fields[0] };
                    contacts.Add(user);
                }
                TOnlineStatus status = (TOnlineStatus)Enum.Parse(typeof(TOnlineStatus), fields[2]);
                bool changed = user.OnlineStatus != status;
                user.FullName = fields[1];
                user.Aliases = fields.Length > 3 ? fields[3] : "";
                user.OnlineStatus = status;
                foreach (AxSkypeContactList list in contactLists.ToArray())
                {
                    if (added)
                        list.AddContact(user);
                    else if (changed)
                        list.ChangeStatus(user);
                }
            }
        }
    }
}
