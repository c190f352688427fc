// Stand-in for Skype's contact-list ActiveX control (AxSKYPECONTACTSLib): a plain list of the
// Skype client's contacts (Skype.cs), several selectable. Mono runs no ActiveX, so this is no AxHost.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SKYPE4COMLib;

namespace AxSKYPECONTACTSLib
{
    public class _DSkypeContactListEvents_SelectionChangeEvent
    {
    }

    public class _DSkypeContactListEvents_OnlineStatusChangeEvent
    {
        public User user;
        public TOnlineStatus status;

        public _DSkypeContactListEvents_OnlineStatusChangeEvent(User user, TOnlineStatus status)
        {
            this.user = user;
            this.status = status;
        }
    }

    public delegate void _DSkypeContactListEvents_SelectionChangeEventHandler(object sender, _DSkypeContactListEvents_SelectionChangeEvent e);

    public delegate void _DSkypeContactListEvents_OnlineStatusChangeEventHandler(object sender, _DSkypeContactListEvents_OnlineStatusChangeEvent e);

    public class AxSkypeContactList : ListView, ISupportInitialize
    {
        private ListViewItem focusedContact;

        public AxSkypeContactList()
        {
            View = View.List;
            HideSelection = false;
            foreach (User user in Skype.contacts)
                AddContact(user);
            Skype.contactLists.Add(this);
        }

        public event _DSkypeContactListEvents_SelectionChangeEventHandler SelectionChange;

        public event _DSkypeContactListEvents_OnlineStatusChangeEventHandler OnlineStatusChange;

        public AxHost.State OcxState { get; set; }

        public UserCollection Selection
        {
            get
            {
                List<User> users = new List<User>();
                foreach (ListViewItem item in SelectedItems)
                    users.Add((User)item.Tag);
                return new UserCollection(users);
            }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        internal void AddContact(User user)
        {
            ListViewItem item = new ListViewItem(string.IsNullOrEmpty(user.FullName) ? user.Handle : user.FullName);
            item.Tag = user;
            Items.Add(item);
        }

        internal void ChangeStatus(User user)
        {
            if (OnlineStatusChange != null)
                OnlineStatusChange(this, new _DSkypeContactListEvents_OnlineStatusChangeEvent(user, user.OnlineStatus));
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectionChange != null)
                SelectionChange(this, new _DSkypeContactListEvents_SelectionChangeEvent());
            if (FocusedItem != null && FocusedItem != focusedContact)
            {
                focusedContact = FocusedItem;
                Skype.FocusContact(((User)focusedContact.Tag).Handle);
            }
        }

        protected override void Dispose(bool disposing)
        {
            Skype.contactLists.Remove(this);
            base.Dispose(disposing);
        }
    }
}
