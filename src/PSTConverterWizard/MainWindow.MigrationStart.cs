using System;using System.ComponentModel;using System.Windows.Forms;using System.IO;using System.Threading;using Aspose.Email.Clients.Imap;namespace PSTConverterWizard{public partial class MainWindow : Form{public void IMAPOption()
		{
		String message;
		try{
		// Empty or whitespace-only login or password stops the run before any network call. The
		// message is picked by mode, and for any other mode it stays empty.
		if (c413d601d3ada40c783e4dc6dfd452918.Text.Trim() == ""||ccffcacda766f3d7f970ac9650c58c68e.Text.Trim() == ""){message = "";
		if (c20bd3762d36f6c257349b5df72a0e3b4 == 24){message = "Migrating Office 365 emails to Gmail Workspace requires the Gmail 'app password.'\r\nIf you have not yet set up an app password, please follow Google's instructions at:\r\n\r\n     https://support.google.com/accounts/answer/185833?hl=en\r\n\r\n";}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 25)
		{message = "Migrating Office 365 emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 26)
		{message = "Migrating Exchange emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 27)
		{message = "Migrating server mail to Microsoft 365 requires the Microsoft 365 username and 'app password.'\r\n\r\n";}
		System.Windows.Forms.MessageBox.Show(message, c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		
		Chilkat.Imap imap;bool success;
		try{
		// If the component fails to unlock, the method returns without calling EndMigrationMethod,
		// unlike the other early exits.
		imap = new Chilkat.Imap();success = imap.UnlockComponent("CHILKAT_IMAP_UNLOCK_CODE");if (!success){
		System.Windows.Forms.MessageBox.Show("Chilkart IMAP not recognizing blank mail check", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Error);return;}}
		catch{
		System.Windows.Forms.MessageBox.Show("Chilkart IMAP not recognizing blank mail check", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Error);return;}
		
		string destinationFolder = c2f231968649a9adc3735f3fa53e7ceee.Text;
		
		try{
		
		LoadProxySettings(-1);
		
		string O365DefaultServer = "";
		
		// Modes 24 and 25 connect to imap.gmail.com and mode 26 to imap.mail.me.com, all on port
		// 993 over SSL. The office365 host is used only as a suffix for login names.
		if (c20bd3762d36f6c257349b5df72a0e3b4 == 24||c20bd3762d36f6c257349b5df72a0e3b4 == 25){O365DefaultServer = "outlook.office365.com";c475d2682931a7c682c506b9c7fb60ed9 = "imap.gmail.com";c2479f75b5cf656dca84a02169cee41b8 = 993;}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 26){O365DefaultServer = "outlook.office365.com";c475d2682931a7c682c506b9c7fb60ed9 = "imap.mail.me.com";c2479f75b5cf656dca84a02169cee41b8 = 993;}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 27){if (cfceabc4b3c4c91722ab84be169ccd6ec.Text.Trim() == "" || cb1a04272f1b1607ce15d7a473c004e8a.Text.Trim() == ""){message = "";if (cfceabc4b3c4c91722ab84be169ccd6ec.Text.Trim() == ""){message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14855);}else{message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14912);}
		System.Windows.Forms.MessageBox.Show(message, c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		// Mode 27 takes its host and port from the form fields. TryParse leaves the port at 0 for
		// non-numeric text, so a bad port shows up as a failed Connect, not as an exception here.
		O365DefaultServer = "";c475d2682931a7c682c506b9c7fb60ed9 = cfceabc4b3c4c91722ab84be169ccd6ec.Text;int.TryParse(cb1a04272f1b1607ce15d7a473c004e8a.Text, out c2479f75b5cf656dca84a02169cee41b8);}
		
		cc23d8f504bc6c5d9e9ea7c9af32282f1 = c413d601d3ada40c783e4dc6dfd452918.Text;c299ab74be697e300b9b7a6da1687563a = ccffcacda766f3d7f970ac9650c58c68e.Text;string username = cc23d8f504bc6c5d9e9ea7c9af32282f1;
		
		// Ssl and Port must be set before Connect, because Connect uses them to open the session.
		imap.Ssl = true;imap.Port = c2479f75b5cf656dca84a02169cee41b8;success = imap.Connect(c475d2682931a7c682c506b9c7fb60ed9);

		bool success2 = true;

		// Login is tried only after Connect succeeds. success2 starts as true so that a failed
		// Connect alone still reaches the failure branch below. The session is closed straight
		// away, whether the login passed or not, because this is only a credential check; the
		// transfer runs later on its own thread.
		if (success == true){success2 = imap.Login(username, c299ab74be697e300b9b7a6da1687563a);bool g = imap.Disconnect();}

		if (success == false||success2 == false){if (c20bd3762d36f6c257349b5df72a0e3b4 == 24||c20bd3762d36f6c257349b5df72a0e3b4 == 25){System.Windows.Forms.MessageBox.Show("Please check not to enter header 'tags' in these fields if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 26){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 27){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		EndMigrationMethod();return;}
		
		cc23d8f504bc6c5d9e9ea7c9af32282f1 = username;}
		
		catch (Exception){if (c20bd3762d36f6c257349b5df72a0e3b4 == 24||c20bd3762d36f6c257349b5df72a0e3b4 == 25){System.Windows.Forms.MessageBox.Show("Please check not to enter header 'tags' in these fields if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 26){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 27){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}

		EndMigrationMethod();return;}
		
		MigrationStartMethod();}

		catch (Exception)
		{message = "Please enter username, password, server name, and port number properly.";System.Windows.Forms.MessageBox.Show(message, c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();}}
		
		/// <summary>
		/// Checks the destination account and makes sure the destination folder exists, then starts
		/// the migration thread. For every exit other than a successful start, EndMigrationMethod
		/// is called.
		/// </summary>
		public void GmailOption()
		{
		ImapClient imapClient = null;String message;
		
		try{
		if (c413d601d3ada40c783e4dc6dfd452918.Text.Trim() == ""||ccffcacda766f3d7f970ac9650c58c68e.Text.Trim() == ""){message = "";
		if (c20bd3762d36f6c257349b5df72a0e3b4 == 24)
		{message = "Migrating Office 365 emails to Gmail Workspace requires the Gmail 'app password.'\r\nIf you have not yet set up an app password, please follow Google's instructions at:\r\n\r\n     https://support.google.com/accounts/answer/185833?hl=en\r\n\r\n";}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 25)
		{message = "Migrating Office 365 emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 26)
		{message = "Migrating Exchange emails to iCloud Mail requires the iCloud 'app password.'\r\nIf you have not yet set up an app password, please follow Apple's instructions at:\r\n\r\n     https://support.apple.com/en-gb/HT204397\r\n\r\n";}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 27)
		{message = "Migrating server mail to Microsoft 365 requires the Microsoft 365 username and 'app password.'\r\n\r\n";}
		System.Windows.Forms.MessageBox.Show(message, c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		
		string destinationFolder = c2f231968649a9adc3735f3fa53e7ceee.Text;
		
		try{
		
		LoadProxySettings(-1);
		
		string O365DefaultServer = "";
		
		if (c20bd3762d36f6c257349b5df72a0e3b4 == 24||c20bd3762d36f6c257349b5df72a0e3b4 == 25)
		{O365DefaultServer = "outlook.office365.com";c475d2682931a7c682c506b9c7fb60ed9 = "imap.gmail.com";c2479f75b5cf656dca84a02169cee41b8 = 993;}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 26)
		{O365DefaultServer = "outlook.office365.com";c475d2682931a7c682c506b9c7fb60ed9 = "imap.mail.me.com";c2479f75b5cf656dca84a02169cee41b8 = 993;}
		
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 27)
		{if (cfceabc4b3c4c91722ab84be169ccd6ec.Text.Trim() == "" || cb1a04272f1b1607ce15d7a473c004e8a.Text.Trim() == ""){message = "";if (cfceabc4b3c4c91722ab84be169ccd6ec.Text.Trim() == ""){message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14855);}else{message = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(14912);}
		System.Windows.Forms.MessageBox.Show(message, c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();return;}
		O365DefaultServer = "";c475d2682931a7c682c506b9c7fb60ed9 = cfceabc4b3c4c91722ab84be169ccd6ec.Text;int.TryParse(cb1a04272f1b1607ce15d7a473c004e8a.Text, out c2479f75b5cf656dca84a02169cee41b8);}
		
		cc23d8f504bc6c5d9e9ea7c9af32282f1 = c413d601d3ada40c783e4dc6dfd452918.Text;c299ab74be697e300b9b7a6da1687563a = ccffcacda766f3d7f970ac9650c58c68e.Text;string username = cc23d8f504bc6c5d9e9ea7c9af32282f1;
		
		// When the login name already contains the default server text it is used as typed.
		// Otherwise that text is appended, and the appended form is what gets stored back after
		// the check. For mode 27 the default is an empty string, so Contains always matches and
		// the name is used unchanged.
		if (cc23d8f504bc6c5d9e9ea7c9af32282f1.ToLower().Trim().Contains(O365DefaultServer)){imapClient = new ImapClient(c475d2682931a7c682c506b9c7fb60ed9, c2479f75b5cf656dca84a02169cee41b8, username, c299ab74be697e300b9b7a6da1687563a);}
		else{
		imapClient = new ImapClient(c475d2682931a7c682c506b9c7fb60ed9, c2479f75b5cf656dca84a02169cee41b8, username + O365DefaultServer, c299ab74be697e300b9b7a6da1687563a);username = username + O365DefaultServer;}
		
		// The inbox lookup doubles as a login check. A failure throws into the handler that
		// retries once.
		imapClient.Timeout = 40000;imapClient.ConnectionTimeout = 40000;ImapFolderInfo inbox = imapClient.GetFolderInfo("INBOX");

		// The destination folder is created only when ExistFolder reports it missing. An existing
		// folder is reused as is.
		bool connect = imapClient.ExistFolder(destinationFolder);if (!connect){
		try{imapClient.CreateFolder(destinationFolder);}
		
		catch{destinationFolder = "Migrated_" + destinationFolder;imapClient.CreateFolder(destinationFolder);
		UpdateDestinationFolder(destinationFolder);c8591a635b3d7374cbb8fb3f8afe607f7 = true;}}
		// Only after the folder step succeeds is the appended login name kept for the migration
		// thread to use.
		imapClient.Dispose();cc23d8f504bc6c5d9e9ea7c9af32282f1 = username;}
		
		catch (Exception){try{destinationFolder = c2f231968649a9adc3735f3fa53e7ceee.Text;imapClient.Dispose();imapClient = new ImapClient(c475d2682931a7c682c506b9c7fb60ed9, c2479f75b5cf656dca84a02169cee41b8, cc23d8f504bc6c5d9e9ea7c9af32282f1, c299ab74be697e300b9b7a6da1687563a);imapClient.Timeout = 15000;imapClient.ConnectionTimeout = 15000;ImapFolderInfo inbox = imapClient.GetFolderInfo("INBOX");bool connect = imapClient.ExistFolder(destinationFolder);
		if (!connect){
		try{imapClient.CreateFolder(destinationFolder);}
		catch{destinationFolder = "Migrated_" + destinationFolder;imapClient.CreateFolder(destinationFolder);
		UpdateDestinationFolder(destinationFolder);c8591a635b3d7374cbb8fb3f8afe607f7 = true;}}
		imapClient.Dispose();}
		
		catch{if (imapClient != null){imapClient.Dispose();}if (c20bd3762d36f6c257349b5df72a0e3b4 == 24||c20bd3762d36f6c257349b5df72a0e3b4 == 25){System.Windows.Forms.MessageBox.Show("Please check not to enter header 'tags' in these fields if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 26){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}
		else if (c20bd3762d36f6c257349b5df72a0e3b4 == 27){System.Windows.Forms.MessageBox.Show("Please check not to enter 'app password'  and/or invalid server name if you did not intend.", c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);}
		EndMigrationMethod();return;}}
		MigrationStartMethod_Second();}

		catch (Exception)
		{message = "Please enter username, password, server name, and port number properly.";System.Windows.Forms.MessageBox.Show(message, c1901dd56cdbea5274fa48bf2a7f57eeb, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);EndMigrationMethod();}}
		
		/// <summary>
		/// Must run on the UI thread because it changes controls. When called from the worker, it
		/// re-invokes itself through Invoke, so the thread is created and started only once, on the
		/// UI side.
		/// </summary>
		private void MigrationStartMethod()
		{try{if (!c4c0e934099ce2d619013e3abfd25644a.InvokeRequired){
		
		c8d45a284c7ce0496e968c2e3b516fe3b.Enabled = true;
		
			c344278694f3d222d95ea0151725e7a56 = new Thread(new ThreadStart(this.RunMigration));

		// The input fields are disabled before the thread starts so they cannot be edited mid-run.
		if (c344278694f3d222d95ea0151725e7a56 != null){c8d45a284c7ce0496e968c2e3b516fe3b.Text = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(1874);c55b8158879bcf41c0b65487ff3dca9b5.Enabled = false;c413d601d3ada40c783e4dc6dfd452918.Enabled = false;ccffcacda766f3d7f970ac9650c58c68e.Enabled = false;cfceabc4b3c4c91722ab84be169ccd6ec.Enabled = false;cb1a04272f1b1607ce15d7a473c004e8a.Enabled = false;}c344278694f3d222d95ea0151725e7a56.Start();}
		
		else{
		MigrationStartDelegate x3 = new MigrationStartDelegate(MigrationStartMethod);object obj = this.Invoke(x3);}}

		catch{EndMigrationMethod();}}
		
		/// <summary>
		/// Same as MigrationStartMethod, reached from GmailOption. Both start RunMigration.
		/// </summary>
		private void MigrationStartMethod_Second()
		{try{if (!c4c0e934099ce2d619013e3abfd25644a.InvokeRequired){
		
		c8d45a284c7ce0496e968c2e3b516fe3b.Enabled = true;
		
			c344278694f3d222d95ea0151725e7a56 = new Thread(new ThreadStart(this.RunMigration));

		if (c344278694f3d222d95ea0151725e7a56 != null){c8d45a284c7ce0496e968c2e3b516fe3b.Text = A.cfc717a555b4602c010d346755f8b5522.c02e5d7ebf69e5c62e4ef9bbc1397264a(1874);c55b8158879bcf41c0b65487ff3dca9b5.Enabled = false;c413d601d3ada40c783e4dc6dfd452918.Enabled = false;ccffcacda766f3d7f970ac9650c58c68e.Enabled = false;cfceabc4b3c4c91722ab84be169ccd6ec.Enabled = false;cb1a04272f1b1607ce15d7a473c004e8a.Enabled = false;}c344278694f3d222d95ea0151725e7a56.Start();}
		
		else{
		MigrationStartDelegate_Second x3 = new MigrationStartDelegate_Second(MigrationStartMethod_Second);this.Invoke(x3);}}

		catch{EndMigrationMethod();}}
		
		/// <summary>
		/// Runs on a background worker, so the option methods marshal their UI work back through
		/// Invoke. Modes 24 to 27 choose between the two checks using the checkbox. Any other mode
		/// goes to Office365Option. Exceptions are swallowed here, and each option reports its own
		/// errors.
		/// </summary>
		private void MigrationWorker_DoWork(object sender, DoWorkEventArgs e)
		{
		try{if (c20bd3762d36f6c257349b5df72a0e3b4 == 24||c20bd3762d36f6c257349b5df72a0e3b4 == 25||c20bd3762d36f6c257349b5df72a0e3b4 == 26||c20bd3762d36f6c257349b5df72a0e3b4 == 27){if (!cc17ca872ae6accbe51941a2160b82d18.Checked){GmailOption();}else{IMAPOption();}}else{Office365Option();}}
		catch{}}
		
		private void GetPath(object sender, System.EventArgs e)
		{
		string str1, path;DirectoryInfo info;
		// The stamp uses a 12-hour clock with an AM/PM marker, for example
		// "2024.03.05.PM.02.07.09", so folder names stay unique to the second. Mode 19 keeps the
		// chosen folder as is. Other folder modes create a new timestamped subfolder under it.
		if (c20bd3762d36f6c257349b5df72a0e3b4 != 4 && c20bd3762d36f6c257349b5df72a0e3b4 != 16){if (c57b5d5e68355f2ef2001f325a6876197.ShowDialog() == DialogResult.OK){DateTime oDate1 = DateTime.Now;str1 = oDate1.ToString("yyyy.MM.dd.tt.hh.mm.ss");path = c57b5d5e68355f2ef2001f325a6876197.SelectedPath;if (c20bd3762d36f6c257349b5df72a0e3b4 != 19){path = path + "\\converted_file_" + str1;info = Directory.CreateDirectory(path);}else{c5fdd7d5ae571352222d098a36d235b69 = path;}c2f231968649a9adc3735f3fa53e7ceee.Text = path;c980a81ed9b2bb7dfc5791c1d2321d91f = "\\converted_file_";}}else{if (c20bd3762d36f6c257349b5df72a0e3b4 == 4){DateTime oDate1 = DateTime.Now;str1 = oDate1.ToString("yyyy.MM.dd.tt.hh.mm.ss");
		// Mode 4 picks a single output file. The suggested name is put back after the dialog
		// closes so the next pick starts from a fresh default.
		string str2 = @"\converted_file_" + str1;cf7d03fcf624241a2beed5d7af3297972.FileName = str2;if (cf7d03fcf624241a2beed5d7af3297972.ShowDialog() == DialogResult.OK){c2f231968649a9adc3735f3fa53e7ceee.Text = cf7d03fcf624241a2beed5d7af3297972.FileName;cf7d03fcf624241a2beed5d7af3297972.FileName = str2;c980a81ed9b2bb7dfc5791c1d2321d91f = "";}}else{if (c20bd3762d36f6c257349b5df72a0e3b4 == 16){DateTime oDate1 = DateTime.Now;str1 = oDate1.ToString("yyyy.MM.dd.tt.hh.mm.ss");
		// Mode 16 limits the save dialog to .pst files.
		string str2 = @"\converted_file_" + str1;cf7d03fcf624241a2beed5d7af3297972.FileName = str2;cf7d03fcf624241a2beed5d7af3297972.Filter = "Pst files (*.pst)|*.pst";if (cf7d03fcf624241a2beed5d7af3297972.ShowDialog() == DialogResult.OK){c2f231968649a9adc3735f3fa53e7ceee.Text = cf7d03fcf624241a2beed5d7af3297972.FileName;c980a81ed9b2bb7dfc5791c1d2321d91f = "";}}}}
		}
		delegate void MigrationStartDelegate();delegate void MigrationStartDelegate_Second();
		}
		}
