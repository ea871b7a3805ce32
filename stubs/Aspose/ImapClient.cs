// Stand-in for Aspose.Email's IMAP client: a working client that hands on to MailKit.
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;

namespace Aspose.Email.Clients
{
    /// <summary>The IMAP work both IMAP stand-ins share, over one MailKit session.</summary>
    internal static class ImapSession
    {
        // Port 993, or SSL asked for, means TLS from the start; else STARTTLS where offered.
        internal static void Connect(MailKit.Net.Imap.ImapClient session, string host, int port, bool ssl)
        {
            session.Connect(host, port, ssl || port == 993 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
        }

        // Like the server's own CREATE through MailKit: the parent of a nested name must exist.
        internal static void CreateFolder(MailKit.Net.Imap.ImapClient session, string path)
        {
            char separator = session.PersonalNamespaces[0].DirectorySeparator;
            int cut = path.LastIndexOf(separator);
            IMailFolder parent = cut < 0 ? session.GetFolder(session.PersonalNamespaces[0]) : session.GetFolder(path.Substring(0, cut));
            parent.Create(path.Substring(cut + 1), true);
        }

        internal static void Append(MailKit.Net.Imap.ImapClient session, string folder, MimeMessage message)
        {
            session.GetFolder(folder).Append(message);
        }
    }
}

namespace Aspose.Email.Clients.Imap
{
    /// <summary>The program only asks for it, as a login check.</summary>
    public class ImapFolderInfo
    {
        internal ImapFolderInfo()
        {
        }
    }

    public class ImapMessageInfo
    {
        internal ImapMessageInfo(string messageId) => MessageId = messageId;

        public string MessageId { get; }
    }

    /// <summary>Connects and logs in on first use, as the real client does.</summary>
    public class ImapClient : IDisposable
    {
        readonly string host, username, password;
        readonly int port;
        MailKit.Net.Imap.ImapClient session;

        public ImapClient(string host, int port, string username, string password)
        {
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        public int Timeout { get; set; } = 100000;

        public int ConnectionTimeout { get; set; } = 100000;

        MailKit.Net.Imap.ImapClient Session
        {
            get
            {
                if (session == null)
                {
                    // Kept from the start, so that Dispose closes a connection whose login failed.
                    session = new MailKit.Net.Imap.ImapClient { Timeout = Math.Min(Timeout, ConnectionTimeout) };
                    ImapSession.Connect(session, host, port, false);
                    session.Authenticate(username, password);
                    session.Timeout = Timeout;
                }
                return session;
            }
        }

        public ImapFolderInfo GetFolderInfo(string folderName)
        {
            Session.GetFolder(folderName);
            return new ImapFolderInfo();
        }

        public bool ExistFolder(string folderName)
        {
            try
            {
                Session.GetFolder(folderName);
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        public void CreateFolder(string folderName) => ImapSession.CreateFolder(Session, folderName);

        public void AppendMessage(string folderName, MailMessage message) => ImapSession.Append(Session, folderName, message.Mime);

        public IList<ImapMessageInfo> ListMessages(string folderName)
        {
            IMailFolder folder = Session.GetFolder(folderName);
            folder.Open(FolderAccess.ReadOnly);
            var list = folder.Fetch(0, -1, MessageSummaryItems.Envelope).Select(m => new ImapMessageInfo(m.Envelope.MessageId)).ToList();
            folder.Close();
            return list;
        }

        public void Dispose()
        {
            if (session != null && session.IsConnected)
                session.Disconnect(true);
            session?.Dispose();
        }
    }
}
