/*
 * A settings dialog that moves values between the shared configuration object Program.ELMMain.Cfg
 * and its controls. LoadValues copies stored strings into the controls and SaveValues writes them
 * back, with checkboxes stored as "1" or "0". Certificate choices are stored under test or
 * production keys, picked by the current test-server flag. Most buttons call SaveValues first and
 * LoadValues afterwards, so edits are not lost when the form is refilled. Some handlers write to
 * Cfg at once, so those values stay in Cfg even if the dialog is cancelled.
 */
namespace ELMStart.View;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using ELMStart.ELM;
using global::ELMStart;
using global::ELMStart.Properties;

public class SettingsUi : Form
{
    /// <summary>
    /// InitializeComponent must run first, because LoadValues writes into the controls it creates.
    /// </summary>
    public SettingsUi()
    {
        this.InitializeComponent();
        this.LoadValues();
    }

    /// <summary>
    /// A null certificate, as from a cancelled chooser, returns with no setting changed. Whether
    /// the test or production keys are written depends on GetIsTestServer when the method is
    /// called, so the TestServer flag must already match the checkbox.
    /// </summary>
    public static void SaveClientCertificate(X509Certificate2 certificate, StoreLocation location)
    {
        if (certificate == null)
        {
            return;
        }

        // LocalMachine is stored as "0" and any other location, such as CurrentUser, as "1". The
        // location key is shared by both servers.
        var mStrLocation = (location.Equals(StoreLocation.LocalMachine)) ? "0" : "1";

        if (Program.ELMMain.Cfg.GetIsTestServer())
        {
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.TestClientSubject, certificate.Subject);
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.TestClientThumbprint, certificate.Thumbprint);
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ClientCertificateLocation, mStrLocation);
        }
        else
        {
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProdClientSubject, certificate.Subject);
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProdClientThumbprint, certificate.Thumbprint);
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ClientCertificateLocation, mStrLocation);
        }
    }

    /// <summary>
    /// Works like SaveClientCertificate, but stores no store location.
    /// </summary>
    public static void SaveServiceCertificate(X509Certificate2 certificate)
    {
        if (certificate == null)
        {
            return;
        }
        if (Program.ELMMain.Cfg.GetIsTestServer())
        {
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.TestServiceSubject, certificate.Subject);
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.TestServiceThumbprint, certificate.Thumbprint);
        }
        else
        {
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProdServiceSubject, certificate.Subject);
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProdServiceThumbprint, certificate.Thumbprint);
        }
    }

    public void LoadValues()
    {
        // The test-server switch and the monitoring ID are shown only in DevMode.
        if (Program.ELMMain.Cfg.DevMode)
        {
            this.checkboxTestUrl.Visible = true;
            this.textboxMonitoringID.Visible = true;
            this.labelIdentification.Visible = true;
        }
        else
        {
            this.checkboxTestUrl.Visible = false;
            this.textboxMonitoringID.Visible = false;
            this.labelIdentification.Visible = false;
        }

        // Setting Checked to a different value raises CheckBox_TestURL_CheckedChanged. That
        // handler writes TestServer back and refills the three server boxes with the same values.
        this.checkboxTestUrl.Checked = Program.ELMMain.Cfg.GetIsTestServer();

        this.textboxDistributorUrl.Text = Program.ELMMain.Cfg.GetEndpointAddress();
        this.textboxDistributorCertificate.Text = Program.ELMMain.Cfg.GetServiceCertificate();
        this.textboxClientCertificate.Text = Program.ELMMain.Cfg.GetClientCertificate();

        // The mapping is inverted: only a stored "1" leaves the box unchecked. Any other value,
        // including an empty one, checks it.
        this.checkboxOffline.Checked = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.NotOffline) != "1";

        // Only an exact "1" checks the box. An empty or missing value reads as off.
        this.checkboxProxyServer.Checked = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.ProxyServer) == "1";
        this.textboxProxyHostPort.Text = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.ProxyHostPort);
        this.textboxProxyUsername.Text = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.ProxyUsername);
        this.textboxProxyPassword.Text = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.ProxyPassword);

        this.textboxMonitoringID.Text = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.MonitoringID);

        this.checkboxWageStatementAdressRight.Checked = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.TransmitAdressRight) == "1";

        this.checkboxAutomaticPiv.Checked = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.AutomaticPiv) == "1";

        // Setting Text raises TextBox_Operand_TextChanged. A stored value that is not a decimal
        // therefore shows the error message while the form loads and is then cleared.
        this.textboxOperator.Text = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.OperandSwitch);

        this.textBoxPdfPath.Text = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.PdfSavePath);
    }

    /// <summary>
    /// The endpoint and certificate boxes are read-only and are not written here. They are derived
    /// from the TestServer flag and the certificate keys.
    /// </summary>
    public void SaveValues()
    {
        // This is the inverse of LoadValues: checked is stored as "0" and unchecked as "1".
        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.NotOffline, this.checkboxOffline.Checked ? "0" : "1");

        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProxyServer, this.checkboxProxyServer.Checked ? "1" : "0");
        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProxyHostPort, this.textboxProxyHostPort.Text);
        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProxyUsername, this.textboxProxyUsername.Text);
        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.ProxyPassword, this.textboxProxyPassword.Text);

        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.MonitoringID, this.textboxMonitoringID.Text);

        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.TransmitAdressRight, this.checkboxWageStatementAdressRight.Checked ? "1" : "0");

        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.AutomaticPiv, this.checkboxAutomaticPiv.Checked ? "1" : "0");

        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.TestServer, this.checkboxTestUrl.Checked ? "1" : "0");

        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.OperandSwitch, this.textboxOperator.Text);

        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.PdfSavePath, this.textBoxPdfPath.Text);
    }

    /// <summary>
    /// TestServer is written at once so that the Get methods below return the values for the newly
    /// chosen server.
    /// </summary>
    private void CheckBox_TestURL_CheckedChanged(object sender, EventArgs e)
    {
        Program.ELMMain.Cfg.SetValue((int)SettingsEnum.TestServer, this.checkboxTestUrl.Checked ? "1" : "0");

        this.textboxDistributorUrl.Text = Program.ELMMain.Cfg.GetEndpointAddress();
        this.textboxDistributorCertificate.Text = Program.ELMMain.Cfg.GetServiceCertificate();
        this.textboxClientCertificate.Text = Program.ELMMain.Cfg.GetClientCertificate();
    }

    /// <summary>
    /// Unsaved edits are saved first, because LoadValues afterwards rereads every control from Cfg.
    /// </summary>
    private void Button_ChooseServiceCertificate_Click(object sender, EventArgs e)
    {
        this.SaveValues();
        CertificatesHandler cert = new();
        SaveServiceCertificate(cert.ChooseServiceCertificate());
        this.LoadValues();
    }

    private void Button_ChooseClientCertivicate_Click(object sender, EventArgs e)
    {
        this.SaveValues();
        // The stored location is passed both to the chooser and back into the save, so the
        // location setting stays unchanged.
        var loc = Program.ELMMain.Cfg.GetClientCertificateLocation();
        CertificatesHandler cert = new();
        SaveClientCertificate(cert.ChooseClientCertificate(loc), loc);
        this.LoadValues();
    }

    /// <summary>
    /// The proxy fields are editable only while the proxy checkbox is checked.
    /// </summary>
    private void Checkbox_ProxyServer_CheckedChanged(object sender, EventArgs e)
    {
        this.textboxProxyHostPort.Enabled = this.checkboxProxyServer.Checked;
        this.textboxProxyUsername.Enabled = this.checkboxProxyServer.Checked;
        this.textboxProxyPassword.Enabled = this.checkboxProxyServer.Checked;
    }

    private void TextBox_Operand_TextChanged(object sender, EventArgs e)
    {
        string text = this.textboxOperator.Text.Trim();

        // allow for deleting and intermediate uncompleted values
        if (text == "-" || text == string.Empty || string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        // The value is parsed with the current culture. For example, "1.5" is accepted under a
        // culture that uses a dot as the decimal mark, while "abc" is rejected. The value stored
        // in UserInputSecondOperand is the trimmed text.
        if (!decimal.TryParse(text, out _))
        {
            _ = MessageBox.Show(string.Format(MessageTexts.ErrorDecimalFormat, "0.00"), "CheckInteroperability", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Program.ELMMain.Cfg.UserInputSecondOperand = string.Empty;
            // Clearing the box raises TextChanged again, and that call returns early because the
            // text is empty.
            this.textboxOperator.Text = string.Empty;
            return;
        }
        else
        {
            Program.ELMMain.Cfg.UserInputSecondOperand = text;
        }
    }

    /// <summary>
    /// Setting DialogResult closes a form shown with ShowDialog and tells the caller that the
    /// dialog was accepted.
    /// </summary>
    private void RbnBtnOk_Click(object sender, EventArgs e)
    {
        this.SaveValues();
        this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Nothing is saved here. Values already written by the test-server checkbox, the certificate
    /// buttons or the PDF path button remain in Cfg.
    /// </summary>
    private void RbnBtnCancel_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// The settings are saved first so that the transmitter uses the current ones. The monitoring
    /// ID is trimmed before it is sent.
    /// </summary>
    private void RbnBtnInstallCheck_Click(object sender, EventArgs e)
    {
        this.SaveValues();
        Program.ELMMain.Transm.SetRequestResponseFileName(null);
        Program.ELMMain.Transm.TestInteroperabilitaet(this.textboxMonitoringID.Text.Trim());
    }

    private void RbnBtnConnectionTest_Click(object sender, EventArgs e)
    {
        this.SaveValues();
        Program.ELMMain.Transm.SetRequestResponseFileName(null);
        Program.ELMMain.Transm.TestDatenübertragung(true);
    }

    /// <summary>
    /// A form shown with ShowDialog is not disposed when it closes, so it is disposed explicitly.
    /// Only the two certificate boxes are refreshed, which keeps any other unsaved edits.
    /// </summary>
    private void RbnBtnInstallCertificate_Click(object sender, EventArgs e)
    {
        Cursor.Current = Cursors.WaitCursor;

        var installCertificates = new InstallCertificatesUi
        {
            Owner = Form.ActiveForm,
            StartPosition = FormStartPosition.CenterParent,
        };
        _ = installCertificates.ShowDialog();

        installCertificates.Dispose();

        this.textboxDistributorCertificate.Text = Program.ELMMain.Cfg.GetServiceCertificate();
        this.textboxClientCertificate.Text = Program.ELMMain.Cfg.GetClientCertificate();

        Cursor.Current = Cursors.Default;
    }

    private void RbnBtnElmWebsite_Click(object sender, EventArgs e)
    {
        _ = Process.Start(Program.ELMMain.Cfg.GetRefAppUrl());
    }

    /// <summary>
    /// The setting changes only when the user confirms a non-blank folder. A cancelled dialog
    /// leaves it as it was.
    /// </summary>
    private void Button_ChoosePdfPath_Click(object sender, EventArgs e)
    {
        using var dlg = new FolderBrowserDialog();
        if (dlg.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(dlg.SelectedPath))
        {
            Program.ELMMain.Cfg.SetValue((int)SettingsEnum.PdfSavePath, dlg.SelectedPath);
        }

        // Only the path box is reread, so edits made since the last save stay in place.
        this.textBoxPdfPath.Text = Program.ELMMain.Cfg.GetValue((int)SettingsEnum.PdfSavePath);
    }

    /// <summary>
    /// The designer container, if one was created, is disposed together with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// This is the container for non-visual designer components. It can be null, which Dispose
    /// checks for.
    /// </summary>
    private IContainer components;
    private Ribbon ribbon1;
    private RibbonTab ribbonTab1;
    private RibbonPanel RbnPanelSettings;
    private RibbonButton RbnBtnOk;
    private RibbonButton RbnBtnCancel;
    private GroupBox groupboxSettings;
    private CheckBox checkboxWageStatementAdressRight;
    private CheckBox checkboxAutomaticPiv;
    private TextBox textboxMonitoringID;
    private Label labelIdentification;
    private Label labelOperator;
    private TextBox textboxOperator;
    private GroupBox groupboxServer;
    private CheckBox checkboxOffline;
    private CheckBox checkboxTestUrl;
    private Label labelProxyPassword;
    private Label labelProxyUsername;
    private Label labelHostPort;
    private TextBox textboxProxyPassword;
    private TextBox textboxProxyUsername;
    private TextBox textboxProxyHostPort;
    private CheckBox checkboxProxyServer;
    private Button btChooseClientCertificate;
    private Button btChooseDistributorCertificate;
    private TextBox textboxClientCertificate;
    private Label labelClientCertificate;
    private TextBox textboxDistributorCertificate;
    private Label labelDistributorCertificate;
    private TextBox textboxDistributorUrl;
    private Label labelDistributorUrl;
    private RibbonPanel RbnPanelTests;
    private RibbonButton RbnBtnInstallCheck;
    private RibbonButton RbnBtnConnectionTest;
    private RibbonPanel RbnPanelMore;
    private RibbonButton RbnBtnInstallCertificate;
    private RibbonButton ribbonButton1;
    private RibbonButton RbnBtnElmWebsite;
    private GroupBox groupBox1;
    private GroupBox groupBox2;
    private GroupBox groupBox3;
    private Label labelPdfPath;
    private TextBox textBoxPdfPath;
    private Button btChoosePdfPath;

    /// <summary>
    /// Builds all the controls, applies their text and layout from the form's resources, and wires
    /// the event handlers. Renaming a handler requires changing its wiring here. Layout is
    /// suspended while the controls are added and resumed at the end.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsUi));
        this.ribbon1 = new Ribbon();
        this.ribbonTab1 = new RibbonTab();
        this.RbnPanelMore = new RibbonPanel();
        this.RbnBtnInstallCertificate = new RibbonButton();
        this.ribbonButton1 = new RibbonButton();
        this.RbnBtnElmWebsite = new RibbonButton();
        this.RbnPanelTests = new RibbonPanel();
        this.RbnBtnInstallCheck = new RibbonButton();
        this.RbnBtnConnectionTest = new RibbonButton();
        this.RbnPanelSettings = new RibbonPanel();
        this.RbnBtnOk = new RibbonButton();
        this.RbnBtnCancel = new RibbonButton();
        this.groupboxSettings = new GroupBox();
        this.labelProxyPassword = new Label();
        this.labelProxyUsername = new Label();
        this.labelHostPort = new Label();
        this.textboxProxyPassword = new TextBox();
        this.textboxProxyUsername = new TextBox();
        this.textboxProxyHostPort = new TextBox();
        this.checkboxProxyServer = new CheckBox();
        this.checkboxOffline = new CheckBox();
        this.labelOperator = new Label();
        this.checkboxWageStatementAdressRight = new CheckBox();
        this.textboxOperator = new TextBox();
        this.checkboxAutomaticPiv = new CheckBox();
        this.textboxMonitoringID = new TextBox();
        this.labelIdentification = new Label();
        this.groupboxServer = new GroupBox();
        this.checkboxTestUrl = new CheckBox();
        this.btChooseClientCertificate = new Button();
        this.btChooseDistributorCertificate = new Button();
        this.textboxClientCertificate = new TextBox();
        this.labelClientCertificate = new Label();
        this.textboxDistributorCertificate = new TextBox();
        this.labelDistributorCertificate = new Label();
        this.textboxDistributorUrl = new TextBox();
        this.labelDistributorUrl = new Label();
        this.groupBox1 = new GroupBox();
        this.groupBox2 = new GroupBox();
        this.groupBox3 = new GroupBox();
        this.btChoosePdfPath = new Button();
        this.labelPdfPath = new Label();
        this.textBoxPdfPath = new TextBox();
        this.groupboxSettings.SuspendLayout();
        this.groupboxServer.SuspendLayout();
        this.groupBox1.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.groupBox3.SuspendLayout();
        this.SuspendLayout();
        // ribbon1
        this.ribbon1.BackColor = System.Drawing.SystemColors.Control;
        this.ribbon1.BorderMode = (System.Windows.Forms.RibbonWindowMode)0;
        this.ribbon1.CaptionBarVisible = false;
        resources.ApplyResources(this.ribbon1, "ribbon1");
        this.ribbon1.Minimized = false;
        this.ribbon1.Name = "ribbon1";
        this.ribbon1.OrbDropDown.BorderRoundness = 8;
        this.ribbon1.OrbDropDown.Location = ((System.Drawing.Point)(resources.GetObject("ribbon1.OrbDropDown.Location")));
        this.ribbon1.OrbDropDown.Name = "";
        this.ribbon1.OrbDropDown.Size = ((System.Drawing.Size)(resources.GetObject("ribbon1.OrbDropDown.Size")));
        this.ribbon1.OrbDropDown.TabIndex = ((int)(resources.GetObject("ribbon1.OrbDropDown.TabIndex")));
        this.ribbon1.OrbStyle = (System.Windows.Forms.RibbonOrbStyle)2;
        this.ribbon1.OrbVisible = false;
        this.ribbon1.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
        this.ribbon1.Tabs.Add(this.ribbonTab1);
        this.ribbon1.TabsMargin = new Padding(12, 2, 20, 0);
        this.ribbon1.TabSpacing = 4;
        this.ribbon1.ThemeColor = (System.Windows.Forms.RibbonTheme)3;
        // ribbonTab1
        this.ribbonTab1.Name = "ribbonTab1";
        this.ribbonTab1.Panels.Add(this.RbnPanelMore);
        this.ribbonTab1.Panels.Add(this.RbnPanelTests);
        this.ribbonTab1.Panels.Add(this.RbnPanelSettings);
        resources.ApplyResources(this.ribbonTab1, "ribbonTab1");
        // RbnPanelMore
        this.RbnPanelMore.ButtonMoreEnabled = false;
        this.RbnPanelMore.ButtonMoreVisible = false;
        this.RbnPanelMore.Items.Add(this.RbnBtnInstallCertificate);
        this.RbnPanelMore.Items.Add(this.RbnBtnElmWebsite);
        this.RbnPanelMore.Name = "RbnPanelMore";
        resources.ApplyResources(this.RbnPanelMore, "RbnPanelMore");
        // RbnBtnInstallCertificate
        this.RbnBtnInstallCertificate.AltKey = "";
        this.RbnBtnInstallCertificate.DropDownItems.Add(this.ribbonButton1);
        this.RbnBtnInstallCertificate.Image = ((System.Drawing.Image)(resources.GetObject("RbnBtnInstallCertificate.Image")));
        this.RbnBtnInstallCertificate.LargeImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnInstallCertificate.LargeImage")));
        this.RbnBtnInstallCertificate.MinimumSize = new System.Drawing.Size(68, 0);
        this.RbnBtnInstallCertificate.Name = "RbnBtnInstallCertificate";
        this.RbnBtnInstallCertificate.SmallImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnInstallCertificate.SmallImage")));
        resources.ApplyResources(this.RbnBtnInstallCertificate, "RbnBtnInstallCertificate");
        this.RbnBtnInstallCertificate.Click += new EventHandler(this.RbnBtnInstallCertificate_Click);
        // ribbonButton1
        this.ribbonButton1.Image = ((System.Drawing.Image)(resources.GetObject("ribbonButton1.Image")));
        this.ribbonButton1.LargeImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton1.LargeImage")));
        this.ribbonButton1.Name = "ribbonButton1";
        this.ribbonButton1.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonButton1.SmallImage")));
        resources.ApplyResources(this.ribbonButton1, "ribbonButton1");
        // RbnBtnElmWebsite
        this.RbnBtnElmWebsite.AltKey = "";
        this.RbnBtnElmWebsite.Image = ((System.Drawing.Image)(resources.GetObject("RbnBtnElmWebsite.Image")));
        this.RbnBtnElmWebsite.LargeImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnElmWebsite.LargeImage")));
        this.RbnBtnElmWebsite.MinimumSize = new System.Drawing.Size(74, 0);
        this.RbnBtnElmWebsite.Name = "RbnBtnElmWebsite";
        this.RbnBtnElmWebsite.SmallImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnElmWebsite.SmallImage")));
        resources.ApplyResources(this.RbnBtnElmWebsite, "RbnBtnElmWebsite");
        this.RbnBtnElmWebsite.Click += new EventHandler(this.RbnBtnElmWebsite_Click);
        // RbnPanelTests
        this.RbnPanelTests.ButtonMoreEnabled = false;
        this.RbnPanelTests.ButtonMoreVisible = false;
        this.RbnPanelTests.Items.Add(this.RbnBtnInstallCheck);
        this.RbnPanelTests.Items.Add(this.RbnBtnConnectionTest);
        this.RbnPanelTests.Name = "RbnPanelTests";
        resources.ApplyResources(this.RbnPanelTests, "RbnPanelTests");
        // RbnBtnInstallCheck
        this.RbnBtnInstallCheck.AltKey = "";
        this.RbnBtnInstallCheck.Image = ((System.Drawing.Image)(resources.GetObject("RbnBtnInstallCheck.Image")));
        this.RbnBtnInstallCheck.LargeImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnInstallCheck.LargeImage")));
        this.RbnBtnInstallCheck.MaxSizeMode = (System.Windows.Forms.RibbonElementSizeMode)3;
        this.RbnBtnInstallCheck.Name = "RbnBtnInstallCheck";
        this.RbnBtnInstallCheck.SmallImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnInstallCheck.SmallImage")));
        resources.ApplyResources(this.RbnBtnInstallCheck, "RbnBtnInstallCheck");
        this.RbnBtnInstallCheck.Click += new EventHandler(this.RbnBtnInstallCheck_Click);
        // RbnBtnConnectionTest
        this.RbnBtnConnectionTest.AltKey = "";
        this.RbnBtnConnectionTest.Image = ((System.Drawing.Image)(resources.GetObject("RbnBtnConnectionTest.Image")));
        this.RbnBtnConnectionTest.LargeImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnConnectionTest.LargeImage")));
        this.RbnBtnConnectionTest.MaxSizeMode = (System.Windows.Forms.RibbonElementSizeMode)3;
        this.RbnBtnConnectionTest.Name = "RbnBtnConnectionTest";
        this.RbnBtnConnectionTest.SmallImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnConnectionTest.SmallImage")));
        resources.ApplyResources(this.RbnBtnConnectionTest, "RbnBtnConnectionTest");
        this.RbnBtnConnectionTest.Click += new EventHandler(this.RbnBtnConnectionTest_Click);
        // RbnPanelSettings
        this.RbnPanelSettings.ButtonMoreEnabled = false;
        this.RbnPanelSettings.ButtonMoreVisible = false;
        this.RbnPanelSettings.Items.Add(this.RbnBtnOk);
        this.RbnPanelSettings.Items.Add(this.RbnBtnCancel);
        this.RbnPanelSettings.Name = "RbnPanelSettings";
        resources.ApplyResources(this.RbnPanelSettings, "RbnPanelSettings");
        // RbnBtnOk
        this.RbnBtnOk.AltKey = "";
        this.RbnBtnOk.Image = ((System.Drawing.Image)(resources.GetObject("RbnBtnOk.Image")));
        this.RbnBtnOk.LargeImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnOk.LargeImage")));
        this.RbnBtnOk.Name = "RbnBtnOk";
        this.RbnBtnOk.SmallImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnOk.SmallImage")));
        resources.ApplyResources(this.RbnBtnOk, "RbnBtnOk");
        this.RbnBtnOk.Click += new EventHandler(this.RbnBtnOk_Click);
        // RbnBtnCancel
        this.RbnBtnCancel.AltKey = "";
        this.RbnBtnCancel.Image = ((System.Drawing.Image)(resources.GetObject("RbnBtnCancel.Image")));
        this.RbnBtnCancel.LargeImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnCancel.LargeImage")));
        this.RbnBtnCancel.Name = "RbnBtnCancel";
        this.RbnBtnCancel.SmallImage = ((System.Drawing.Image)(resources.GetObject("RbnBtnCancel.SmallImage")));
        resources.ApplyResources(this.RbnBtnCancel, "RbnBtnCancel");
        this.RbnBtnCancel.Click += new EventHandler(this.RbnBtnCancel_Click);
        // groupboxSettings
        resources.ApplyResources(this.groupboxSettings, "groupboxSettings");
        this.groupboxSettings.Controls.Add(this.labelProxyPassword);
        this.groupboxSettings.Controls.Add(this.labelProxyUsername);
        this.groupboxSettings.Controls.Add(this.labelHostPort);
        this.groupboxSettings.Controls.Add(this.textboxProxyPassword);
        this.groupboxSettings.Controls.Add(this.textboxProxyUsername);
        this.groupboxSettings.Controls.Add(this.textboxProxyHostPort);
        this.groupboxSettings.Controls.Add(this.checkboxProxyServer);
        this.groupboxSettings.Name = "groupboxSettings";
        this.groupboxSettings.TabStop = false;
        // labelProxyPassword
        resources.ApplyResources(this.labelProxyPassword, "labelProxyPassword");
        this.labelProxyPassword.Name = "labelProxyPassword";
        // labelProxyUsername
        resources.ApplyResources(this.labelProxyUsername, "labelProxyUsername");
        this.labelProxyUsername.Name = "labelProxyUsername";
        // labelHostPort
        resources.ApplyResources(this.labelHostPort, "labelHostPort");
        this.labelHostPort.Name = "labelHostPort";
        // textboxProxyPassword
        resources.ApplyResources(this.textboxProxyPassword, "textboxProxyPassword");
        this.textboxProxyPassword.Name = "textboxProxyPassword";
        this.textboxProxyPassword.UseSystemPasswordChar = true;
        // textboxProxyUsername
        resources.ApplyResources(this.textboxProxyUsername, "textboxProxyUsername");
        this.textboxProxyUsername.Name = "textboxProxyUsername";
        // textboxProxyHostPort
        resources.ApplyResources(this.textboxProxyHostPort, "textboxProxyHostPort");
        this.textboxProxyHostPort.Name = "textboxProxyHostPort";
        // checkboxProxyServer
        resources.ApplyResources(this.checkboxProxyServer, "checkboxProxyServer");
        this.checkboxProxyServer.Name = "checkboxProxyServer";
        this.checkboxProxyServer.UseVisualStyleBackColor = true;
        this.checkboxProxyServer.CheckedChanged += new EventHandler(this.Checkbox_ProxyServer_CheckedChanged);
        // checkboxOffline
        resources.ApplyResources(this.checkboxOffline, "checkboxOffline");
        this.checkboxOffline.Name = "checkboxOffline";
        this.checkboxOffline.UseVisualStyleBackColor = true;
        // labelOperator
        resources.ApplyResources(this.labelOperator, "labelOperator");
        this.labelOperator.Name = "labelOperator";
        // checkboxWageStatementAdressRight
        resources.ApplyResources(this.checkboxWageStatementAdressRight, "checkboxWageStatementAdressRight");
        this.checkboxWageStatementAdressRight.Name = "checkboxWageStatementAdressRight";
        this.checkboxWageStatementAdressRight.UseVisualStyleBackColor = true;
        // textboxOperator
        resources.ApplyResources(this.textboxOperator, "textboxOperator");
        this.textboxOperator.Name = "textboxOperator";
        this.textboxOperator.TextChanged += new EventHandler(this.TextBox_Operand_TextChanged);
        // checkboxAutomaticPiv
        resources.ApplyResources(this.checkboxAutomaticPiv, "checkboxAutomaticPiv");
        this.checkboxAutomaticPiv.Name = "checkboxAutomaticPiv";
        this.checkboxAutomaticPiv.UseVisualStyleBackColor = true;
        // textboxMonitoringID
        resources.ApplyResources(this.textboxMonitoringID, "textboxMonitoringID");
        this.textboxMonitoringID.Name = "textboxMonitoringID";
        // labelIdentification
        resources.ApplyResources(this.labelIdentification, "labelIdentification");
        this.labelIdentification.Name = "labelIdentification";
        // groupboxServer
        resources.ApplyResources(this.groupboxServer, "groupboxServer");
        this.groupboxServer.Controls.Add(this.checkboxTestUrl);
        this.groupboxServer.Controls.Add(this.btChooseClientCertificate);
        this.groupboxServer.Controls.Add(this.btChooseDistributorCertificate);
        this.groupboxServer.Controls.Add(this.textboxClientCertificate);
        this.groupboxServer.Controls.Add(this.labelClientCertificate);
        this.groupboxServer.Controls.Add(this.textboxDistributorCertificate);
        this.groupboxServer.Controls.Add(this.labelDistributorCertificate);
        this.groupboxServer.Controls.Add(this.textboxDistributorUrl);
        this.groupboxServer.Controls.Add(this.labelDistributorUrl);
        this.groupboxServer.Name = "groupboxServer";
        this.groupboxServer.TabStop = false;
        // checkboxTestUrl
        resources.ApplyResources(this.checkboxTestUrl, "checkboxTestUrl");
        this.checkboxTestUrl.Name = "checkboxTestUrl";
        this.checkboxTestUrl.UseVisualStyleBackColor = true;
        this.checkboxTestUrl.CheckedChanged += new EventHandler(this.CheckBox_TestURL_CheckedChanged);
        // btChooseClientCertificate
        resources.ApplyResources(this.btChooseClientCertificate, "btChooseClientCertificate");
        this.btChooseClientCertificate.Name = "btChooseClientCertificate";
        this.btChooseClientCertificate.Click += new EventHandler(this.Button_ChooseClientCertivicate_Click);
        // btChooseDistributorCertificate
        resources.ApplyResources(this.btChooseDistributorCertificate, "btChooseDistributorCertificate");
        this.btChooseDistributorCertificate.Name = "btChooseDistributorCertificate";
        this.btChooseDistributorCertificate.Click += new EventHandler(this.Button_ChooseServiceCertificate_Click);
        // textboxClientCertificate
        resources.ApplyResources(this.textboxClientCertificate, "textboxClientCertificate");
        this.textboxClientCertificate.Name = "textboxClientCertificate";
        this.textboxClientCertificate.ReadOnly = true;
        // labelClientCertificate
        resources.ApplyResources(this.labelClientCertificate, "labelClientCertificate");
        this.labelClientCertificate.Name = "labelClientCertificate";
        // textboxDistributorCertificate
        resources.ApplyResources(this.textboxDistributorCertificate, "textboxDistributorCertificate");
        this.textboxDistributorCertificate.Name = "textboxDistributorCertificate";
        this.textboxDistributorCertificate.ReadOnly = true;
        // labelDistributorCertificate
        resources.ApplyResources(this.labelDistributorCertificate, "labelDistributorCertificate");
        this.labelDistributorCertificate.Name = "labelDistributorCertificate";
        // textboxDistributorUrl
        resources.ApplyResources(this.textboxDistributorUrl, "textboxDistributorUrl");
        this.textboxDistributorUrl.Name = "textboxDistributorUrl";
        this.textboxDistributorUrl.ReadOnly = true;
        // labelDistributorUrl
        resources.ApplyResources(this.labelDistributorUrl, "labelDistributorUrl");
        this.labelDistributorUrl.Name = "labelDistributorUrl";
        // groupBox1
        this.groupBox1.Controls.Add(this.checkboxWageStatementAdressRight);
        this.groupBox1.Controls.Add(this.checkboxAutomaticPiv);
        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;
        // groupBox2
        this.groupBox2.Controls.Add(this.checkboxOffline);
        this.groupBox2.Controls.Add(this.textboxMonitoringID);
        this.groupBox2.Controls.Add(this.labelIdentification);
        this.groupBox2.Controls.Add(this.labelOperator);
        this.groupBox2.Controls.Add(this.textboxOperator);
        resources.ApplyResources(this.groupBox2, "groupBox2");
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.TabStop = false;
        // groupBox3
        this.groupBox3.Controls.Add(this.btChoosePdfPath);
        this.groupBox3.Controls.Add(this.labelPdfPath);
        this.groupBox3.Controls.Add(this.textBoxPdfPath);
        resources.ApplyResources(this.groupBox3, "groupBox3");
        this.groupBox3.Name = "groupBox3";
        this.groupBox3.TabStop = false;
        // btChoosePdfPath
        resources.ApplyResources(this.btChoosePdfPath, "btChoosePdfPath");
        this.btChoosePdfPath.Name = "btChoosePdfPath";
        this.btChoosePdfPath.UseVisualStyleBackColor = true;
        this.btChoosePdfPath.Click += new EventHandler(this.Button_ChoosePdfPath_Click);
        // labelPdfPath
        resources.ApplyResources(this.labelPdfPath, "labelPdfPath");
        this.labelPdfPath.Name = "labelPdfPath";
        // textBoxPdfPath
        resources.ApplyResources(this.textBoxPdfPath, "textBoxPdfPath");
        this.textBoxPdfPath.Name = "textBoxPdfPath";
        this.textBoxPdfPath.ReadOnly = true;
        // $this
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.groupBox3);
        this.Controls.Add(this.groupBox2);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.groupboxSettings);
        this.Controls.Add(this.groupboxServer);
        this.Controls.Add(this.ribbon1);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.KeyPreview = true;
        this.Name = "SettingsUi";
        this.groupboxSettings.ResumeLayout(false);
        this.groupboxSettings.PerformLayout();
        this.groupboxServer.ResumeLayout(false);
        this.groupboxServer.PerformLayout();
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.groupBox3.ResumeLayout(false);
        this.groupBox3.PerformLayout();
        this.ResumeLayout(false);
    }
}
