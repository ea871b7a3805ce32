using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Pst;
using MailKit;
using Xunit;

namespace Tests
{
    /// <summary>Against the tests' Dovecot (tests/dovecot.sh) on 127.0.0.1:10143.</summary>
    public class ImapTests
    {
        const string Server = "127.0.0.1";
        const int Port = 10143;

        static Window Migrate(string user, string password, bool chilkat = false, int clicks = 1)
        {
            var w = new Window();
            Pst.Make(w.Folder, "a");
            Pst.Make(w.Folder, "b");
            w.Call("ListSourceFiles", w.Folder);
            w.Type(27);
            w.Get<TextBox>("cfceabc4b3c4c91722ab84be169ccd6ec").Text = Server;
            w.Get<TextBox>("cb1a04272f1b1607ce15d7a473c004e8a").Text = Port.ToString();
            w.Get<TextBox>("c413d601d3ada40c783e4dc6dfd452918").Text = user;
            w.Get<TextBox>("ccffcacda766f3d7f970ac9650c58c68e").Text = password;
            w.Get<CheckBox>("cc17ca872ae6accbe51941a2160b82d18").Checked = chilkat;
            for (int click = 0; click < clicks; click++)
                w.Click("c55b8158879bcf41c0b65487ff3dca9b5");
            w.WaitFor(() => w.Messages.Count > 0 && !w.Get<System.ComponentModel.BackgroundWorker>("MigrationWorker").IsBusy);
            return w;
        }

        /// <summary>Each folder under root as "path: message count".</summary>
        static List<string> Mailbox(string user, string root)
        {
            using (var client = new MailKit.Net.Imap.ImapClient())
            {
                client.Connect(Server, Port, MailKit.Security.SecureSocketOptions.None);
                client.Authenticate(user, user + "-secret");
                var lines = new List<string>();
                void Walk(IMailFolder parent)
                {
                    foreach (IMailFolder folder in parent.GetSubfolders())
                    {
                        folder.Open(FolderAccess.ReadOnly);
                        lines.Add(folder.FullName + ": " + folder.Count);
                        Walk(folder);
                    }
                }
                Walk(client.GetFolder(root));
                return lines.OrderBy(l => l, StringComparer.Ordinal).ToList();
            }
        }

        static List<string> Expected(string root, params string[] sources) =>
            sources.SelectMany(s => new[] { s + ": 0", s + "/Calendar: 1", s + "/Inbox: 3", s + "/Inbox/Sub: 2" }).Select(l => root + "/" + l).OrderBy(l => l, StringComparer.Ordinal).ToList();

        [Fact]
        public void MigratesEveryCheckedPstIntoTheMailbox()
        {
            using (var w = Migrate("alice", "alice-secret"))
            {
                string destination = w.Get<TextBox>("txtFile").Text;
                w.WaitFor(() => w.Said("successfully uploaded"));
                Assert.Contains(destination, w.Messages.Last());
                Assert.Equal(Expected(destination, "a", "b"), Mailbox("alice", destination));
                w.WaitFor(() => w.Get<Button>("c55b8158879bcf41c0b65487ff3dca9b5").Enabled && !w.Get<Button>("c8d45a284c7ce0496e968c2e3b516fe3b").Enabled);
            }
        }

        [Fact]
        public void AWrongPasswordOrAnEmptyFieldEndsBeforeAnyCopy()
        {
            // The second click comes while the account check runs: it starts nothing, and throws nothing.
            using (var w = Migrate("bob", "wrong", clicks: 2))
            {
                Assert.Contains("invalid server name", Assert.Single(w.Messages));
                Assert.True(w.Get<Button>("c55b8158879bcf41c0b65487ff3dca9b5").Enabled && w.Get<TextBox>("c413d601d3ada40c783e4dc6dfd452918").Enabled);
                Assert.Empty(Mailbox("bob", "INBOX"));
                Assert.Throws<FolderNotFoundException>(() => Mailbox("bob", w.Get<TextBox>("txtFile").Text));
            }
            using (var w = Migrate("bob", " "))
                Assert.Contains("requires the Microsoft 365 username", Assert.Single(w.Messages));
        }

        [Fact]
        public void ChilkatStopsAtItsLicenceCheck()
        {
            using (var w = Migrate("bob", "bob-secret", chilkat: true))
                Assert.Equal("Chilkart IMAP not recognizing blank mail check", Assert.Single(w.Messages));
        }

        [Fact]
        public void CopiesAPstThroughAChilkatSession()
        {
            using (var w = new Window())
            using (var source = PersonalStorage.FromFile(Pst.Make(w.Folder, "a")))
            {
                var imap = new Chilkat.Imap { Port = Port };
                Assert.True(imap.Connect(Server) && imap.Login("alice", "alice-secret") && imap.CreateMailbox("Chilkat/a") == false && imap.CreateMailbox("Chilkat"));
                w.Set("c4532fa0894906fe511e27c8d9490f78e", imap);
                w.Call("loadIMAPFolders", "Chilkat");
                Assert.True(imap.CreateMailbox("Chilkat/a"));
                w.Call("ReadFolderStructure", 21, source.RootFolder, source, null, "Chilkat/a", "a.pst", "", null, null, null, null, imap);
                Assert.Equal(Expected("Chilkat", "a"), Mailbox("alice", "Chilkat"));
            }
        }

        [Fact]
        public void TheSecondRunSkipsWhatIsAlreadyUploaded()
        {
            using (var w = new Window())
            using (var source = PersonalStorage.FromFile(Pst.Make(w.Folder, "a")))
            using (var client = new ImapClient(Server, Port, "bob", "bob-secret"))
            {
                client.CreateFolder("Again");
                w.Call("ReadFolderStructure", 21, source.RootFolder, source, null, "Again", "a.pst", "", null, client, null, null, null);
                Assert.False(w.Get<bool>("c2108f4bd3b70abe5c7a26c262d24351c"));
                w.Set("c71c8ea0c93e6e43edfc2900a55b39d3c", true);
                w.Call("ReadFolderStructure", 21, source.RootFolder, source, null, "Again", "a.pst", "", null, client, null, null, null);
                Assert.True(w.Get<bool>("c2108f4bd3b70abe5c7a26c262d24351c"));
                Assert.Equal(new[] { "Again/Calendar: 1", "Again/Inbox/Sub: 2", "Again/Inbox: 3" }, Mailbox("bob", "Again"));
            }
        }
    }
}
