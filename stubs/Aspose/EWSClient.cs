// Stand-in for the Exchange / Office 365 server behind Aspose.Email's EWS client. It connects
// nowhere: each user's mailbox is a local store, the PST stand-in's file <user>.pst, in the folder
// named by EWS_STANDIN_STORE (the temporary folder when unset). Folder URIs are the store's ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeFolderInfo
    {
        internal ExchangeFolderInfo(FolderInfo folder) => Uri = folder.Id.ToString();

        public string Uri { get; }
    }

    public class ExchangeMailboxInfo
    {
        internal ExchangeMailboxInfo(string rootUri) => RootUri = rootUri;

        public string RootUri { get; }
    }

    public class ExchangeMessageInfo
    {
        internal ExchangeMessageInfo(string messageId) => MessageId = messageId;

        public string MessageId { get; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient : IDisposable
    {
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeFolderInfo GetFolderInfo(string folderUri);
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);
        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo);
        string AppendMessage(string folderUri, MailMessage message);
        IList<ExchangeMessageInfo> ListMessages(string folderUri);
    }

    public static class EWSClient
    {
        /// <summary>
        /// The mailbox URI and password are ignored and nothing is contacted, whereas Aspose's
        /// client logs on to the server at that URI with these credentials.
        /// </summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password) => new LocalMailbox(username);

        class LocalMailbox : IEWSClient
        {
            readonly PersonalStorage store;

            internal LocalMailbox(string username)
            {
                string folder = Environment.GetEnvironmentVariable("EWS_STANDIN_STORE") ?? Path.GetTempPath();
                string path = Path.Combine(folder, username + ".pst");
                store = File.Exists(path) ? PersonalStorage.FromFile(path) : PersonalStorage.Create(path, FileFormatVersion.Unicode);
            }

            FolderInfo Folder(string uri) => store.FindFolder(int.Parse(uri));

            public ExchangeMailboxInfo GetMailboxInfo() => new ExchangeMailboxInfo(store.RootFolder.Id.ToString());

            public ExchangeFolderInfo GetFolderInfo(string folderUri) => new ExchangeFolderInfo(Folder(folderUri));

            public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName) => new ExchangeFolderInfo(Folder(parentFolderUri).AddSubFolder(folderName));

            public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo)
            {
                FolderInfo found = Folder(parentFolderUri).GetSubFolder(folderName);
                folderInfo = found == null ? null : new ExchangeFolderInfo(found);
                return found != null;
            }

            public string AppendMessage(string folderUri, MailMessage message) => Folder(folderUri).AddMessage(new MapiMessage(message.Mime));

            public IList<ExchangeMessageInfo> ListMessages(string folderUri) =>
                Folder(folderUri).GetContents().Select(m => new ExchangeMessageInfo(store.ExtractMessage(m).ToMailMessage(null).MessageId)).ToList();

            public void Dispose() => store.Dispose();
        }
    }
}
