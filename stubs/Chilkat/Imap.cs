// Stand-in for Chilkat's IMAP component: a working client that hands on to MailKit. Its licence
// check, UnlockComponent, always refuses: no key is made for it here.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Clients;
using MailKit;
using MailKit.Search;
using MimeKit;

namespace Chilkat
{
    public class Imap
    {
        readonly MailKit.Net.Imap.ImapClient session = new MailKit.Net.Imap.ImapClient();
        IMailFolder selected;

        public bool Ssl { get; set; }

        public int Port { get; set; } = 143;

        public bool UnlockComponent(string unlockCode) => false;

        public bool Connect(string hostname) => Try(() => ImapSession.Connect(session, hostname, Port, Ssl));

        public bool Login(string login, string password) => Try(() => session.Authenticate(login, password));

        public bool Disconnect() => Try(() => session.Disconnect(true));

        public bool CreateMailbox(string mailbox) => Try(() => ImapSession.CreateFolder(session, mailbox));

        /// <summary>
        /// The wildcard argument is ignored: only the direct subfolders of the reference, or of the
        /// first personal namespace when it is empty, are listed, whereas Chilkat matches the
        /// pattern as an IMAP LIST does.
        /// </summary>
        public Mailboxes ListMailboxes(string reference, string wildcardedMailbox)
        {
            IMailFolder folder = reference == "" ? session.GetFolder(session.PersonalNamespaces[0]) : session.GetFolder(reference);
            return new Mailboxes(folder.GetSubfolders(false).Select(f => f.FullName).ToArray());
        }

        public bool AppendMime(string mailbox, string mimeText) =>
            Try(() => ImapSession.Append(session, mailbox, MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mimeText)))));

        public bool SelectMailbox(string mailbox) => Try(() => { selected = session.GetFolder(mailbox); selected.Open(FolderAccess.ReadWrite); });

        /// <summary>Searches the selected mailbox with "HEADER name value".</summary>
        public MessageSet Search(string criteria, bool bUid)
        {
            string[] words = criteria.Split(new[] { ' ' }, 3);
            return new MessageSet(selected.Search(SearchQuery.HeaderContains(words[1], words[2])).Count);
        }

        static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    public class Mailboxes
    {
        readonly string[] names;

        internal Mailboxes(string[] names) => this.names = names;

        public int Count => names.Length;
    }

    public class MessageSet
    {
        internal MessageSet(int count) => Count = count;

        public int Count { get; }
    }
}
