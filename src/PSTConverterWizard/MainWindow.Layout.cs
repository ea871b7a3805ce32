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
        private TextBox c413d601d3ada40c783e4dc6dfd452918, ccffcacda766f3d7f970ac9650c58c68e, cfceabc4b3c4c91722ab84be169ccd6ec, cb1a04272f1b1607ce15d7a473c004e8a;
        private Label lblDestination, lblConvTyp, lblSource, lblOutputFormat, update;
        private Button btnBrowse, btnSourceBrowse, btnSelectSource, btnConvert, btnredirect, btnReset;
        private Button c55b8158879bcf41c0b65487ff3dca9b5, c8d45a284c7ce0496e968c2e3b516fe3b;
        private CheckBox chxExit, chxFilter, cccpepst, chxSplit;
        private CheckBox cc17ca872ae6accbe51941a2160b82d18, c429449bf861a568728a178cc39a5773b, c5d9bde9fcf996b0109664e4690655938, c1b113180eae16dab2d55c4a0698637e3;
        private Panel panel1, panelzip, panelclone, panelfilter;
        private LinkLabel btnBackupOutlook, btnHelp, llByIxnodor;
        private TreeView tvBox;
        private SaveFileDialog browserDialog;
        private FolderBrowserDialog c57b5d5e68355f2ef2001f325a6876197;
        private BackgroundWorker MigrationWorker;
        #endregion

        #region Fields
        private int temptypeid;
        private string messageCaption, browserMode, profilePath;
        private string strSourceDirectory = "";
        private string strInstallationPath;
        private bool profileFound, reStart;
        private List<string> srcMboxFiles = new List<string>();
        private string c475d2682931a7c682c506b9c7fb60ed9;
        private int c2479f75b5cf656dca84a02169cee41b8;
        private string cc23d8f504bc6c5d9e9ea7c9af32282f1, c299ab74be697e300b9b7a6da1687563a;
        private bool c581cddba3943312733e6958d7d05eb7d, c56ff0f49b96cdb953b24dcc59ca3f76b, c71c8ea0c93e6e43edfc2900a55b39d3c, c2108f4bd3b70abe5c7a26c262d24351c, c8591a635b3d7374cbb8fb3f8afe607f7;
        private System.Threading.Thread c344278694f3d222d95ea0151725e7a56;
        private Chilkat.Imap c4532fa0894906fe511e27c8d9490f78e;
        private ImapClient ceff009515a04560a57c831d26e2bdb6a;
        private string c08df7eed6b75fdeb679db63d1f8e15f5, c4e137110676d7a8a839ac2b7594a6c33, c503f197259613501e17e40ea2ccc6166;
        private IEWSClient Client;
        private ExchangeMailboxInfo c9c5562c486a74c52929759afb3457c82;
        private ExchangeFolderInfo cb7af40b3ee374a0eef5c52da3cecc301;
        private PersonalStorage cf43b68d2a10326f9a1d183d27e9dc744;
        private string c22e332353470531a49ea8c2e4ddeb301, c25b78563dd5679116223a26f352f554d;
        private string cfcac272f144f728099d4112676b047f4, cf11226092182f52ad91b0d1f7943e17a, c9e1021512a93bdda23fe77858161ff08;
        private int c5ecd72818bd7a912261328f53549f7d3;
        private bool c6fe4b081447d0b2f4169305733a08617;
        private RDOFolder cfdf59452cc5c7a636204b2f2a14f7cb9;
        private FolderInfo cffc77f8c02d6a943f267f8f7b36a1ee7;
        private string c5fdd7d5ae571352222d098a36d235b69, c980a81ed9b2bb7dfc5791c1d2321d91f;
        #endregion

        #region Joins of the hashed names
        private int c20bd3762d36f6c257349b5df72a0e3b4 => temptypeid;
        private string c1901dd56cdbea5274fa48bf2a7f57eeb => messageCaption;
        private TextBox c2f231968649a9adc3735f3fa53e7ceee => txtFile;
        private SaveFileDialog cf7d03fcf624241a2beed5d7af3297972 => browserDialog;
        private CheckBox c9a4e3e0583d06d0cb06942e95b704f12 => chxSplit;
        private int cf5e4efe3b5acbb40e2b3a27ecc197450 => cbSplit.SelectedIndex;
        private Control c4c0e934099ce2d619013e3abfd25644a => this;
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            messageCaption = Text;
            strInstallationPath = Application.StartupPath + "\\";
        }

        private static T Place<T>(Control parent, T control, int x, int y, int width, string text = "", int height = 0) where T : Control
        {
            control.SetBounds(x, y, width, height > 0 ? height : control.Height);
            control.Text = text;
            parent.Controls.Add(control);
            return control;
        }

        private void InitializeComponent()
        {
            Text = "PST Converter Wizard";
            ClientSize = new Size(980, 690);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            browserDialog = new SaveFileDialog();
            c57b5d5e68355f2ef2001f325a6876197 = new FolderBrowserDialog();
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
            c1b113180eae16dab2d55c4a0698637e3 = Place(panelclone, new CheckBox(), 0, 5, 300, "One output PST per source file");
            c5d9bde9fcf996b0109664e4690655938 = Place(panelclone, new CheckBox(), 0, 32, 300, "Convert through Redemption");
            chxSplit = Place(this, new CheckBox(), 490, 185, 180, "Split the output PST");
            cbSplit = Place(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 680, 183, 100);
            cbSplit.Items.AddRange(new object[] { "2 GB", "5 GB", "10 GB" });
            cbSplit.SelectedIndex = 0;
            lblOutputFormat = Place(this, new Label(), 490, 218, 100, "Output format");
            cvCardOption = Place(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 600, 215, 180);
            cvCardOption.Items.Add("PST");
            cvCardOption.SelectedIndex = 0;
            panel1 = Place(this, new Panel(), 490, 245, 475, height: 10);

            // Mailbox to migrate into: user name, password, and for IMAP the server and port.
            Place(this, new Label(), 490, 268, 70, "User name");
            c413d601d3ada40c783e4dc6dfd452918 = Place(this, new TextBox(), 565, 265, 155);
            Place(this, new Label(), 730, 268, 65, "Password");
            ccffcacda766f3d7f970ac9650c58c68e = Place(this, new TextBox { UseSystemPasswordChar = true }, 800, 265, 165);
            panelzip = Place(this, new Panel(), 490, 300, 475, height: 60);
            Place(panelzip, new Label(), 0, 3, 70, "Server");
            cfceabc4b3c4c91722ab84be169ccd6ec = Place(panelzip, new TextBox(), 75, 0, 155);
            Place(panelzip, new Label(), 240, 3, 65, "Port");
            cb1a04272f1b1607ce15d7a473c004e8a = Place(panelzip, new TextBox(), 310, 0, 80);
            cc17ca872ae6accbe51941a2160b82d18 = Place(panelzip, new CheckBox(), 0, 30, 330, "Migrate through Chilkat IMAP");
            panelfilter = Place(this, new Panel(), 490, 365, 475, height: 30);
            c429449bf861a568728a178cc39a5773b = Place(panelfilter, new CheckBox(), 0, 3, 330, "Write into the mailbox root");

            btnConvert = Place(this, new Button(), 490, 420, 110, "Convert");
            btnConvert.Click += btnConvert_Click;
            c55b8158879bcf41c0b65487ff3dca9b5 = Place(this, new Button(), 610, 420, 110, "Migrate");
            c55b8158879bcf41c0b65487ff3dca9b5.Click += btnMigrate_Click;
            c8d45a284c7ce0496e968c2e3b516fe3b = Place(this, new Button { Enabled = false }, 730, 420, 110, "Stop");
            c8d45a284c7ce0496e968c2e3b516fe3b.Click += btnStop_Click;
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
