using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Pst;
using Redemption;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        #region Controls
        private ComboBox conversionType, cvCardOption, cbSplit;
        private TextBox txtFile, txtDirPath, txtSource;
        private TextBox txtUserName, txtPassword, txtServer, txtPort;
        private Label lblDestination, lblConvTyp, lblSource, lblOutputFormat, update;
        private Button btnBrowse, btnSourceBrowse, btnSelectSource, btnConvert, btnredirect, btnReset;
        private Button btnMigrate, btnStop;
        private CheckBox chxExit, chxFilter, cccpepst, chxSplit;
        private CheckBox chxChilkat, chxMailboxRoot, chxRedemption, chxPstPerSource;
        private Panel panel1, panelzip, panelclone, panelfilter;
        private LinkLabel btnBackupOutlook, btnHelp, llByIxnodor;
        private TreeView tvBox;
        private SaveFileDialog browserDialog;
        private FolderBrowserDialog folderBrowserDialog;
        private BackgroundWorker MigrationWorker;
        #endregion

        #region Fields
        private int temptypeid;
        private string messageCaption, browserMode, profilePath;
        /// <summary>
        /// Starts as an empty string rather than null, so the LastIndexOf in
        /// conversionType_SelectedIndexChanged works before any folder is browsed.
        /// </summary>
        private string strSourceDirectory = "";
        private string strInstallationPath;
        private bool profileFound, reStart;
        private List<string> srcPstFiles = new List<string>();
        private string imapServer;
        private int imapPort;
        private string userName, userPassword;
        private bool stopRequested, rerunRequired, isRerun, itemsSkipped, destinationFolderChanged;
        private System.Threading.Thread migrationThread;
        private Chilkat.Imap chilkatSession;
        private ImapClient imapSession;
        private string currentSourcePath, currentSourceFileName, currentExchangeFolderName;
        private IEWSClient Client;
        private ExchangeMailboxInfo mailboxInfo;
        private ExchangeFolderInfo targetExchangeFolder;
        private PersonalStorage outputPst;
        private string outputPstPath, currentOutputPstPath;
        private string outputDisplayName, currentDisplayName, topFolderName;
        private int splitCounter;
        private bool splitDone;
        private RDOFolder splitTopRdoFolder;
        private FolderInfo splitTopFolder;
        private string selectedFolderPath, outputFolderPrefix;
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which sets the title that every message box
            // uses as its caption.
            messageCaption = Text;
            // Ends with a backslash so that file names can be appended directly.
            strInstallationPath = Application.StartupPath + "\\";
        }

        private static T Place<T>(Control parent, T control, int x, int y, int width, string text = "", int height = 0) where T : Control
        {
            // A height of 0 keeps the control's own default height, as for single-line text boxes
            // and combo boxes.
            control.SetBounds(x, y, width, height > 0 ? height : control.Height);
            // Text is always written, so the empty default clears any text the control already
            // had.
            control.Text = text;
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// DrawNode fires only because tvBox uses OwnerDrawText. SelectedIndexChanged is hooked
        /// before SelectedIndex is set to 0, so the layout for type 0 is built at start-up. The 28
        /// items give indices 0–27, the range the handlers test.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "PST Converter Wizard";
            ClientSize = new Size(980, 690);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            browserDialog = new SaveFileDialog();
            folderBrowserDialog = new FolderBrowserDialog();
            MigrationWorker = new BackgroundWorker();
            MigrationWorker.DoWork += MigrationWorker_DoWork;

            conversionType = Place(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 20, 20, 440);
            for (int type = 0; type < 28; type++)
                conversionType.Items.Add(ConversionTypeName(type));

            // Source: a folder of PST files, listed with a checkbox each.
            txtDirPath = Place(this, new TextBox(), 20, 60, 340);
            btnSourceBrowse = Place(this, new Button(), 370, 58, 90, "Source...");
            btnSourceBrowse.Click += btnSourceBrowse_Click;
            lblConvTyp = Place(this, new Label(), 20, 92, 440);
            lblSource = Place(this, new Label(), 20, 118, 60, "Source");
            txtSource = Place(this, new TextBox { ReadOnly = true }, 85, 115, 275);
            btnSelectSource = Place(this, new Button(), 370, 113, 90, "Browse...");
            btnSelectSource.Click += btnSelectSource_Click;
            tvBox = Place(this, new TreeView { CheckBoxes = true, DrawMode = TreeViewDrawMode.OwnerDrawText }, 20, 150, 440, height: 420);
            tvBox.AfterCheck += tvBox_AfterCheck;
            tvBox.DrawNode += tvBox_DrawNode;
            update = Place(this, new Label { Visible = false }, 20, 580, 440);

            // Destination and conversion options.
            lblDestination = Place(this, new Label(), 490, 23, 80, "Destination");
            txtFile = Place(this, new TextBox(), 575, 20, 290);
            btnBrowse = Place(this, new Button(), 875, 18, 90, "Browse...");
            btnBrowse.Click += GetPath;
            chxExit = Place(this, new CheckBox(), 490, 55, 230, "Save beside the source folder");
            chxFilter = Place(this, new CheckBox(), 730, 55, 230, "Filter");
            cccpepst = Place(this, new CheckBox(), 490, 85, 230, "Copy");
            panelclone = Place(this, new Panel(), 490, 115, 475, height: 60);
            chxPstPerSource = Place(panelclone, new CheckBox(), 0, 5, 300, "One output PST per source file");
            chxRedemption = Place(panelclone, new CheckBox(), 0, 32, 300, "Convert through Redemption");
            chxSplit = Place(this, new CheckBox(), 490, 185, 180, "Split the output PST");
            cbSplit = Place(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 680, 183, 100);
            cbSplit.Items.AddRange(new object[] { "2 GB", "5 GB", "10 GB" });
            cbSplit.SelectedIndex = SPLIT_SIZE_2GB;
            lblOutputFormat = Place(this, new Label(), 490, 218, 100, "Output format");
            cvCardOption = Place(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 600, 215, 180);
            cvCardOption.Items.Add("PST");
            cvCardOption.SelectedIndex = 0;
            panel1 = Place(this, new Panel(), 490, 245, 475, height: 10);

            // Mailbox to migrate into: user name, password, and for IMAP the server and port.
            Place(this, new Label(), 490, 268, 70, "User name");
            txtUserName = Place(this, new TextBox(), 565, 265, 155);
            Place(this, new Label(), 730, 268, 65, "Password");
            txtPassword = Place(this, new TextBox { UseSystemPasswordChar = true }, 800, 265, 165);
            panelzip = Place(this, new Panel(), 490, 300, 475, height: 60);
            Place(panelzip, new Label(), 0, 3, 70, "Server");
            txtServer = Place(panelzip, new TextBox(), 75, 0, 155);
            Place(panelzip, new Label(), 240, 3, 65, "Port");
            txtPort = Place(panelzip, new TextBox(), 310, 0, 80);
            chxChilkat = Place(panelzip, new CheckBox(), 0, 30, 330, "Migrate through Chilkat IMAP");
            panelfilter = Place(this, new Panel(), 490, 365, 475, height: 30);
            chxMailboxRoot = Place(panelfilter, new CheckBox(), 0, 3, 330, "Write into the mailbox root");

            btnConvert = Place(this, new Button(), 490, 420, 110, "Convert");
            btnConvert.Click += btnConvert_Click;
            btnMigrate = Place(this, new Button(), 610, 420, 110, "Migrate");
            btnMigrate.Click += btnMigrate_Click;
            btnStop = Place(this, new Button { Enabled = false }, 730, 420, 110, "Stop");
            btnStop.Click += btnStop_Click;
            btnredirect = Place(this, new Button(), 490, 460, 110, "Redirect");
            btnReset = Place(this, new Button(), 610, 460, 110, "Reset");

            btnBackupOutlook = Place(this, new LinkLabel(), 490, 620, 150, "Outlook backup");
            btnBackupOutlook.LinkClicked += btnBackupOutlook_LinkClicked;
            btnHelp = Place(this, new LinkLabel(), 650, 620, 100, "Help");
            btnHelp.LinkClicked += btnHelp_LinkClicked;
            llByIxnodor = Place(this, new LinkLabel(), 760, 620, 150, "About");
            llByIxnodor.LinkClicked += llByIxnodor_LinkClicked;

            conversionType.SelectedIndexChanged += conversionType_SelectedIndexChanged;
            conversionType.SelectedIndex = 0;
        }

        /// <summary>The names of the types that the code treats apart; the others go to Exchange / Office 365.</summary>
        private static string ConversionTypeName(int type)
        {
            // The default name carries the index, so the types not named here stay distinguishable
            // in the list.
            switch (type)
            {
                case 4: return "Outlook profile to PST";
                case 16: return "NSF to PST";
                case 19: return "Profile mail folder";
                case 22: return "MBOX files / folder";
                case 23: return "EML files / folder";
                case 24: return "MSG files / folder, Migrate to Gmail";
                case 25: return "MTD files / folder, Migrate to Gmail";
                case 26: return "PDF files / folder, Migrate to iCloud Mail";
                case 27: return "PST files / folder, Migrate to an IMAP server";
                default: return "PST files, Migrate to Exchange / Office 365 (" + type + ")";
            }
        }
    }
}
