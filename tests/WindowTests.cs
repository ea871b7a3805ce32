/*
 * Tests a Windows Forms window through a disposable Window helper, using its Form, Get, Type, Call
 * and Folder members. The first test checks that the named controls sit on the form and that the
 * conversion type list has 28 entries. It then checks how choosing type 4 and type 27 changes the
 * output path, the visible controls and the convert button. The second test writes files into
 * Folder, lists them into the tree view and follows the root's check state down to its children
 * and into CheckedSourceFiles.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class WindowTests
    {
        [Fact]
        public void StartsWithEveryControlAndFollowsTheType()
        {
            using (var w = new Window())
            {
                // FindForm returning the window's own form shows that each control is placed on
                // it, even when nested inside one of the panels.
                foreach (string name in new[] { "conversionType", "txtFile", "lblDestination", "btnBrowse", "txtDirPath", "btnSourceBrowse", "lblConvTyp", "lblSource", "txtSource",
                    "btnSelectSource", "tvBox", "update", "chxExit", "chxFilter", "cccpepst", "panel1", "panelzip", "panelclone", "panelfilter", "lblOutputFormat", "cvCardOption",
                    "chxSplit", "cbSplit", "btnConvert", "btnredirect", "btnReset", "btnBackupOutlook", "btnHelp", "llByIxnodor", "txtUserName",
                    "txtPassword", "txtServer", "txtPort", "chxChilkat", "chxMailboxRoot", "btnMigrate", "btnStop", "chxRedemption", "chxPstPerSource" })
                    Assert.Same(w.Form, w.Get<Control>(name).FindForm());
                Assert.Equal(28, w.Get<ComboBox>("conversionType").Items.Count);
                Assert.Equal(w.Form.Text, w.Get("messageCaption"));

                // With 28 items the indexes run from 0 to 27, so Type(27) below picks the last
                // entry.
                w.Type(4);
                // The expected file name ends with today's date as day, month and year, each
                // joined by a dash.
                Assert.EndsWith("\\Backup_of_Outlook_Profile_" + System.DateTime.Now.ToString("dd-MM-yyyy") + ".pst", w.Get<TextBox>("txtFile").Text);
                Assert.True(w.Get<Button>("btnConvert").Enabled);

                w.Type(27);
                Assert.True(w.Get<Button>("btnSelectSource").Visible && w.Get<ComboBox>("cvCardOption").Visible && w.Get<CheckBox>("chxSplit").Visible);
                Assert.False(w.Get<TextBox>("txtFile").Visible);
                Assert.False(w.Get<Button>("btnConvert").Enabled);
            }
        }

        [Fact]
        public void ListsTheCheckedPstFilesOfTheSourceFolder()
        {
            using (var w = new Window())
            {
                File.WriteAllText(Path.Combine(w.Folder, "b.pst"), "");
                File.WriteAllText(Path.Combine(w.Folder, "a.pst"), "");
                File.WriteAllText(Path.Combine(w.Folder, "notes.txt"), "");
                w.Call("ListSourceFiles", w.Folder);

                TreeNode root = w.Get<TreeView>("tvBox").Nodes.Cast<TreeNode>().Single();
                // The children are named by full path and sorted by name even though b.pst was
                // written first, and notes.txt is left out.
                Assert.Equal(new[] { w.Folder + "\\a.pst", w.Folder + "\\b.pst" }, root.Nodes.Cast<TreeNode>().Select(n => n.Name));
                Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.True(n.Checked));

                // The root is checked first so that the next assignment really unchecks it.
                root.Checked = true;
                root.Checked = false;
                Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.False(n.Checked));
                root.Checked = true;
                // Both .pst files count once the root is checked again.
                Assert.Equal(2, ((System.Collections.Generic.List<string>)w.Call("CheckedSourceFiles")).Count);
            }
        }
    }
}
