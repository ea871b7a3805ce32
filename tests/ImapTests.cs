/*
 * Runs the IMAP migration against a local Dovecot and reads the mailbox back with MailKit to check
 * the folders made and the message count in each. Migrate drives the window with conversion type
 * 27. The last two tests call ReadFolderStructure directly, with type 21 and a destination mailbox
 * name, passing either a Chilkat session or an Aspose.Email ImapClient.
 */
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
            w.Get<TextBox>("txtServer").Text = Server;
            w.Get<TextBox>("txtPort").Text = Port.ToString();
            w.Get<TextBox>("txtUserName").Text = user;
            w.Get<TextBox>("txtPassword").Text = password;
            w.Get<CheckBox>("chxChilkat").Checked = chilkat;
            for (int click = 0; click < clicks; click++)
                w.Click("btnMigrate");
            // Waits for a box and for the worker to finish, so the mailbox is read only after the
            // run.
            w.WaitFor(() => w.Messages.Count > 0 && !w.Get<System.ComponentModel.BackgroundWorker>("MigrationWorker").IsBusy);
            return w;
        }

        /// <summary>Each folder under root as "path: message count".</summary>
        static List<string> Mailbox(string user, string root)
        {
            using (var client = new MailKit.Net.Imap.ImapClient())
            {
                client.Connect(Server, Port, MailKit.Security.SecureSocketOptions.None);
                // Plain connection on the test port; every test account's password is its name
                // followed by "-secret".
                client.Authenticate(user, user + "-secret");
                var lines = new List<string>();
                void Walk(IMailFolder parent)
                {
                    foreach (IMailFolder folder in parent.GetSubfolders())
                    {
                        // Count is filled in only once the folder is opened; read-only access
                        // leaves the messages as they are.
                        folder.Open(FolderAccess.ReadOnly);
                        lines.Add(folder.FullName + ": " + folder.Count);
                        Walk(folder);
                    }
                }
                Walk(client.GetFolder(root));
                // Sorted ordinally so the result does not depend on the server's listing order.
                return lines.OrderBy(l => l, StringComparer.Ordinal).ToList();
            }
        }

        /// <summary>
        /// There are four lines per source: the source folder itself with no messages, then
        /// Calendar 1, Inbox 3 and Inbox/Sub 2. Sorted ordinally, '/' comes before ':', so for root
        /// Chilkat and source a the order is Chilkat/a/Calendar: 1, Chilkat/a/Inbox/Sub: 2,
        /// Chilkat/a/Inbox: 3, Chilkat/a: 0.
        /// </summary>
        static List<string> Expected(string root, params string[] sources) =>
            sources.SelectMany(s => new[] { s + ": 0", s + "/Calendar: 1", s + "/Inbox: 3", s + "/Inbox/Sub: 2" }).Select(l => root + "/" + l).OrderBy(l => l, StringComparer.Ordinal).ToList();

        [Fact]
        public void MigratesEveryCheckedPstIntoTheMailbox()
        {
            using (var w = Migrate("alice", "alice-secret"))
            {
                // The destination is whatever the window put in txtFile; the test does not set it.
                string destination = w.Get<TextBox>("txtFile").Text;
                w.WaitFor(() => w.Said("successfully uploaded"));
                Assert.Contains(destination, w.Messages.Last());
                Assert.Equal(Expected(destination, "a", "b"), Mailbox("alice", destination));
                // Waits until the run has put the buttons back: Migrate enabled, Stop disabled.
                w.WaitFor(() => w.Get<Button>("btnMigrate").Enabled && !w.Get<Button>("btnStop").Enabled);
            }
        }

        [Fact]
        public void AWrongPasswordOrAnEmptyFieldEndsBeforeAnyCopy()
        {
            // The second click comes while the account check runs: it starts nothing, and throws nothing.
            using (var w = Migrate("bob", "wrong", clicks: 2))
            {
                // There is one box for two clicks: the second click added none.
                Assert.Contains("invalid server name", Assert.Single(w.Messages));
                Assert.True(w.Get<Button>("btnMigrate").Enabled && w.Get<TextBox>("txtUserName").Enabled);
                // Mailbox lists subfolders, so this checks that nothing was made under INBOX and
                // that the destination folder does not exist.
                Assert.Empty(Mailbox("bob", "INBOX"));
                Assert.Throws<FolderNotFoundException>(() => Mailbox("bob", w.Get<TextBox>("txtFile").Text));
            }
            // A password of one space must be refused like an empty one.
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
                // Creating Chilkat/a must fail while its parent is missing, and creating Chilkat
                // must then succeed; Try turns any failure into false.
                Assert.True(imap.Connect(Server) && imap.Login("alice", "alice-secret") && imap.CreateMailbox("Chilkat/a") == false && imap.CreateMailbox("Chilkat"));
                w.Set("chilkatSession", imap);
                w.Call("loadIMAPFolders", "Chilkat");
                // Chilkat/a is made by the test, which is why Expected still lists it with no
                // messages.
                Assert.True(imap.CreateMailbox("Chilkat/a"));
                // Type 21 with the Chilkat session as the last argument; the copy must rebuild a's
                // tree under Chilkat/a with the same message counts.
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
                // The same call with the client in the tenth place instead of a Chilkat session;
                // the destination is Again itself, so a's folders go straight under it.
                w.Call("ReadFolderStructure", 21, source.RootFolder, source, null, "Again", "a.pst", "", null, client, null, null, null);
                Assert.False(w.Get<bool>("itemsSkipped"));
                w.Set("isRerun", true);
                // With isRerun set, the messages already in the mailbox must be skipped, which
                // sets itemsSkipped.
                w.Call("ReadFolderStructure", 21, source.RootFolder, source, null, "Again", "a.pst", "", null, client, null, null, null);
                Assert.True(w.Get<bool>("itemsSkipped"));
                // These are the counts of one copy, so the second run added no duplicates; Again
                // itself is not listed, because Mailbox lists only the folders below the root.
                Assert.Equal(new[] { "Again/Calendar: 1", "Again/Inbox/Sub: 2", "Again/Inbox: 3" }, Mailbox("bob", "Again"));
            }
        }
    }
}
