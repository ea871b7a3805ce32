/*
 * Runs the migration to an Exchange (EWS) mailbox through a MainWindow and checks the result, read
 * back as the PST named after the user in the folder given in EWS_STANDIN_STORE. Each source must
 * become a folder "<destination>/<source>" under the mailbox root, or its folders are merged into
 * the root when chxMailboxRoot is checked. An empty password must write nothing at all.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class ExchangeTests
    {
        static Window Migrate(string user, string password, bool root = false)
        {
            var w = new Window();
            Environment.SetEnvironmentVariable("EWS_STANDIN_STORE", w.Folder);
            Pst.Make(w.Folder, "a");
            Pst.Make(w.Folder, "b");
            w.Call("ListSourceFiles", w.Folder);
            w.Get<TextBox>("txtFile").Text = "Migrated";
            w.Get<TextBox>("txtUserName").Text = user;
            w.Get<TextBox>("txtPassword").Text = password;
            w.Get<CheckBox>("chxMailboxRoot").Checked = root;
            w.Click("btnMigrate");
            // Done once a box has been answered and btnMigrate is enabled again.
            w.WaitFor(() => w.Messages.Count > 0 && w.Get<Button>("btnMigrate").Enabled);
            return w;
        }

        [Fact]
        public void MigratesAFolderPerPstUnderTheMailboxRoot()
        {
            using (var w = Migrate("carol", "secret"))
            {
                Assert.Equal("The PST has been successfully uploaded into 'EWS Mailbox. Folder: Migrated", Assert.Single(w.Messages));
                string a = w.Folder + "/a.pst", b = w.Folder + "/b.pst";
                // Lines with a single backslash, other than the root line, are left out; every
                // deeper folder must sit under one folder named "Migrated/a" or "Migrated/b", and
                // the calendar arrives with IPF.Note as its class.
                Assert.Equal(new[] { " [IPF.Note]: " }.Concat(Pst.Tree(a).Skip(1).Select(l => "\\Migrated/a" + l)).Concat(Pst.Tree(b).Skip(1).Select(l => "\\Migrated/b" + l))
                    .Select(l => l.Replace("IPF.Appointment", "IPF.Note")), Pst.Tree(Path.Combine(w.Folder, "carol.pst")).Where(l => l.Count(c => c == '\\') != 1 || l.StartsWith(" ")));
            }
        }

        [Fact]
        public void WritesIntoTheRootWhenAsked()
        {
            using (var w = Migrate("dave", "secret", root: true))
            {
                Assert.Equal("The PST has been successfully uploaded into 'EWS Mailbox. Folder: ", Assert.Single(w.Messages));
                // With no destination folder the two sources merge: each folder holds a's messages
                // and then b's.
                Assert.Equal(new[] { " [IPF.Note]: ", "\\Inbox [IPF.Note]: a inbox 1, a inbox 2, a inbox 3, b inbox 1, b inbox 2, b inbox 3", "\\Inbox\\Sub [IPF.Note]: a sub 1, a sub 2, b sub 1, b sub 2",
                    "\\Calendar [IPF.Note]: a meeting, b meeting" }, Pst.Tree(Path.Combine(w.Folder, "dave.pst")));
            }
        }

        [Fact]
        public void AnEmptyPasswordWritesNothing()
        {
            using (var w = Migrate("erin", ""))
            {
                Assert.Contains("user name and password", Assert.Single(w.Messages));
                Assert.False(File.Exists(Path.Combine(w.Folder, "erin.pst")));
            }
        }
    }
}
