/*
 * Uploads each PST file in srcPstFiles to a remote mailbox, over IMAP through either the Chilkat
 * or the Aspose client depending on a checkbox, or to Exchange through EWS. Each upload method
 * opens every file with Aspose PersonalStorage, chooses a destination folder named after the file,
 * and passes the file's root folder to ReadFolderStructure. Before each copy it stores the current
 * source path, and for IMAP the session, in form fields. If rerunRequired is set after a copy, the
 * loop stops and the method calls itself again with isRerun set. Otherwise the run ends through
 * EndMigrationMethod and a completion message. PrepareRedemptionSession tests that a Redemption
 * session can log on and, if it can't, registers a bundled DLL through RegisterDll.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
namespace PSTConverterWizard
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
        /// <summary>
        /// Processes the files in list order with a new connection for each one. Any exception
        /// inside one file's work reaches the per-file handler, which shows the message and ends
        /// the whole run, so later files are not attempted.
        /// </summary>
        private void formStartImap()
		{
			try
			{
                for (int i = 0; i < srcPstFiles.Count; i++)
                {
                    try
                    {
                        // The checkbox is read again for every file, so both the client library
                        // and the connection are chosen per file.
                        if (chxChilkat.Checked)
                        {
                            Chilkat.Imap imap;
                            MessageBoxButtons buttons;
                            try
                            {
                                imap = new Chilkat.Imap();
                                bool success;
                                // The unlock is repeated for each file, on each new Imap object; a
                                // false result and an exception are both reported as a license
                                // problem.
                                success = imap.UnlockComponent("CHILKAT_UNLOCK_CODE");

                                if (success != true)
                                {
                                    buttons = System.Windows.Forms.MessageBoxButtons.OK;
                                    DialogResult result;
                                    result = MessageBox.Show("Incorrect License" + Environment.NewLine + "Contact with sales@vendor.example to get a valid license.", messageCaption, buttons,
                                    System.Windows.Forms.MessageBoxIcon.Stop);
                                    // A failed unlock returns from the whole method, skipping
                                    // every remaining file without calling EndMigrationMethod.
                                    return;
                                }
                            }
                            catch
                            {
                                buttons = MessageBoxButtons.OK;
                                DialogResult result;
                                result = MessageBox.Show("Incorrect License" + Environment.NewLine + "Contact with sales@vendor.example to get a valid license.", messageCaption, buttons, System.Windows.Forms.MessageBoxIcon.Stop);
                                return;
                            }
                            // SSL is always on here and the port comes from imapPort; Connect and
                            // Login report failure through their return values, which the check
                            // after this block turns into a warning.
                            imap.Ssl = true;
                            imap.Port = imapPort;
                            bool isToConnect = imap.Connect(imapServer);
                            bool uConnected = true;
                            if (isToConnect == true)
                            {
                                uConnected = imap.Login(userName, userPassword);

                                if (uConnected == true)
                                {
                                    // The session is stored before the destination is prepared and
                                    // stored again just before the copy.
                                    chilkatSession = imap;
                                    PersonalStorage pst = null;
                                    // Checked only after the connection and login have succeeded,
                                    // so a stop leaves the loop at the start of the next file.
                                    if (stopRequested)
                                        break;
                                    string dstMbox = String.Empty;
                                    // The mailbox name is the file name without its last four
                                    // characters, e.g. "C:\mail\Archive.pst" gives "Archive"; with
                                    // no backslash in the path it stays empty.
                                    int mboxIdx = srcPstFiles[i].LastIndexOf('\\');
                                    if (mboxIdx != -1)
                                    {
                                        dstMbox = srcPstFiles[i].Substring(mboxIdx + 1);
                                        dstMbox = dstMbox.Substring(0, dstMbox.Length - 4); // remove .pst
                                    }
                                    string sDestination = txtFile.Text;
                                    try
                                    {
                                        // The nested folder under the chosen destination is tried
                                        // first, e.g. "INBOX" and "Archive" give "INBOX/Archive".
                                        sDestination = sDestination + "/" + dstMbox;
                                        uConnected = imap.CreateMailbox(sDestination);
                                        if (uConnected == false)
                                        {
                                            // If the nested folder can't be made, the parent named
                                            // in txtFile is created first. The folder list is then
                                            // reloaded and the nested folder is tried again.
                                            sDestination = txtFile.Text;
                                            uConnected = imap.CreateMailbox(sDestination);
                                            if (uConnected == true)
                                            {
                                                loadIMAPFolders(sDestination);
                                                destinationFolderChanged = true;
                                                sDestination = sDestination + "/" + dstMbox;
                                                uConnected = imap.CreateMailbox(sDestination);
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    if (uConnected == true)
                                    {
                                        chilkatSession = imap;
                                        currentSourcePath = srcPstFiles[i];
                                        try
                                        {
                                            pst = PersonalStorage.FromFile(srcPstFiles[i]);

                                            // The IMAP paths pass 21 as the first argument and the
                                            // EWS path passes 11. The Chilkat session goes in the
                                            // last parameter and the Aspose client in the ninth.
                                            ReadFolderStructure(21, pst.RootFolder, pst, null, sDestination,
                                                  srcPstFiles[i],String.Empty, targetExchangeFolder, null,null,null, imap);
                                        }
                                        finally
                                        {
                                            // The file and the session are closed however the copy
                                            // ends: done, thrown, or asking for the rerun.
                                            if (pst != null)
                                                pst.Dispose();
                                            try {
                                                imap.Disconnect();
                                            }
                                            catch { }
                                        }

                                        // When this flag is set, the loop breaks. The flag is then
                                        // handled after the loop by the rerun branch.
                                        if (rerunRequired == true)
                                            break;
                                    }
                                    else
                                    {
                                        buttons = MessageBoxButtons.OK;
                                        // All three recognised type ids show the same warning; any
                                        // other id shows nothing before the run ends.
                                        if (temptypeid == 24 || temptypeid == 25)
                                        {
                                            MessageBox.Show(messageCaption + " was unable to create '" + txtFile.Text + "'",
                                                messageCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
                                        }
                                        else if (temptypeid == 26)
                                        {
                                            MessageBox.Show(messageCaption + " was unable to create '" + txtFile.Text + "'",
                                                messageCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
                                        }
                                        else if (temptypeid == 27)
                                        {
                                            MessageBox.Show(messageCaption + " was unable to create '" + txtFile.Text + "'",
                                                messageCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
                                        }
                                        // A folder that can't be created ends the whole run rather
                                        // than moving on to the next file.
                                        EndMigrationMethod();
                                        return;
                                    }
                                }
                            }
                            // A server that can't be reached, or that refuses the login, ends the
                            // run with a warning instead of skipping the file.
                            if (isToConnect == false || uConnected == false)
                            {
                                imap.Disconnect();
                                MessageBox.Show(messageCaption + " was unable to log on to '" + imapServer + "'",
                                    messageCaption, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                EndMigrationMethod();
                                return;
                            }
                        }
                        else
                        {
                            // The Aspose client is built with the same server, port and
                            // credentials as the Chilkat branch, and its timeout is set before any
                            // folder call.
                            Aspose.Email.Clients.Imap.ImapClient client = new Aspose.Email.Clients.Imap.ImapClient(imapServer, imapPort, userName, userPassword);
                            client.Timeout = 400000;

                            PersonalStorage pst = null;
                            if (stopRequested)
                                break;
                            string dstMbox = String.Empty;
                            int mboxIdx = srcPstFiles[i].LastIndexOf('\\');
                            if (mboxIdx != -1)
                            {
                                dstMbox = srcPstFiles[i].Substring(mboxIdx + 1);
                                dstMbox = dstMbox.Substring(0, dstMbox.Length - 4); // remove .pst
                            }
                            string sDestination = txtFile.Text;
                            try
                            {
                                if (destinationFolderChanged == true)
                                    sDestination = sDestination + "/" + dstMbox;
                                else
                                    sDestination = sDestination + "/" + dstMbox;
                                // Creation is skipped when the folder already exists. An error
                                // from either call closes the session and goes on to the
                                // per-file handler, which ends the run with its message.
                                if (!client.ExistFolder(sDestination))
                                {
                                    client.CreateFolder(sDestination);
                                }
                            }
                            catch
                            {
                                client.Dispose();
                                throw;
                            }
                            // Stored in a form field before the copy, alongside the current source
                            // path.
                            imapSession = client;
                            currentSourcePath = srcPstFiles[i];
                            try
                            {
                                pst = PersonalStorage.FromFile(srcPstFiles[i]);

                                ReadFolderStructure(21, pst.RootFolder, pst, null, sDestination,
                                          srcPstFiles[i], String.Empty, targetExchangeFolder, client, null,null,null);
                            }
                            finally
                            {
                                // As in the Chilkat branch, the file and the session are closed
                                // however the copy ends.
                                if (pst != null)
                                    pst.Dispose();
                                try
                                {
                                    client.Dispose();
                                }
                                catch { }
                            }

                            if (rerunRequired == true)
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Besides errors from the copy itself, this handler receives the rethrown
                        // folder errors and any failure to open the PST.
                        MessageBox.Show(ex.Message);
                        EndMigrationMethod();
                        return;
                    }
                }
                // Reached after every file has been handled, after a stop, or after a rerun
                // request; only the first two show a completion message.
                if (rerunRequired == false)
                {
                    String finishedMessage;
                    if (stopRequested)
                        finishedMessage = "Process Completed successfully.";
                    else
                        finishedMessage = "The PST has been successfully uploaded into '";
                    string resultMailBox = txtFile.Text.Trim();
                    // The type id picks a label appended to the message. For example, id 24 with
                    // txtFile " INBOX " appends "IMAP Mailbox: INBOX"; an id outside 24 to 27 adds
                    // nothing.
                    if (temptypeid == 24)
                        finishedMessage +=
                            "IMAP Mailbox: " + resultMailBox;
                    if (temptypeid == 25)
                        finishedMessage +=
                            "IMAP Server Mailbox: " + resultMailBox;
                    if (temptypeid == 26)
                        finishedMessage +=
                            "EWS Mailbox: " + resultMailBox;
                    if (temptypeid == 27)
                        finishedMessage +=
                            "Office 365 Mailbox: " + resultMailBox;
                    // The run is ended before the message boxes are shown.
                    EndMigrationMethod();
                    MainWindow.TopMostMessageBox.Show(finishedMessage, messageCaption);
                    // itemsSkipped is only read here; when it is set, a second message follows the
                    // first.
                    if (itemsSkipped == true)
                    {
                        finishedMessage = "Some items where already uploaded.";
                        MainWindow.TopMostMessageBox.Show(finishedMessage, messageCaption);
                    }
                }
                else
                {
                    try
                    {
                        // Cleared before the new call, otherwise the rerun would stop again after
                        // its first file. The rerun starts again from the first file in the list.
                        rerunRequired = false;
                        isRerun = true;

                        formStartImap();
                    }
                    catch
                    {
                        // Any exception from the rerun that its own handlers let through ends the
                        // run here.
                        EndMigrationMethod();
                    }
                }
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
                EndMigrationMethod();
			}
        }

		/// <summary>
		/// Exchange counterpart of formStartImap. It uses the EWS Client field and the mailbox's
		/// RootUri in place of an IMAP session, and it stops, reruns and finishes in the same way.
		/// </summary>
		private void formStartEws()
		{
            try
            {
                for (int i = 0; i < srcPstFiles.Count; i++)
                {
                    try
                    {
                        // Unlike the IMAP paths, the stop is checked before any work is done for
                        // the file.
                        if (stopRequested == true)
                            break;
                        PersonalStorage pst = null;
                        string sourceName = String.Empty;
                        // currentSourceFileName keeps the full file name with its extension and is
                        // set only when the path holds a backslash. The name used for the folder
                        // drops the last four characters.
                        int nameIndex = srcPstFiles[i].LastIndexOf('\\');
                        if (nameIndex != -1)
                        {
                            sourceName = srcPstFiles[i].Substring(nameIndex + 1);
                            currentSourceFileName = sourceName;
                            sourceName = sourceName.Substring(0, sourceName.Length - 4); // remove .pst
                        }
                        // With no backslash in the path, sourceName stays empty and the
                        // destination ends in "/", e.g. "Inbox/".
                        string sDestination = txtFile.Text + "/" + sourceName;
                        currentExchangeFolderName = sDestination;

                        String rootUri = this.mailboxInfo.RootUri;
                        // When the root checkbox is ticked, items go straight into the mailbox
                        // root and no folder is created. Otherwise a folder named after
                        // sDestination is created under the root.
                        if (chxMailboxRoot.Checked)
                            targetExchangeFolder = Client.GetFolderInfo(rootUri);
                        else
                            targetExchangeFolder = Client.CreateFolder(rootUri, sDestination);

                        currentSourcePath = srcPstFiles[i];
                        // Opened outside the try, so if opening throws there is nothing to dispose
                        // and the per-file handler ends the run.
                        pst = PersonalStorage.FromFile(srcPstFiles[i]);
                        try
                        {
                            // Only the target folder is passed here; the destination path and
                            // every session argument are empty or null.
                            ReadFolderStructure(11, pst.RootFolder, pst, null, String.Empty,
                                  srcPstFiles[i], String.Empty, this.targetExchangeFolder, null, null, null, null);
                        }
                        finally
                        {
                            // Released also when the copy throws and the handler below ends the run.
                            pst.Dispose();
                        }
                        if (rerunRequired == true)
                            break;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        EndMigrationMethod();
                        return;
                    }
                }
				// Disposed once after the loop, also when a rerun is about to start.
				if (this.outputPst != null)
					this.outputPst.Dispose();

                if (rerunRequired == false)
                {
                    string finishedMessage;
                    if (stopRequested == true)
                        finishedMessage = "Process Completed successfully.";
                    else
                        finishedMessage = "The PST has been successfully uploaded into '";
                    string mailbox = txtFile.Text.Trim();
                    // With the root checkbox ticked, the message names no folder.
                    if (chxMailboxRoot.Checked == true)
                        mailbox = String.Empty;
                    finishedMessage +=
                       "EWS Mailbox. Folder: " + mailbox;
                    EndMigrationMethod();
                    MainWindow.TopMostMessageBox.Show(finishedMessage, messageCaption);
                    if (itemsSkipped == true)
                    {
                        finishedMessage = "Some items where already uploaded.";
                        MainWindow.TopMostMessageBox.Show(finishedMessage, messageCaption);
                    }
                }
                else
                {
                    try
                    {
                        rerunRequired = false;
                        isRerun = true;
                        // Same restart as in formStartImap, beginning again with the first file.
                        formStartEws();
                    }
                    catch
                    {
                        EndMigrationMethod();
                    }
                }
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
                EndMigrationMethod();
            }
		}


		/// <summary>
		/// Registers a COM DLL by running regsvr32 silently and waiting for it to finish. Only an
		/// exception from starting or waiting reaches the message box; the process's own result is
		/// not read.
		/// </summary>
		public static void RegisterDll(string filePath)
		{
			try
			{
				// The path is quoted so that a path with spaces reaches regsvr32 as one argument,
				// and /s keeps regsvr32 from showing its own dialogs.
				string strParam = "/s \"" + filePath + "\" ";
				Process oProc = new Process();
				oProc.StartInfo.FileName = "regsvr32";
				oProc.StartInfo.Arguments = strParam;
				oProc.StartInfo.UseShellExecute = false;
				oProc.StartInfo.CreateNoWindow = true;
				oProc.StartInfo.RedirectStandardOutput = true;

				oProc.Start();
				oProc.WaitForExit();

				oProc.Close();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}
		/// <summary>
		/// Tests whether a Redemption session can be created and logged on. If any step throws, it
		/// tries to register mapisync.dll so that a later attempt can succeed; when the DLL file is
		/// absent nothing is done and no message is shown.
		/// </summary>
		private void PrepareRedemptionSession()
		{
			try
			{
				Redemption.RDOSession Session1 = null;

				// The COM object is created from its class id. The cast and the calls below throw
				// if the class is not registered or the logon fails.
				Session1 = (Redemption.RDOSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("C80C3C90-F441-43B3-A94C-ED200E6C761F")));
                // Every logon argument is left at its default by passing Type.Missing.
                Session1.Logon(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // The check's session is closed before it is let go.
                Session1.Logoff();

				Session1 = null;
			}
			catch
			{
				// The folder name is joined without a separator, so strInstallationPath is
				// expected to end with one.
				string sAdditionalFolder = strInstallationPath + "ADDITIONAL";
				string sDll=sAdditionalFolder + "\\mapisync.dll";

                if (System.IO.File.Exists(sDll))
                {
                    RegisterDll(sDll);
                }
			}
		}
	}
}
