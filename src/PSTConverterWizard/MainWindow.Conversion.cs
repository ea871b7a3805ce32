/*
 * Converts the chosen source PST files into new PST output, writing either through a Redemption
 * RDOSession with added PST stores or through Aspose.Email's PersonalStorage. ConvertPstFiles
 * creates the output, opens each source in turn and passes it to ReadFolderStructure with the
 * current write target: an RDOFolder in Redemption mode, a FolderInfo otherwise. CheckPstSize
 * takes that write target by ref and, once the output file passes the chosen size, moves it to the
 * matching folder in a new numbered file. Both methods share form fields: outputPstPath and
 * outputDisplayName hold the base names, while currentOutputPstPath, currentDisplayName,
 * currentSourcePath and splitCounter track the file being written. ConvertPstFiles starts over
 * from scratch when rerunRequired is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using System.Diagnostics;
using Redemption;
using System.IO;
using System.Reflection;
namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// These values match cbSplit.SelectedIndex in CheckPstSize's switch; any other index keeps
        /// the 2 GiB default.
        /// </summary>
        private const int SPLIT_SIZE_2GB = 0;
        private const int SPLIT_SIZE_5GB = 1;
        private const int SPLIT_SIZE_10GB = 2;
        /// <summary>
        /// Compares the size of currentOutputPstPath with the limit chosen in cbSplit. When the
        /// limit is passed, it starts the next numbered output file and rebuilds strCurrentFolder's
        /// path inside it, so the caller's folderInfo_Write or RdoFolder points into the new file.
        /// Every exception is caught and dropped, so the caller gets no sign that a step failed.
        /// </summary>
        public void CheckPstSize(ref Aspose.Email.Storage.Pst.FolderInfo folderInfo_Write, string strTreePath, string strCurrentFolder, Aspose.Email.Storage.Pst.FolderInfo folderInfo, ref RDOFolder RdoFolder, RDOSession RdoSession)
        {
            try
            {
                // If the file is missing, FileInfo.Length throws and the outer catch ends the
                // method with nothing changed.
                long fileSize = new FileInfo(currentOutputPstPath).Length;
                // 2147483648 = 2 × 1024³ bytes, that is 2 GiB. It is the value used when cbSplit
                // has no matching index.
                long fLimitSize = 2147483648;


                switch (cbSplit.SelectedIndex)
                {
                    case SPLIT_SIZE_2GB:
                        {
                            fLimitSize = 2147483648;
                            break;
                        }
                    case SPLIT_SIZE_5GB:
                        {
                            // 5 × 1024³ = 5368709120 bytes.
                            fLimitSize = 5368709120;
                            break;
                        }
                    case SPLIT_SIZE_10GB:
                        {
                            // 10 × 1024³ = 10737418240 bytes.
                            fLimitSize = 10737418240;
                            break;
                        }
                }

                // The test is strictly greater, so a file of exactly the limit is not split.
                if (fileSize > fLimitSize)
                {
                    // The counter is raised before any name is built, so it numbers the file about
                    // to be created.
                    splitDone = true;
                    splitCounter++;

                    if (chxRedemption.Checked)
                    {
                        try
                        {
                            // Drops the last four characters, taken to be ".pst", and appends the
                            // counter: "C:\out\mail.pst" with splitCounter 2 gives
                            // "C:\out\mail_2.pst". The base is always outputPstPath, so suffixes
                            // never stack.
                            string strNewPst = outputPstPath;
                            strNewPst = strNewPst.Remove(strNewPst.Length - 4, 4);
                            strNewPst = strNewPst + "_" + splitCounter.ToString() + ".pst";
                            currentOutputPstPath = strNewPst;
                            string strFolder = string.Empty;
                            // The new file's top folder is named after the source file:
                            // "C:\in\archive.pst" gives "archive". With no backslash in the path,
                            // the name stays empty.
                            int lastIndex_FileName1 = currentSourcePath.LastIndexOf('\\');
                            if (lastIndex_FileName1 != -1)
                            {
                                strFolder = currentSourcePath.Substring(lastIndex_FileName1 + 1);
                                strFolder = strFolder.Substring(0, strFolder.Length - 4);
                            }
                            // The display name follows the same numbering, so "Mail" becomes
                            // "Mail_2".
                            string strDisplayName = outputDisplayName + "_" + splitCounter.ToString();
                            currentDisplayName = strDisplayName;

                            RdoSession.Stores.AddPSTStore(strNewPst, 1, strDisplayName); //Adding PST file to store

                            // "\\\\" in C# is two backslashes, so the path "\\Mail_2" reaches the
                            // new store's root by its display name. strPath then grows one segment
                            // at a time and serves as the fallback lookup.
                            string strPath = "\\\\" + strDisplayName;
                            RdoFolder = RdoSession.GetFolderFromPath(strPath);

                            //Create subfolder with new PST
                            try
                            {
                                // If Add throws, RdoFolder stays at the store root and the folders
                                // below are created directly under it.
                                topFolderName = strFolder;
                                RdoFolder = RdoFolder.Folders.Add(strFolder);
                                strPath = strPath + "\\" + strFolder;
                                splitTopRdoFolder = RdoFolder;
                            }
                            catch
                            {
                            }
                            try
                            {
                                // Walks strCurrentFolder one backslash-separated segment per pass;
                                // lastIndex_Folder starts at 1 only so the loop is entered. For
                                // "Top\Inbox\Sub", "Top" and "Inbox" go through the first branch
                                // and "Sub", with no backslash left, through the last pass.
                                string remainingPath = strCurrentFolder;
                                int lastIndex_Folder = 1;

                                while (lastIndex_Folder != -1)
                                {
                                    lastIndex_Folder = remainingPath.IndexOf('\\');

                                    if (lastIndex_Folder != -1)
                                    {
                                        string contentFolder = remainingPath.Substring(0, lastIndex_Folder);
                                        // Text from the first '!' onward is removed from the
                                        // segment, so "Inbox!7" becomes "Inbox".
                                        int markIndex = contentFolder.IndexOf('!', 0);

                                        if (markIndex != -1)
                                        {
                                            contentFolder = contentFolder.Remove(markIndex, contentFolder.Length - markIndex);
                                        }
                                        strPath = strPath + "\\" + contentFolder;
                                        try
                                        {
                                            // The folder type comes from the lower-cased name's
                                            // ending, tested in order. "unsent items" is checked
                                            // before "sent items" because it also ends with "sent
                                            // items". "notes" is checked first, so "Meeting Notes"
                                            // gets the notes type.
                                            if (contentFolder.ToLower().EndsWith("notes"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderNotes);
                                            else if (contentFolder.ToLower().EndsWith("tasks"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderTasks);
                                            else if (contentFolder.ToLower().EndsWith("inbox"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderInbox);
                                            else if (contentFolder.ToLower().EndsWith("deleted items"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderDeletedItems);
                                            else if (contentFolder.ToLower().EndsWith("drafts"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderDrafts);
                                            else if (contentFolder.ToLower().EndsWith("unsent items"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderOutbox);
                                            else if (contentFolder.ToLower().EndsWith("sent items") || contentFolder.ToLower().EndsWith("sent mail"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderSentMail);
                                            else if (contentFolder.ToLower().EndsWith("calendar logging_ids"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderCalendar);
                                            else if (contentFolder.ToLower().EndsWith("contacts"))
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder, rdoDefaultFolders.olFolderContacts);
                                            else
                                                RdoFolder = RdoFolder.Folders.Add(contentFolder);
                                        }
                                        catch
                                        {
                                            // When Add fails, the folder is looked up by the path
                                            // built so far, so an existing folder is reused. If
                                            // that lookup throws as well, the enclosing catch ends
                                            // the walk and RdoFolder stays at the last folder
                                            // reached.
                                            RdoFolder = RdoSession.GetFolderFromPath(strPath);
                                        }

                                        // Removes the segment and its backslash, so
                                        // "Top\Inbox\Sub" becomes "Inbox\Sub".
                                        remainingPath = remainingPath.Remove(0, lastIndex_Folder + 1);
                                    }
                                    else
                                    {
                                        // On the last segment, names still choose the mail folder
                                        // types. Calendar and contacts come from the source
                                        // folder's ContainerClass instead: exactly
                                        // "IPF.Appointment", or any class starting with
                                        // "IPF.Contact".
                                        int markIndex = remainingPath.IndexOf('!', 0);

                                        if (markIndex != -1)
                                        {
                                            remainingPath = remainingPath.Remove(markIndex, remainingPath.Length - markIndex);
                                        }
                                        string contentFolder = remainingPath;
                                        strPath = strPath + "\\" + remainingPath;
                                        try
                                        {
                                            if (contentFolder.ToLower().EndsWith("notes"))
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderNotes);
                                            else if (contentFolder.ToLower().EndsWith("tasks"))
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderTasks);
                                            else if (contentFolder.ToLower().EndsWith("inbox"))
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderInbox);
                                            else if (contentFolder.ToLower().EndsWith("deleted items"))
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderDeletedItems);
                                            else if (contentFolder.ToLower().EndsWith("drafts"))
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderDrafts);
                                            else if (contentFolder.ToLower().EndsWith("unsent items"))
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderOutbox);
                                            else if (contentFolder.ToLower().EndsWith("sent items") || contentFolder.ToLower().EndsWith("sent mail"))
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderSentMail);
                                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderCalendar);
                                            else if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath, rdoDefaultFolders.olFolderContacts);
                                            else
                                                RdoFolder = RdoFolder.Folders.Add(remainingPath);
                                        }
                                        catch
                                        {
                                            RdoFolder = RdoSession.GetFolderFromPath(strPath);
                                        }
                                    }
                                }


                            }
                            catch
                            {

                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // The previous output is disposed before the next numbered file is created
                        // in Unicode format, using the same naming as the Redemption branch.
                        outputPst.Dispose();
                        string strNewPst = outputPstPath;
                        strNewPst = strNewPst.Remove(strNewPst.Length - 4, 4);
                        strNewPst = strNewPst + "_" + splitCounter.ToString() + ".pst";
                        currentOutputPstPath = strNewPst;
                        outputPst = PersonalStorage.Create(strNewPst, FileFormatVersion.Unicode);
                        // The store's display name gets the same suffix, for example "Mail_2" for
                        // counter 2.
                        string strPath = outputDisplayName + "_" + splitCounter.ToString();
                        outputPst.Store.ChangeDisplayName(strPath);
                        string strFolder = string.Empty;
                        int lastIndex_FileName1 = currentSourcePath.LastIndexOf('\\');
                        if (lastIndex_FileName1 != -1)
                        {
                            strFolder = currentSourcePath.Substring(lastIndex_FileName1 + 1);
                            strFolder = strFolder.Substring(0, strFolder.Length - 4);
                        }
                        try
                        {
                            // The top folder is named after the source file, as in the Redemption
                            // branch, and splitTopFolder records it.
                            folderInfo_Write = outputPst.RootFolder.AddSubFolder(strFolder);
                            splitTopFolder = folderInfo_Write;
                        }
                        catch
                        {

                        }
                        try
                        {
                            // Same segment walk as the Redemption branch, but existing subfolders
                            // are found with GetSubFolder instead of catching a failed add.
                            // Segments are used as they are given.
                            string remainingPath = strCurrentFolder;
                            int lastIndex_Folder = 1;

                            while (lastIndex_Folder != -1)
                            {
                                lastIndex_Folder = remainingPath.IndexOf('\\');
                                FolderInfo SourceFolder = null;

                                if (lastIndex_Folder != -1)
                                {
                                    string contentFolder = remainingPath.Substring(0, lastIndex_Folder);

                                    // A null result means the folder is missing, so it is created.
                                    // Otherwise it is reused, so walking a path that already
                                    // exists adds no duplicates.
                                    SourceFolder = folderInfo_Write.GetSubFolder(contentFolder);

                                    if (SourceFolder == null)
                                    {
                                        folderInfo_Write = folderInfo_Write.AddSubFolder(contentFolder);

                                    }
                                    else
                                    {
                                        folderInfo_Write = SourceFolder;
                                    }

                                    remainingPath = remainingPath.Remove(0, lastIndex_Folder + 1);
                                }
                                else
                                {
                                    SourceFolder = folderInfo_Write.GetSubFolder(remainingPath);

                                    if (SourceFolder == null)
                                    {
                                        // Only the last segment gets a container class from the
                                        // source folder: contacts for any class starting with
                                        // "IPF.Contact", appointment for exactly
                                        // "IPF.Appointment", and the default otherwise.
                                        if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(remainingPath, "IPF.Contact");
                                        else if (folderInfo.ContainerClass == "IPF.Appointment")
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(remainingPath, "IPF.Appointment");
                                        else
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(remainingPath);
                                    }
                                    else
                                    {
                                        folderInfo_Write = SourceFolder;
                                    }
                                }

                            }



                        }
                        catch
                        {

                        }
                    }
                }



            }
            catch
            {

            }
        }
        /// <summary>
        /// Converts every file in srcPstFiles. The output goes either into one shared output file,
        /// with a top folder per source, or into one output file per source, depending on the
        /// checkbox. Writing goes through either Redemption or Aspose.Email. Each source file is
        /// handled in its own try, so one failing file does not stop the rest.
        /// </summary>
        private void ConvertPstFiles()
        {
            try
            {
                // In Aspose mode this stays null and is still passed to ReadFolderStructure.
                RDOSession rdoSession = null;

                if (chxRedemption.Checked)
                {
                    // topFolderName and currentDisplayName are cleared so that nothing from an
                    // earlier run carries over.
                    PrepareRedemptionSession();
                    topFolderName = string.Empty;
                    currentDisplayName = string.Empty;
                    try
                    {
                        // Creates the session as a COM object from its class id and logs on with
                        // every optional argument passed as Missing.Value. Any failure shows a
                        // message and ends the run before any output exists.
                        rdoSession = (RDOSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("C80C3C90-F441-43B3-A94C-ED200E6C761F")));
                        rdoSession.Logon(Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    }
                    catch
                    {
                        MessageBox.Show("Unable to log on to the Redemption session.");
                        return;
                    }
                }

                RDOFolder rdoFolder = null;
                RDOFolder rdoRootFolder = null;

                // Shared-output mode: one output file is opened before the loop, and each source
                // later gets its own top folder inside it.
                if (!chxPstPerSource.Checked)
                {
                    if (chxRedemption.Checked)
                    {
                        try
                        {
                            outputPstPath = txtFile.Text;
                            currentOutputPstPath = outputPstPath;
                            // browserDialog.FileName becomes the store's display name and is how
                            // the store root is reached. If this block fails, rdoRootFolder stays
                            // null; adding a source's top folder then throws twice, and the loop's
                            // catch skips that source.
                            outputDisplayName = browserDialog.FileName;
                            currentDisplayName = browserDialog.FileName;
                            rdoSession.Stores.AddPSTStore(txtFile.Text.Trim(), 1, browserDialog.FileName); //Adding PST file to store
                            string strPath = "\\\\" + browserDialog.FileName;
                            rdoFolder = rdoSession.GetFolderFromPath(strPath);
                            rdoRootFolder = rdoFolder;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        outputPstPath = txtFile.Text;
                        currentOutputPstPath = outputPstPath;
                        outputDisplayName = browserDialog.FileName;
                        outputPst = PersonalStorage.Create(txtFile.Text.Trim(), FileFormatVersion.Unicode);
                        outputPst.Store.ChangeDisplayName(outputDisplayName);
                    }
                }

                for (int index = 0; index < srcPstFiles.Count; index++)
                {
                    try
                    {
                        // The stop flag is checked only before each source, so a source that has
                        // already started runs to its end.
                        if (stopRequested)
                            break;

                        PersonalStorage sourceStorage = null;
                        string strFolder = string.Empty;
                        // Gives the source file name without its last four characters:
                        // "C:\in\a.pst" gives "a".
                        int lastIndex_SourceFile = srcPstFiles[index].LastIndexOf('\\');
                        if (lastIndex_SourceFile != -1)
                        {
                            strFolder = srcPstFiles[index].Substring(lastIndex_SourceFile + 1);
                            strFolder = strFolder.Substring(0, strFolder.Length - 4);
                        }
                        // Stays null in Redemption mode, where rdoFolder is the write target
                        // instead.
                        FolderInfo folderInfo_Write = null;

                        if (chxPstPerSource.Checked)
                        {
                            if (chxRedemption.Checked)
                            {
                                // With txtFile "C:\out\all.pst" and source "a.pst", the candidate
                                // is "C:\out\all_a.pst".
                                string strNewPst = txtFile.Text.Substring(0, txtFile.Text.Length - 4);
                                strNewPst = strNewPst + "_" + strFolder + ".pst";
                                if (File.Exists(strNewPst))
                                {
                                    // At most 100 candidates are tried. Each one appends to the
                                    // previous strFolder, so the names run "all_a_0.pst",
                                    // "all_a_0_1.pst", and so on. strFolder keeps the final
                                    // suffix, which also goes into the display name.
                                    for (int count = 0; count < 100; count++)
                                    {
                                        strNewPst = txtFile.Text.Substring(0, txtFile.Text.Length - 4);
                                        strFolder = strFolder + "_" + count.ToString();
                                        strNewPst = strNewPst + "_" + strFolder + ".pst";
                                        if (!File.Exists(strNewPst))
                                            break;
                                    }
                                }
                                string strDisplayName = browserDialog.FileName + "_" + strFolder;
                                // These become the base names CheckPstSize uses when it splits
                                // this source's output.
                                outputPstPath = strNewPst;
                                currentOutputPstPath = outputPstPath;
                                outputDisplayName = strDisplayName;
                                currentDisplayName = strDisplayName;
                                rdoSession.Stores.AddPSTStore(strNewPst, 1, strDisplayName); //Adding PST file to store
                                string strPath = "\\\\" + strDisplayName;
                                rdoFolder = rdoSession.GetFolderFromPath(strPath);
                            }
                            else
                            {
                                // Releases the previous source's output file before the next one
                                // is created.
                                if (outputPst != null)
                                    outputPst.Dispose();
                                string strNewPst = txtFile.Text.Substring(0, txtFile.Text.Length - 4);
                                strNewPst = strNewPst + "_" + strFolder + ".pst";
                                if (File.Exists(strNewPst))
                                {
                                    for (int count = 0; count < 100; count++)
                                    {
                                        strNewPst = txtFile.Text.Substring(0, txtFile.Text.Length - 4);
                                        strFolder = strFolder + "_" + count.ToString();
                                        strNewPst = strNewPst + "_" + strFolder + ".pst";
                                        if (!File.Exists(strNewPst))
                                            break;
                                    }
                                }
                                string strDisplayName = browserDialog.FileName + "_" + strFolder;
                                outputPstPath = strNewPst;
                                currentOutputPstPath = outputPstPath;
                                outputDisplayName = strDisplayName;
                                outputPst = PersonalStorage.Create(strNewPst.Trim(), FileFormatVersion.Unicode);
                                outputPst.Store.ChangeDisplayName(strDisplayName);
                                // In per-source mode, items are written straight under the root,
                                // with no top folder named after the source.
                                folderInfo_Write = outputPst.RootFolder;
                            }
                        }
                        else
                        {
                            if (chxRedemption.Checked)
                            {
                                // Every source starts from the shared store's root, because
                                // rdoFolder is cleared after each source.
                                rdoFolder = rdoRootFolder;
                                try
                                {
                                    topFolderName = strFolder;
                                    rdoFolder = rdoFolder.Folders.Add(strFolder);
                                }
                                catch
                                {
                                    // The second attempt appends the loop index: "a" at index 3
                                    // becomes "a_3". This attempt is not guarded, so if it fails
                                    // the loop's catch skips the source.
                                    strFolder = strFolder + "_" + index.ToString();
                                    topFolderName = strFolder;
                                    rdoFolder = rdoFolder.Folders.Add(strFolder);
                                }
                            }
                            else
                            {
                                try
                                {
                                    folderInfo_Write = outputPst.RootFolder.AddSubFolder(strFolder);
                                }
                                catch
                                {
                                    strFolder = strFolder + "_" + index.ToString();
                                    folderInfo_Write = outputPst.RootFolder.AddSubFolder(strFolder);
                                }
                            }
                        }

                        // Must be set before reading starts, because CheckPstSize names a split
                        // file's top folder from it.
                        currentSourcePath = srcPstFiles[index];
                        sourceStorage = PersonalStorage.FromFile(srcPstFiles[index]);
                        try
                        {
                            // Both write targets are passed; the one for the unused back end is
                            // null.
                            ReadFolderStructure(0, sourceStorage.RootFolder, sourceStorage, folderInfo_Write, "", srcPstFiles[index], "", null, null, rdoFolder, rdoSession, null);
                        }
                        finally
                        {
                            // The source file is released before the next one opens, also when
                            // ReadFolderStructure throws.
                            sourceStorage.Dispose();
                        }
                        // Cleared so that the next source gets a fresh target: the shared root in
                        // shared mode, the new store in per-source mode.
                        if (rdoFolder != null)
                            rdoFolder = null;

                        // rerunRequired is set elsewhere. Breaking here skips the remaining
                        // sources and leads to the rerun branch below.
                        if (rerunRequired)
                            break;
                    }
                    catch (System.Exception Exe)
                    {
                        // The file is skipped: it is logged, and the run's end says that some
                        // items could not be converted.
                        itemsSkipped = true;
                        WriteLogs("Skipped " + srcPstFiles[index] + ": " + Exe.Message);
                    }
                }

                // Releases the last Aspose output so the file is complete before it is reported or
                // deleted.
                if (outputPst != null)
                    outputPst.Dispose();

                if (!rerunRequired)
                {
                    string messageText = string.Empty;
                    if (stopRequested)
                        messageText = "Folder structure not retained with Redemption.";
                    else
                        messageText = "Folder structure retained with Redemption.";
                    string openAfterMigration = txtFile.Text.Trim();
                    // In per-source mode the file reported is the last one written. In split mode
                    // it is the first numbered one: the last four characters are replaced by "_1.pst".
                    if (chxPstPerSource.Checked)
                        openAfterMigration = outputPstPath;
                    else if (chxSplit.Checked)
                    {
                        openAfterMigration = openAfterMigration.Substring(0, openAfterMigration.Length - 4);
                        openAfterMigration += "_1.pst";
                    }
                    messageText += "Migration complete. " + openAfterMigration;
                    // The output's folder, with its trailing backslash: "C:\out\all.pst" gives
                    // "C:\out\". With no backslash it stays empty, Directory.Exists fails, and
                    // Explorer is not opened.
                    string PSTPath = string.Empty;
                    int lastIndex_FileName = txtFile.Text.LastIndexOf('\\');
                    if (lastIndex_FileName != -1)
                    {
                        PSTPath = txtFile.Text;
                        PSTPath = PSTPath.Remove(lastIndex_FileName + 1);
                    }
                    // Controls are reset and the session logged off before the messages, which
                    // block until they are dismissed.
                    ResetControls();
                    if (chxRedemption.Checked && rdoSession != null)
                    {
                        rdoSession.Logoff();
                        rdoSession = null;
                    }
                    MainWindow.TopMostMessageBox.Show(messageText, messageCaption);
                    if (itemsSkipped)
                    {
                        messageText = "Some items could not be converted.";
                        MainWindow.TopMostMessageBox.Show(messageText, messageCaption);
                    }
                    if (Directory.Exists(PSTPath))
                    {
                        Process.Start("explorer.exe", PSTPath);
                    }
                }
                else
                {
                    try
                    {
                        // The flags are reset before the recursive call, so the nested run only
                        // reruns again if rerunRequired is set anew. isRerun is read elsewhere.
                        rerunRequired = false;
                        isRerun = true;
                        // The Redemption session lets go of the partial output first, as at the
                        // end of a run; the next run logs on again.
                        if (chxRedemption.Checked && rdoSession != null)
                        {
                            rdoSession.Logoff();
                            rdoSession = null;
                        }
                        // Deletes only outputPstPath, the last base file named, then runs the
                        // whole conversion again, nested inside this call.
                        File.Delete(outputPstPath);
                        ConvertPstFiles();
                    }
                    catch (System.Exception Exe)
                    {
                        // A failure during the rerun shows its message and restores the controls.
                        MessageBox.Show(Exe.Message);
                        ResetControls();
                    }
                }
            }
            catch (System.Exception Exe)
            {
                // Any failure outside the per-source try, such as creating the shared output, ends
                // the run with a message and reset controls.
                MessageBox.Show(Exe.Message);
                ResetControls();
            }
        }
    }
}
