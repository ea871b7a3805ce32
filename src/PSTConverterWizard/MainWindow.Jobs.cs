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
            TreeNode root = tvBox.Nodes.Add(folder, folder);
            foreach (string file in Directory.GetFiles(folder, "*.pst").OrderBy(f => f))
                root.Nodes.Add(folder + "\\" + Path.GetFileName(file), Path.GetFileName(file)).Checked = true;
            root.ExpandAll();
        }

        private List<string> CheckedSourceFiles()
        {
            return tvBox.Nodes.Cast<TreeNode>().SelectMany(root => root.Nodes.Cast<TreeNode>()).Where(node => node.Checked).Select(node => node.Name).ToList();
        }

        private void btnSelectSource_Click(object sender, EventArgs e)
        {
            btnSourceBrowse_Click(sender, e);
            txtSource.Text = txtDirPath.Text;
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            srcMboxFiles = CheckedSourceFiles();
            c2108f4bd3b70abe5c7a26c262d24351c = false;
            ConvertMBoxFilesLaptop();
        }

        private void btnMigrate_Click(object sender, EventArgs e)
        {
            // A click while a migration runs starts nothing; the running one ends as before.
            if (MigrationWorker.IsBusy)
                return;
            srcMboxFiles = CheckedSourceFiles();
            c2108f4bd3b70abe5c7a26c262d24351c = false;
            MigrationWorker.RunWorkerAsync();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            c581cddba3943312733e6958d7d05eb7d = true;
        }

        /// <summary>Gives the form back after a conversion.</summary>
        private void ResetControls()
        {
            c581cddba3943312733e6958d7d05eb7d = c56ff0f49b96cdb953b24dcc59ca3f76b = c71c8ea0c93e6e43edfc2900a55b39d3c = c6fe4b081447d0b2f4169305733a08617 = false;
            c5ecd72818bd7a912261328f53549f7d3 = 0;
            btnConvert.Enabled = true;
        }

        /// <summary>Gives the form back after a migration or an early exit.</summary>
        private void EndMigrationMethod()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(EndMigrationMethod));
                return;
            }
            c55b8158879bcf41c0b65487ff3dca9b5.Enabled = c413d601d3ada40c783e4dc6dfd452918.Enabled = ccffcacda766f3d7f970ac9650c58c68e.Enabled = true;
            cfceabc4b3c4c91722ab84be169ccd6ec.Enabled = cb1a04272f1b1607ce15d7a473c004e8a.Enabled = true;
            c8d45a284c7ce0496e968c2e3b516fe3b.Enabled = false;
            c581cddba3943312733e6958d7d05eb7d = c56ff0f49b96cdb953b24dcc59ca3f76b = c71c8ea0c93e6e43edfc2900a55b39d3c = c8591a635b3d7374cbb8fb3f8afe607f7 = false;
        }

        private void disableProcess() => EndMigrationMethod();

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
            if (index == -1)
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
        }

        private void RunMigration()
        {
            if (c20bd3762d36f6c257349b5df72a0e3b4 >= 24 && c20bd3762d36f6c257349b5df72a0e3b4 <= 27)
                formStartImap();
            else
                formStart();
        }

        /// <summary>Signs in to Exchange / Office 365 through EWS and starts the migration thread.</summary>
        public void Office365Option()
        {
            try
            {
                if (c413d601d3ada40c783e4dc6dfd452918.Text.Trim() == "" || ccffcacda766f3d7f970ac9650c58c68e.Text.Trim() == "")
                {
                    MessageBox.Show("Please enter the user name and password of the Exchange / Office 365 mailbox.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    EndMigrationMethod();
                    return;
                }
                LoadProxySettings(-1);
                cc23d8f504bc6c5d9e9ea7c9af32282f1 = c413d601d3ada40c783e4dc6dfd452918.Text;
                c299ab74be697e300b9b7a6da1687563a = ccffcacda766f3d7f970ac9650c58c68e.Text;
                Client = EWSClient.GetEWSClient("https://outlook.office365.com/EWS/Exchange.asmx", cc23d8f504bc6c5d9e9ea7c9af32282f1, c299ab74be697e300b9b7a6da1687563a);
                c9c5562c486a74c52929759afb3457c82 = Client.GetMailboxInfo();
                MigrationStartMethod();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to sign in to the Exchange / Office 365 mailbox: " + ex.Message, c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                EndMigrationMethod();
            }
        }

        /// <summary>Lists the server's folders under folder through the current Chilkat session.</summary>
        private void loadIMAPFolders(string folder)
        {
            c4532fa0894906fe511e27c8d9490f78e.ListMailboxes(folder, "*");
        }

        private void PrepareRedemptionSession()
        {
            mapicheck();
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
            if (c71c8ea0c93e6e43edfc2900a55b39d3c && mode == 11)
                uploaded = Client.ListMessages(exchangeFolder.Uri).Select(m => m.MessageId).ToList().Contains;
            else if (c71c8ea0c93e6e43edfc2900a55b39d3c && client != null)
                uploaded = client.ListMessages(imapFolder).Select(m => m.MessageId).ToList().Contains;
            else if (c71c8ea0c93e6e43edfc2900a55b39d3c && imap != null && imap.SelectMailbox(imapFolder))
                uploaded = id => imap.Search("HEADER Message-ID " + id, true).Count > 0;

            foreach (MessageInfo messageInfo in folderInfo.GetContents())
            {
                if (c581cddba3943312733e6958d7d05eb7d)
                    return;
                if (mode == 0 && c9a4e3e0583d06d0cb06942e95b704f12.Checked)
                    CheckPstSize(ref folderInfo_Write, strTreePath, strCurrentFolder, folderInfo, ref rdoFolder, rdoSession);
                MapiMessage message;
                try
                {
                    message = pst.ExtractMessage(messageInfo);
                }
                catch
                {
                    SkipMessage(strTreePath, strCurrentFolder, messageInfo.Subject);
                    continue;
                }
                MailMessage mail = message.ToMailMessage(new MailConversionOptions());
                if (uploaded(mail.MessageId))
                {
                    c2108f4bd3b70abe5c7a26c262d24351c = true;
                    continue;
                }
                try
                {
                    if (mode == 0 && rdoFolder != null)
                    {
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
                    if (!c71c8ea0c93e6e43edfc2900a55b39d3c)
                    {
                        c56ff0f49b96cdb953b24dcc59ca3f76b = true;
                        return;
                    }
                    SkipMessage(strTreePath, strCurrentFolder, messageInfo.Subject);
                }
            }

            foreach (FolderInfo subFolder in folderInfo.GetSubFolders())
            {
                if (c581cddba3943312733e6958d7d05eb7d || c56ff0f49b96cdb953b24dcc59ca3f76b)
                    return;
                string name = subFolder.DisplayName;
                string subImap = imapFolder + "/" + name;
                FolderInfo subWrite = null;
                RDOFolder subRdo = null;
                ExchangeFolderInfo subExchange = null;
                if (mode == 0 && rdoFolder != null)
                {
                    try
                    {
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

                int splitCount = c5ecd72818bd7a912261328f53549f7d3;
                ReadFolderStructure(mode, subFolder, pst, subWrite, subImap, strTreePath, strCurrentFolder == "" ? name : strCurrentFolder + "\\" + name, subExchange, client, subRdo, rdoSession, imap);
                if (splitCount != c5ecd72818bd7a912261328f53549f7d3)
                {
                    // The copy moved on to a new numbered file: the rest of this folder goes to its place there.
                    folderInfo_Write = cffc77f8c02d6a943f267f8f7b36a1ee7;
                    rdoFolder = cfdf59452cc5c7a636204b2f2a14f7cb9;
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
            c2108f4bd3b70abe5c7a26c262d24351c = true;
            WriteLogs("Skipped a message of " + sourceFile + ", folder '" + folder + "': " + subject);
        }

        private static string MimeText(MailMessage mail)
        {
            using (var stream = new MemoryStream())
            {
                mail.Save(stream, SaveOptions.DefaultEml);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>A message box shown above every other window.</summary>
        private static class TopMostMessageBox
        {
            public static DialogResult Show(string message, string title)
            {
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
        private const int TVIF_STATE = 0x8, TVIS_STATEIMAGEMASK = 0xF000, TVM_SETITEM = 0x1100 + 63;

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
            var item = new TVITEM { hItem = node.Handle, mask = TVIF_STATE, stateMask = TVIS_STATEIMAGEMASK, state = 0 };
            SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, ref item);
        }

        public static void Clear(this TreeView tree)
        {
            tree.Nodes.Clear();
        }
    }
}
