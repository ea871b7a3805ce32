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
                foreach (string name in new[] { "conversionType", "txtFile", "lblDestination", "btnBrowse", "txtDirPath", "btnSourceBrowse", "lblConvTyp", "lblSource", "txtSource",
                    "btnSelectSource", "tvBox", "update", "chxExit", "chxFilter", "cccpepst", "panel1", "panelzip", "panelclone", "panelfilter", "lblOutputFormat", "cvCardOption",
                    "chxSplit", "cbSplit", "btnConvert", "btnredirect", "btnReset", "btnBackupOutlook", "btnHelp", "llByIxnodor", "c413d601d3ada40c783e4dc6dfd452918",
                    "ccffcacda766f3d7f970ac9650c58c68e", "cfceabc4b3c4c91722ab84be169ccd6ec", "cb1a04272f1b1607ce15d7a473c004e8a", "cc17ca872ae6accbe51941a2160b82d18",
                    "c429449bf861a568728a178cc39a5773b", "c55b8158879bcf41c0b65487ff3dca9b5", "c8d45a284c7ce0496e968c2e3b516fe3b", "c5d9bde9fcf996b0109664e4690655938",
                    "c1b113180eae16dab2d55c4a0698637e3" })
                    Assert.Same(w.Form, w.Get<Control>(name).FindForm());
                Assert.Equal(28, w.Get<ComboBox>("conversionType").Items.Count);
                Assert.Equal(w.Form.Text, w.Get("messageCaption"));

                w.Type(4);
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
                Assert.Equal(new[] { w.Folder + "\\a.pst", w.Folder + "\\b.pst" }, root.Nodes.Cast<TreeNode>().Select(n => n.Name));
                Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.True(n.Checked));

                root.Checked = true;
                root.Checked = false;
                Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.False(n.Checked));
                root.Checked = true;
                Assert.Equal(2, ((System.Collections.Generic.List<string>)w.Call("CheckedSourceFiles")).Count);
            }
        }
    }
}
