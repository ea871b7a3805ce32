/*
 * Checks IMAP credentials for the mail-to-IMAP modes (temptypeid 24 to 27) before starting a
 * migration on a worker thread, and also picks the output path for other modes.
 * MigrationWorker_DoWork sends modes 24 to 27 to either ChilkatImapOption or AsposeImapOption,
 * depending on the chxChilkat checkbox, and every other mode to Office365Option. Both check
 * methods read the form fields into the shared imapServer, imapPort, userName and userPassword
 * fields, and call MigrationStartMethod only when the check succeeds; every failure path shows a
 * message and calls EndMigrationMethod. MigrationStartMethod marshals itself onto the UI thread,
 * locks the input controls and starts RunMigration on migrationThread. GetPath fills txtFile from
 * a folder or file dialog with a timestamped default name.
 */
using System;using System.ComponentModel;using System.Windows.Forms;using System.IO;using System.Threading;using Aspose.Email.Clients.Imap;namespace PSTConverterWizard{public partial class MainWindow : Form{public void ChilkatImapOption()
		{
		String message;
		try{
		// Blank or whitespace-only credentials stop the check here, before any network call, with
		// a mode-specific hint about app passwords.
		if (txtUserName.Text.Trim() == ""||txtPassword.Text.Trim() == ""){message = "";
		if (temptypeid == 24){message = "Migrating Office 365 emails to Gmail Workspace requires the Gmail 'app password.'\r\nIf you have not yet set up an app password, please follow Google's instructions at:\r\n\r\n     https://support.google.com/accounts/answer/185833?hl=en\r\n\r\n";}
		
		else if (temptypeid == 25)
		{message = "Migrating Office 365 emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (temptypeid == 26)
		{message = "Migrating Exchange emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (temptypeid == 27)
		{message = "Migrating server mail to Microsoft 365 requires the Microsoft 365 username and 'app password.'\r\n\r\n";}
		System.Windows.Forms.MessageBox.Show(message, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		
		Chilkat.Imap imap;bool success;
		try{
		// Creating and unlocking the client is checked before any settings are read; an unlock
		// failure and a thrown exception both show the same error and return.
		imap = new Chilkat.Imap();success = imap.UnlockComponent("CHILKAT_IMAP_UNLOCK_CODE");if (!success){
		System.Windows.Forms.MessageBox.Show("Chilkart IMAP not recognizing blank mail check", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);return;}}
		catch{
		System.Windows.Forms.MessageBox.Show("Chilkart IMAP not recognizing blank mail check", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);return;}
		
		try{
		
		LoadProxySettings(-1);
		
		// Modes 24 and 25 connect to imap.gmail.com and mode 26 to imap.mail.me.com, all on port
		// 993 over SSL.
		if (temptypeid == 24||temptypeid == 25){imapServer = "imap.gmail.com";imapPort = 993;}
		
		else if (temptypeid == 26){imapServer = "imap.mail.me.com";imapPort = 993;}
		
		else if (temptypeid == 27){if (txtServer.Text.Trim() == "" || txtPort.Text.Trim() == ""){message = "";if (txtServer.Text.Trim() == ""){message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14855);}else{message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14912);}
		System.Windows.Forms.MessageBox.Show(message, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		// TryParse writes 0 to imapPort when the text is not a whole number, for example "99x", so
		// the later Connect uses port 0 rather than throwing here.
		imapServer = txtServer.Text;int.TryParse(txtPort.Text, out imapPort);}
		
		// These shared fields are set before the check, so RunMigration later sees the same
		// credentials that were tested.
		userName = txtUserName.Text;userPassword = txtPassword.Text;
		
		// SSL is always on, including for a user-entered server and port in mode 27.
		imap.Ssl = true;imap.Port = imapPort;success = imap.Connect(imapServer);

		bool success2 = true;

		// Login is tried only after Connect succeeds. success2 starts as true so that a failed
		// Connect alone still reaches the failure branch below. The session is closed straight
		// away, whether the login passed or not, because this is only a credential check; the
		// transfer runs later on its own thread.
		if (success == true){success2 = imap.Login(userName, userPassword);imap.Disconnect();}

		// The mode-specific warnings here match the ones in the catch below, so a refused login
		// and a thrown exception look the same to the user.
		if (success == false||success2 == false){if (temptypeid == 24||temptypeid == 25){System.Windows.Forms.MessageBox.Show("Please check not to enter header 'tags' in these fields if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (temptypeid == 26){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (temptypeid == 27){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		EndMigrationMethod();return;}
		}
		
		catch (Exception){if (temptypeid == 24||temptypeid == 25){System.Windows.Forms.MessageBox.Show("Please check not to enter header 'tags' in these fields if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (temptypeid == 26){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (temptypeid == 27){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		EndMigrationMethod();return;}
		
		// Reached only after the blank-field check, the unlock, the connect and the login have all
		// passed.
		MigrationStartMethod();}

		catch (Exception)
		{message = "Please enter username, password, server name, and port number properly.";System.Windows.Forms.MessageBox.Show(message, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();}}
		
		/// <summary>
		/// Does the same credential check with the Aspose client, and also makes sure the
		/// destination folder named in txtFile exists on the target server, renaming it when
		/// creation fails.
		/// </summary>
		public void AsposeImapOption()
		{
		ImapClient imapClient = null;String message;
		
		try{
		if (txtUserName.Text.Trim() == ""||txtPassword.Text.Trim() == ""){message = "";
		if (temptypeid == 24)
		{message = "Migrating Office 365 emails to Gmail Workspace requires the Gmail 'app password.'\r\nIf you have not yet set up an app password, please follow Google's instructions at:\r\n\r\n     https://support.google.com/accounts/answer/185833?hl=en\r\n\r\n";}
		
		else if (temptypeid == 25)
		{message = "Migrating Office 365 emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (temptypeid == 26)
		{message = "Migrating Exchange emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (temptypeid == 27)
		{message = "Migrating server mail to Microsoft 365 requires the Microsoft 365 username and 'app password.'\r\n\r\n";}
		System.Windows.Forms.MessageBox.Show(message, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		
		// Read before the inner try so that the retry in the catch below can reset
		// destinationFolder back to the typed name.
		string destinationFolder = txtFile.Text;
		
		try{
		
		LoadProxySettings(-1);
		
		string O365DefaultServer = "";
		
		// For modes 24 to 26 the string "outlook.office365.com" is kept in O365DefaultServer and
		// is used below as a suffix for the login name.
		if (temptypeid == 24||temptypeid == 25)
		{O365DefaultServer = "outlook.office365.com";imapServer = "imap.gmail.com";imapPort = 993;}
		
		else if (temptypeid == 26)
		{O365DefaultServer = "outlook.office365.com";imapServer = "imap.mail.me.com";imapPort = 993;}
		
		else if (temptypeid == 27)
		{if (txtServer.Text.Trim() == "" || txtPort.Text.Trim() == ""){message = "";if (txtServer.Text.Trim() == ""){message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14855);}else{message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14912);}
		System.Windows.Forms.MessageBox.Show(message, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		O365DefaultServer = "";imapServer = txtServer.Text;int.TryParse(txtPort.Text, out imapPort);}
		
		userName = txtUserName.Text;userPassword = txtPassword.Text;string username = userName;
		
		// For modes 24 to 26, a user name that does not already contain "outlook.office365.com"
		// has that text appended, and the changed name is kept in username.
		if (userName.ToLower().Trim().Contains(O365DefaultServer)){imapClient = new ImapClient(imapServer, imapPort, username, userPassword);}
		else{
		imapClient = new ImapClient(imapServer, imapPort, username + O365DefaultServer, userPassword);username = username + O365DefaultServer;}
		
		// Both timeouts are 40000 ms, or 40 seconds. GetFolderInfo("INBOX") forces a round trip,
		// so bad credentials throw here and reach the retry catch.
		imapClient.Timeout = 40000;imapClient.ConnectionTimeout = 40000;imapClient.GetFolderInfo("INBOX");

		// If creating the folder throws, a second attempt uses a "Migrated_" prefix. For example,
		// "Archive" becomes "Migrated_Archive", and the form and destinationFolderChanged are
		// updated to match.
		if (!imapClient.ExistFolder(destinationFolder)){
		try{imapClient.CreateFolder(destinationFolder);}
		
		catch{destinationFolder = "Migrated_" + destinationFolder;imapClient.CreateFolder(destinationFolder);
		UpdateDestinationFolder(destinationFolder);destinationFolderChanged = true;}}
		// userName is replaced by the name that actually logged in, which may carry the appended
		// suffix, so RunMigration uses the same login.
		imapClient.Dispose();userName = username;}
		
		catch (Exception){try{destinationFolder = txtFile.Text;imapClient.Dispose();imapClient = new ImapClient(imapServer, imapPort, userName, userPassword);imapClient.Timeout = 15000;imapClient.ConnectionTimeout = 15000;imapClient.GetFolderInfo("INBOX");
		if (!imapClient.ExistFolder(destinationFolder)){
		try{imapClient.CreateFolder(destinationFolder);}
		catch{destinationFolder = "Migrated_" + destinationFolder;imapClient.CreateFolder(destinationFolder);
		UpdateDestinationFolder(destinationFolder);destinationFolderChanged = true;}}
		imapClient.Dispose();}
		
		catch{if (imapClient != null){imapClient.Dispose();}if (temptypeid == 24||temptypeid == 25){System.Windows.Forms.MessageBox.Show("Please check not to enter header 'tags' in these fields if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}
		else if (temptypeid == 26){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}
		else if (temptypeid == 27){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}
		EndMigrationMethod();return;}}
		// Reached only when one of the two attempts connected and prepared the destination folder.
		MigrationStartMethod();}

		catch (Exception)
		{message = "Please enter username, password, server name, and port number properly.";System.Windows.Forms.MessageBox.Show(message, messageCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();}}
		
		/// <summary>
		/// When called from a worker thread, it re-invokes itself on the UI thread through
		/// MigrationStartDelegate, because the button and textbox changes must run on the thread
		/// that owns the form.
		/// </summary>
		private void MigrationStartMethod()
		{try{if (!InvokeRequired){
		
		btnStop.Enabled = true;
		
			migrationThread = new Thread(new ThreadStart(this.RunMigration));

		// The input fields and the Migrate button are disabled before the thread starts, so the
		// credentials used by RunMigration cannot be edited while it runs.
		if (migrationThread != null){btnStop.Text = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(1874);btnMigrate.Enabled = false;txtUserName.Enabled = false;txtPassword.Enabled = false;txtServer.Enabled = false;txtPort.Enabled = false;}migrationThread.Start();}
		
		else{
		this.Invoke(new MigrationStartDelegate(MigrationStartMethod));}}

		catch{EndMigrationMethod();}}
		
		/// <summary>
		/// Runs on the background worker, so the check methods called here reach the UI only
		/// through MigrationStartMethod's Invoke or through message boxes. Any exception that
		/// escapes is discarded.
		/// </summary>
		private void MigrationWorker_DoWork(object sender, DoWorkEventArgs e)
		{
		try{if (temptypeid == 24||temptypeid == 25||temptypeid == 26||temptypeid == 27){if (!chxChilkat.Checked){AsposeImapOption();}else{ChilkatImapOption();}}else{Office365Option();}}
		catch{}}
		
		/// <summary>
		/// Modes 4 and 16 pick a file and all other modes pick a folder. The timestamp format
		/// yyyy.MM.dd.tt.hh.mm.ss puts the AM/PM designator before a 12-hour hour, so names made at
		/// the same clock time in the morning and the afternoon stay distinct.
		/// </summary>
		private void GetPath(object sender, System.EventArgs e)
		{
		string stamp, path;
		// Except in mode 19, a new "converted_file_" subfolder with the timestamp is created at
		// once under the chosen folder. Mode 19 uses the chosen folder as it is and also stores it
		// in selectedFolderPath.
		if (temptypeid != 4 && temptypeid != 16){if (folderBrowserDialog.ShowDialog() == DialogResult.OK){stamp = DateTime.Now.ToString("yyyy.MM.dd.tt.hh.mm.ss");path = folderBrowserDialog.SelectedPath;if (temptypeid != 19){path = path + "\\converted_file_" + stamp;Directory.CreateDirectory(path);}else{selectedFolderPath = path;}txtFile.Text = path;outputFolderPrefix = "\\converted_file_";}}else{if (temptypeid == 4){stamp = DateTime.Now.ToString("yyyy.MM.dd.tt.hh.mm.ss");
		// Mode 4 puts the suggested name back after the dialog closes, so the next time it opens
		// it shows the default name again rather than the last chosen file.
		string suggestedName = @"\converted_file_" + stamp;browserDialog.FileName = suggestedName;if (browserDialog.ShowDialog() == DialogResult.OK){txtFile.Text = browserDialog.FileName;browserDialog.FileName = suggestedName;outputFolderPrefix = "";}}else{if (temptypeid == 16){stamp = DateTime.Now.ToString("yyyy.MM.dd.tt.hh.mm.ss");
		// Mode 16 limits the dialog to .pst files, and this filter stays on browserDialog for
		// later uses.
		string suggestedName = @"\converted_file_" + stamp;browserDialog.FileName = suggestedName;browserDialog.Filter = "Pst files (*.pst)|*.pst";if (browserDialog.ShowDialog() == DialogResult.OK){txtFile.Text = browserDialog.FileName;outputFolderPrefix = "";}}}}
		}
		/// <summary>
		/// Lets MigrationStartMethod be passed to Control.Invoke when it is called from off the UI
		/// thread.
		/// </summary>
		delegate void MigrationStartDelegate();
		}
		}
