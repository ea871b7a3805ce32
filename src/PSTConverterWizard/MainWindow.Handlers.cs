using FolderSelect;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Each of the three link handlers opens its address through the shell's default handler.
        /// Nothing here catches a failure to start it.
        /// </summary>
        private void btnBackupOutlook_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.outlook-backup.com"));
        }

        private void btnHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.pelronor.com/Forensic/Faq.html"));
        }

        private void llByIxnodor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://ixnodor99.github.io/PST-Converter-Wizard/"));
        }

        /// <summary>
        /// The tree is cleared before the dialog opens. Cancelling therefore leaves an empty list,
        /// while txtDirPath and strSourceDirectory keep the previous source path.
        /// </summary>
        private void btnSourceBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                tvBox.Clear();

                FolderSelectDialog fsd = new FolderSelectDialog();
                // Only a chosen folder updates the paths and the list.
                if (fsd.ShowDialog(this.Handle))
                {
                    txtDirPath.Text = fsd.FileName;

                    reStart = false;

                    // strSourceDirectory feeds the "beside the source folder" destination in
                    // conversionType_SelectedIndexChanged.
                    strSourceDirectory = fsd.FileName;

                    ListSourceFiles(fsd.FileName);

                }
            }
            catch
            {
                // Any failure in the dialog or in listing the folder, such as an unreadable
                // directory, is swallowed here. The only effect is that the update label is
                // hidden.
                update.Visible = false;
            }
        }

        private void txtFile_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Checking or unchecking a node copies its state to its direct children. Setting a child's
        /// Checked raises AfterCheck again for that child, so the change runs down every level.
        /// ExpandAll keeps the affected children in view.
        /// </summary>
        private void tvBox_AfterCheck(object sender, TreeViewEventArgs e)
        {
            e.Node.ExpandAll();
            if (e.Node.Nodes.Count != 0)
            {
                if (e.Node.Checked)
                {
                    CheckAllChildNodes(e.Node);
                }
                else
                {
                    UncheckAllChildNodes(e.Node);
                }
            }
        }

        /// <summary>
        /// Owner-drawn text makes this run for every node painted. Root nodes, which are the source
        /// folders, lose their checkbox here. CheckedSourceFiles reads only their children, so a
        /// root's check state is never used. DrawDefault leaves the drawing itself to the system.
        /// </summary>
        private void tvBox_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                e.Node.HideCheckBox();
            }
            e.DrawDefault = true;
        }

        /// <summary>
        /// Sets each direct child to the parent's state. Deeper levels follow through the
        /// AfterCheck that each assignment raises.
        /// </summary>
        private void CheckAllChildNodes(TreeNode treeNode)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = treeNode.Checked;
            }
        }

        /// <summary>
        /// Each child takes the parent's current state, which is unchecked whenever
        /// tvBox_AfterCheck calls this.
        /// </summary>
        private void UncheckAllChildNodes(TreeNode treeNode)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = treeNode.Checked;
            }
        }

        private void conversionType_Selected(object sender, EventArgs e)
        {

        }

        private void lblSource_Click(object sender, EventArgs e)
        {

        }

        private void lblFile_Click(object sender, EventArgs e)
        {
        }

        private void chxNonDelt_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void lblStatus_Click(object sender, EventArgs e)
        {

        }

        private void txtFile_TextChanged_1(object sender, EventArgs e)
        {

        }

        private void lblFile_Click_1(object sender, EventArgs e)
        {

        }

        private void dtStart_ValueChanged(object sender, EventArgs e)
        {

        }

        private void lFrom_Click(object sender, EventArgs e)
        {

        }

        private void dtEnd_ValueChanged(object sender, EventArgs e)
        {

        }

        private void rstart_ValueChanged(object sender, EventArgs e)
        {

        }

        private void chxFilter_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void chxRecall_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void pnlSource_Paint(object sender, PaintEventArgs e)
        {

        }

        private void lblStatus_Paint(object sender, PaintEventArgs e)
        {

        }

        private void pnlmain_Paint(object sender, PaintEventArgs e)
        {

        }

        private void lpst_Click(object sender, EventArgs e)
        {

        }

        private void lblSource_Paint(object sender, PaintEventArgs e)
        {

        }

        private void pnlnav_Paint(object sender, PaintEventArgs e)
        {

        }

        private void lblHeading2_Click(object sender, EventArgs e)
        {

        }

        private void MainWindow_FormClosing(object sender, CancelEventArgs e)
        {

        }

        private void chxAttach_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void chxSubDir_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void btnExit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        private void chxCompress_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void chxSplit_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void MainWindow_Paint(object sender, PaintEventArgs e)
        {

        }

        private void btnAbout_Paint(object sender, PaintEventArgs e)
        {

        }

        private void btnSourceBrowse_Leave(object sender, EventArgs e)
        {

        }

        private void chxNoTag2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void MainWindow_Move(object sender, EventArgs e)
        {

        }

        private void btnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        private void btnExit_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        private void ckoverwrite_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the form for the selected type index. Indices 22–27 take a folder of source
        /// files, 4 and 16 a backup file on the desktop, 19 a profile mail folder, and the rest a
        /// destination folder. Each branch sets the visibility of every control it uses, because
        /// the previous type may have left any of them shown.
        /// </summary>
        private void conversionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The destination, the browse button and the "beside the source" box start from the
            // same state on every switch.
            txtFile.Text = "";
            btnBrowse.Enabled = true;
            chxExit.Checked = false;
            panel1.Visible = false;
            panelzip.Visible = false;
            // temptypeid keeps the index for RunMigration, which sends 24–27 through IMAP and
            // every other index through EWS.
            temptypeid = conversionType.SelectedIndex;
            if (temptypeid == 4)
            {
                lblDestination.Visible = true;
                txtFile.Visible = true;
                btnBrowse.Visible = true;
                lblConvTyp.Visible = false;
                txtSource.Visible = false;
                lblSource.Visible = false;
                btnSelectSource.Visible = false;
                lblOutputFormat.Visible = false;
                cvCardOption.Visible = false;
                chxSplit.Visible = false;
                cbSplit.Visible = false;
                panelclone.Visible = true;
                cccpepst.Visible = true;
                chxExit.Visible = false;
                chxFilter.Enabled = false;
                txtFile.Text = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                browserDialog.InitialDirectory = txtFile.Text;
                browserMode = "outlook";
                browserDialog.Filter = "PST Files|*.pst";
                // Day-month-year with dashes keeps slashes and colons, which a file name cannot
                // hold, out of the name.
                var time = DateTime.Now.ToString(@"dd-MM-yyyy");
                var name = @"\Backup_of_Outlook_Profile_" + time;
                browserDialog.FileName = name;
                txtFile.Text = txtFile.Text + @"\" + name + ".pst";
                // Type 4 needs no source selection, so Convert, Redirect and Reset are enabled at
                // once. Every other type starts with them disabled.
                btnConvert.Enabled = true;
                btnredirect.Enabled = true;
                btnReset.Enabled = true;
                btnSourceBrowse.Enabled = false;
            }
            else
            {
                panelclone.Visible = false;
                cccpepst.Visible = false;
                btnSourceBrowse.Enabled = true;
                btnConvert.Enabled = false;
                btnredirect.Enabled = false;
                btnReset.Enabled = false;
                // For the folder-based types the source is picked through btnSelectSource, and the
                // destination controls are hidden.
                if (temptypeid == 22 || temptypeid == 23 || temptypeid == 24 || temptypeid == 25 || temptypeid == 26 || temptypeid == 27)
                {
                    switch (temptypeid)
                    {
                        case 22:
                            lblConvTyp.Text = "Browse [MBOX] Files / Folder";
                            panel1.Visible = true;
                            break;
                        case 23:
                            lblConvTyp.Text = "Browse [EML] Files / Folder";
                            break;
                        case 24:
                            lblConvTyp.Text = "Browse [MSG] Files / Folder ";
                            break;
                        case 25:
                            lblConvTyp.Text = "Browse [MTD] Files / Folder";
                            break;
                        case 26:
                            lblConvTyp.Text = "Browse [PDF] Files / Folder";
                            break;
                        case 27:
                            lblConvTyp.Text = "Browse [PST] Files / Folder";
                            break;
                    }
                    browserMode = "folder";
                    chxExit.Visible = false;
                    chxFilter.Enabled = false;
                    chxFilter.Visible = false;
                    panelfilter.Visible = false;
                    // The server, port and Chilkat panel serves the IMAP migrations, 24–27. MBOX
                    // and EML hide it.
                    if (temptypeid == 22 || temptypeid == 23)
                    {
                        panelzip.Visible = false;
                    }
                    else
                    {
                        panelzip.Visible = true;
                    }
                    lblDestination.Visible = false;
                    txtFile.Visible = false;
                    btnBrowse.Visible = false;
                    lblConvTyp.Visible = true;
                    txtSource.Visible = true;
                    lblSource.Visible = true;
                    btnSelectSource.Visible = true;
                    var timenow = DateTime.Now.ToString(@"dd-MM-yyyy");
                    // With the destination hidden, txtFile holds only the date stamp.
                    txtFile.Text = timenow;
                    btnSourceBrowse.Enabled = false;
                    // Only PST sources, type 27, offer the output format and the split size.
                    if (temptypeid == 27)
                    {
                        lblOutputFormat.Visible = true;
                        cvCardOption.Visible = true;
                        chxSplit.Visible = true;
                        cbSplit.Visible = true;
                    }
                    else
                    {
                        lblOutputFormat.Visible = false;
                        cvCardOption.Visible = false;
                        chxSplit.Visible = false;
                        cbSplit.Visible = false;
                    }
                }
                else if (temptypeid == 16)
                {
                    // NSF uses the same layout as type 4, but with an NSF filter in the dialog.
                    // Convert, Redirect and Reset stay disabled.
                    lblDestination.Visible = true;
                    txtFile.Visible = true;
                    btnBrowse.Visible = true;
                    lblConvTyp.Visible = false;
                    txtSource.Visible = false;
                    lblSource.Visible = false;
                    btnSelectSource.Visible = false;
                    lblOutputFormat.Visible = false;
                    cvCardOption.Visible = false;
                    chxSplit.Visible = false;
                    cbSplit.Visible = false;
                    chxExit.Visible = false;
                    chxFilter.Enabled = false;
                    txtFile.Text = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    browserDialog.InitialDirectory = txtFile.Text;
                    browserMode = "outlook";
                    var timenow = DateTime.Now.ToString(@"dd-MM-yyyy");
                    var backupName = @"\Backup_of_Outlook_Profile_" + timenow;
                    browserDialog.FileName = backupName;
                    browserDialog.Filter = "NSF Files|*.nsf";
                    txtFile.Text = txtFile.Text + @"\" + backupName + ".pst";
                    btnSourceBrowse.Enabled = false;
                }
                else
                {
                    // For the remaining types the filter and destination are shown, and the
                    // source-folder controls are hidden.
                    chxFilter.Enabled = true;
                    chxFilter.Visible = true;
                    panelfilter.Visible = true;
                    lblDestination.Visible = true;
                    txtFile.Visible = true;
                    btnBrowse.Visible = true;
                    lblConvTyp.Visible = false;
                    txtSource.Visible = false;
                    lblSource.Visible = false;
                    btnSelectSource.Visible = false;
                    lblOutputFormat.Visible = false;
                    cvCardOption.Visible = false;
                    chxSplit.Visible = false;
                    cbSplit.Visible = false;
                    if (temptypeid == 19)
                    {
                        btnSourceBrowse.Enabled = false;
                        chxExit.Visible = false;
                        profileFound = false;
                        chxFilter.Enabled = false;
                        // The profile is looked for in Profiles under the roaming application-data
                        // folder.
                        var profileRoot = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                        profileRoot += @"\Profiles";
                        // When Profiles is missing, no message is shown. txtFile stays empty and
                        // browserMode keeps its previous value.
                        if (Directory.Exists(profileRoot))
                        {
                            browserMode = "folder";
                            var rootInfo = new DirectoryInfo(profileRoot);
                            var profileDir = string.Empty;
                            // The first directory ending in ".default" wins. With several such
                            // directories, which one wins follows the file system's enumeration
                            // order.
                            foreach (DirectoryInfo dir in rootInfo.EnumerateDirectories())
                            {
                                if (dir.Name.EndsWith(".default"))
                                {
                                    profileDir = dir.FullName;
                                    break;
                                }
                            }
                            if (profileDir.Length > 0)
                            {
                                profileFound = true;
                                // The destination is the Mail subfolder of that profile.
                                profileDir += @"\Mail";
                                profilePath = profileDir;
                                txtFile.Text = profilePath;
                            }
                            else
                            {
                                MessageBox.Show("No profile was found.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                    }
                    else
                    {
                        // These types hide the "beside the source" box and disable the filter.
                        // Type 18, below, hides the box but leaves the filter enabled.
                        if (temptypeid == 5 || temptypeid == 12 || temptypeid == 13 || temptypeid == 14 || temptypeid == 17 || temptypeid == 20 || temptypeid == 21)
                        {
                            chxFilter.Enabled = false;
                            chxExit.Visible = false;
                        }
                        else
                        {
                            chxFilter.Enabled = true;
                            chxExit.Visible = true;
                        }
                        if (temptypeid == 18)
                        {
                            chxExit.Visible = false;
                        }
                        if (chxExit.Checked)
                        {
                            // For a source of C:\Mail\Pst the destination becomes C:\Mail. A path
                            // with no backslash is used whole.
                            var index = strSourceDirectory.LastIndexOf('\\');
                            if (index != -1)
                            {
                                txtFile.Text = strSourceDirectory.Substring(0, index);
                            }
                            else
                            {
                                txtFile.Text = strSourceDirectory;
                            }
                            browserMode = "folder";
                            btnBrowse.Enabled = false;
                        }
                        else
                        {
                            var timenow = DateTime.Now.ToString(@"dd-MM-yyyy");
                            var destination = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                            // Only type 20 ends the destination with a backslash.
                            if (temptypeid == 20)
                            {
                                destination += @"\Backup_of_Profile_" + timenow + @"\";
                            }
                            else
                            {
                                destination += @"\Backup_of_Profile_" + timenow;
                            }
                            txtFile.Text = destination;
                            browserMode = "folder";
                        }
                    }
                }
            }
        }
    }
}
