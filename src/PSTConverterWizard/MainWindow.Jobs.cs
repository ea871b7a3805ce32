using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Redemption;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>Lists the .pst files of the folder under one root node, each checked.</summary>
        private void ListSourceFiles(string folder)
        {
            // The root's key and text are the folder path. Each child's key is its full path,
            // which CheckedSourceFiles returns, and its text is the bare file name.
            TreeNode root = tvBox.Nodes.Add(folder, folder);
            // Only the folder itself is searched, not its subfolders, and the files are ordered by
            // path.
            foreach (string file in Directory.GetFiles(folder, "*.pst").OrderBy(f => f))
                root.Nodes.Add(folder + "\\" + Path.GetFileName(file), Path.GetFileName(file)).Checked = true;
            root.ExpandAll();
        }

        private List<string> CheckedSourceFiles()
        {
            // Collects the keys of checked nodes one level below each root. The roots themselves
            // are never returned.
            return tvBox.Nodes.Cast<TreeNode>().SelectMany(root => root.Nodes.Cast<TreeNode>()).Where(node => node.Checked).Select(node => node.Name).ToList();
        }

        private void btnSelectSource_Click(object sender, EventArgs e)
        {
            // If the dialog is cancelled, txtDirPath keeps its earlier text and txtSource takes
            // that text.
            btnSourceBrowse_Click(sender, e);
            txtSource.Text = txtDirPath.Text;
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            // The checked list is taken at the click. Later changes to the tree do not reach a
            // running job.
            srcPstFiles = CheckedSourceFiles();
            itemsSkipped = false;
            ConvertPstFiles();
        }

        private void btnMigrate_Click(object sender, EventArgs e)
        {
            // A click while a migration runs starts nothing; the running one ends as before.
            if (MigrationWorker.IsBusy)
                return;
            // The list is read here, on the UI thread, so the worker never touches tvBox.
            srcPstFiles = CheckedSourceFiles();
            itemsSkipped = false;
            MigrationWorker.RunWorkerAsync();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // ReadFolderStructure checks this flag before each message and each subfolder, so the
            // message being written finishes first.
            stopRequested = true;
        }

        /// <summary>Gives the form back after a conversion.</summary>
        private void ResetControls()
        {
            // Clears every run flag and the split count, so the next conversion starts with no
            // split counted.
            stopRequested = rerunRequired = isRerun = splitDone = false;
            splitCounter = 0;
            btnConvert.Enabled = true;
        }

        /// <summary>Gives the form back after a migration or an early exit.</summary>
        private void EndMigrationMethod()
        {
            // This can be called from the worker thread. Invoke runs the body on the UI thread and
            // waits for it to finish.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(EndMigrationMethod));
                return;
            }
            btnMigrate.Enabled = txtUserName.Enabled = txtPassword.Enabled = true;
            txtServer.Enabled = txtPort.Enabled = true;
            btnStop.Enabled = false;
            stopRequested = rerunRequired = isRerun = destinationFolderChanged = false;
        }

        private void UpdateDestinationFolder(string name)
        {
            if (InvokeRequired)
                Invoke(new Action<string>(UpdateDestinationFolder), name);
            else
                txtFile.Text = name;
        }

        /// <summary>-1 applies the system's own proxy.</summary>
        private void LoadProxySettings(int index)
        {
            // Any other index leaves WebRequest.DefaultWebProxy unchanged.
            if (index == -1)
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
        }

        private void RunMigration()
        {
            // This split matches the types that show the server and port panel.
            if (temptypeid >= 24 && temptypeid <= 27)
                formStartImap();
            else
                formStartEws();
        }

        /// <summary>Signs in to Exchange / Office 365 through EWS and starts the migration thread.</summary>
        public void Office365Option()
        {
            try
            {
                // Blank or whitespace-only entries are refused, but the text is sent as typed,
                // spaces included.
                if (txtUserName.Text.Trim() == "" || txtPassword.Text.Trim() == "")
                {
                    MessageBox.Show("Please enter the user name and password of the Exchange / Office 365 mailbox.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    EndMigrationMethod();
                    return;
                }
                LoadProxySettings(-1);
                userName = txtUserName.Text;
                userPassword = txtPassword.Text;
                // A failure in either call lands in the catch below, so MigrationStartMethod runs
                // only after the mailbox info has been read.
                Client = EWSClient.GetEWSClient("https://outlook.office365.com/EWS/Exchange.asmx", userName, userPassword);
                mailboxInfo = Client.GetMailboxInfo();
                MigrationStartMethod();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to sign in to the Exchange / Office 365 mailbox: " + ex.Message, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                EndMigrationMethod();
            }
        }

        /// <summary>Lists the server's folders under folder through the current Chilkat session.</summary>
        private void loadIMAPFolders(string folder)
        {
            // In an IMAP LIST, "*" matches across hierarchy levels, so every folder below the
            // given folder is listed, not just its children.
            chilkatSession.ListMailboxes(folder, "*");
        }

        /// <summary>
        /// Copies the messages of folderInfo, then its subfolders, to one target: mode 0 a PST
        /// (folderInfo_Write through Aspose, or rdoFolder through Redemption), 21 the IMAP folder
        /// imapFolder (through client or imap), 11 the EWS folder exchangeFolder (through Client).
        /// strCurrentFolder is the folder's path in the source, as "A\B".
        /// </summary>
        private void ReadFolderStructure(int mode, FolderInfo folderInfo, PersonalStorage pst, FolderInfo folderInfo_Write, string imapFolder, string strTreePath, string strCurrentFolder,
            ExchangeFolderInfo exchangeFolder, ImapClient client, RDOFolder rdoFolder, RDOSession rdoSession, Chilkat.Imap imap)
        {
            // In the second run a message that the mailbox folder already holds is skipped.
            Func<string, bool> uploaded = id => false;
            // For EWS and Aspose IMAP the IDs are listed once per folder and each message checks
            // that list. Chilkat makes one server search per message. If the Chilkat mailbox
            // cannot be selected, every message counts as new.
            if (isRerun && mode == 11)
                uploaded = Client.ListMessages(exchangeFolder.Uri).Select(m => m.MessageId).ToList().Contains;
            else if (isRerun && client != null)
                uploaded = client.ListMessages(imapFolder).Select(m => m.MessageId).ToList().Contains;
            else if (isRerun && imap != null && imap.SelectMailbox(imapFolder))
                uploaded = id => imap.Search("HEADER Message-ID " + id, true).Count > 0;

            foreach (MessageInfo messageInfo in folderInfo.GetContents())
            {
                if (stopRequested)
                    return;
                // With split on, the size check runs before each message. It may swap
                // folderInfo_Write or rdoFolder for the matching folder in a new file.
                if (mode == 0 && chxSplit.Checked)
                    CheckPstSize(ref folderInfo_Write, strTreePath, strCurrentFolder, folderInfo, ref rdoFolder, rdoSession);
                MapiMessage message;
                try
                {
                    message = pst.ExtractMessage(messageInfo);
                }
                catch
                {
                    // An unreadable message is logged and skipped in either run. It never triggers
                    // the second run.
                    SkipMessage(strTreePath, strCurrentFolder, messageInfo.Subject);
                    continue;
                }
                MailMessage mail = message.ToMailMessage(new MailConversionOptions());
                if (uploaded(mail.MessageId))
                {
                    itemsSkipped = true;
                    continue;
                }
                try
                {
                    if (mode == 0 && rdoFolder != null)
                    {
                        // Redemption imports from a file, so the MIME text goes through a
                        // temporary file that is deleted after the save.
                        string mimeFile = Path.GetTempFileName();
                        File.WriteAllText(mimeFile, MimeText(mail));
                        RDOMail item = rdoFolder.Items.Add("IPM.Note");
                        item.Import(mimeFile, rdoSaveAsType.olRFC822);
                        item.Save();
                        File.Delete(mimeFile);
                    }
                    else if (mode == 0)
                        folderInfo_Write.AddMessage(message);
                    else if (mode == 11)
                        Client.AppendMessage(exchangeFolder.Uri, mail);
                    else if (client != null)
                        client.AppendMessage(imapFolder, mail);
                    else if (!imap.AppendMime(imapFolder, MimeText(mail)))
                        throw new IOException("Unable to append to " + imapFolder);
                }
                catch
                {
                    // On the first run a failing write ends the walk, and the caller starts once more.
                    if (!isRerun)
                    {
                        // rerunRequired also ends the subfolder loop of every caller up the
                        // recursion.
                        rerunRequired = true;
                        return;
                    }
                    SkipMessage(strTreePath, strCurrentFolder, messageInfo.Subject);
                }
            }

            foreach (FolderInfo subFolder in folderInfo.GetSubFolders())
            {
                if (stopRequested || rerunRequired)
                    return;
                string name = subFolder.DisplayName;
                // IMAP paths use "/", so subfolder Old of Inbox becomes "Inbox/Old".
                string subImap = imapFolder + "/" + name;
                FolderInfo subWrite = null;
                RDOFolder subRdo = null;
                ExchangeFolderInfo subExchange = null;
                if (mode == 0 && rdoFolder != null)
                {
                    try
                    {
                        // If adding fails, for instance because the name is already present, the
                        // existing folder of that name is used.
                        subRdo = rdoFolder.Folders.Add(name, subFolder.ContainerClass);
                    }
                    catch
                    {
                        subRdo = rdoFolder.Folders.Item(name);
                    }
                }
                else if (mode == 0)
                    subWrite = folderInfo_Write.GetSubFolder(name) ?? folderInfo_Write.AddSubFolder(name, subFolder.ContainerClass);
                else if (mode == 11)
                {
                    if (!Client.FolderExists(exchangeFolder.Uri, name, out subExchange))
                        subExchange = Client.CreateFolder(exchangeFolder.Uri, name);
                }
                else if (client != null)
                {
                    if (!client.ExistFolder(subImap))
                        client.CreateFolder(subImap);
                }
                else
                    imap.CreateMailbox(subImap);

                int splitCount = splitCounter;
                // At the top the path is empty, so Inbox becomes "Inbox" and its child Projects
                // becomes "Inbox\Projects".
                ReadFolderStructure(mode, subFolder, pst, subWrite, subImap, strTreePath, strCurrentFolder == "" ? name : strCurrentFolder + "\\" + name, subExchange, client, subRdo, rdoSession, imap);
                if (splitCount != splitCounter)
                {
                    // The copy moved on to a new numbered file: the rest of this folder goes to its place there.
                    folderInfo_Write = splitTopFolder;
                    rdoFolder = splitTopRdoFolder;
                    // For "Inbox\Projects" the walk goes from the new file's top folder to Inbox,
                    // then to Projects. An empty path leaves the top folder itself.
                    foreach (string part in strCurrentFolder.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (rdoFolder != null)
                            rdoFolder = rdoFolder.Folders.Item(part);
                        else
                            folderInfo_Write = folderInfo_Write.GetSubFolder(part);
                    }
                }
            }
        }

        private void SkipMessage(string sourceFile, string folder, string subject)
        {
            itemsSkipped = true;
            WriteLogs("Skipped a message of " + sourceFile + ", folder '" + folder + "': " + subject);
        }

        private static string MimeText(MailMessage mail)
        {
            using (var stream = new MemoryStream())
            {
                mail.Save(stream, SaveOptions.DefaultEml);
                // Bytes that are not valid UTF-8 come back as U+FFFD in the string.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>A message box shown above every other window.</summary>
        private static class TopMostMessageBox
        {
            public static DialogResult Show(string message, string title)
            {
                // The owner sits off screen at 1×1 and out of the taskbar. Because it is TopMost,
                // the box it owns stays above other windows. The owner is disposed once the box
                // closes.
                using (var topmostForm = new Form { TopMost = true, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(-2000, -2000), Size = new Size(1, 1) })
                {
                    topmostForm.Show();
                    topmostForm.BringToFront();
                    return MessageBox.Show(topmostForm, message, title);
                }
            }
        }
    }

    internal static class TreeViewExtensions
    {
        /// <summary>
        /// 0x1100 is the tree-view message base. Adding 63 gives the Unicode set-item message,
        /// which fits the wide strings of CharSet.Auto.
        /// </summary>
        private const int TVIF_STATE = 0x8, TVIS_STATEIMAGEMASK = 0xF000, TVM_SETITEM = 0x1100 + 63;

        /// <summary>
        /// Field order and types follow the native TVITEM, so this layout must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state, stateMask;
            public IntPtr pszText;
            public int cchTextMax, iImage, iSelectedImage, cChildren;
            public IntPtr lParam;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref TVITEM lParam);

        /// <summary>Clears the node's state image, and with it its checkbox.</summary>
        public static void HideCheckBox(this TreeNode node)
        {
            // TVIF_STATE makes the control read only state and stateMask. Bits 12–15 hold the
            // state image, which is the checkbox, and 0 clears it. node.Handle needs the node to
            // sit in a tree whose handle exists, as it does during DrawNode.
            var item = new TVITEM { hItem = node.Handle, mask = TVIF_STATE, stateMask = TVIS_STATEIMAGEMASK, state = 0 };
            SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, ref item);
        }

        /// <summary>
        /// TreeView has no Clear of its own, so tvBox.Clear() resolves here.
        /// </summary>
        public static void Clear(this TreeView tree)
        {
            tree.Nodes.Clear();
        }
    }
}
