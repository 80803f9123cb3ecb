/*
 * Runs the main window that lists archived salary messages in a three-level tree: a message at
 * level 0, its domains at level 1 and their institutions at level 2, with each node's Tag holding
 * that model object. Selecting a node fills the grid with the object's detail rows and sets which
 * ribbon buttons and tree menu items are enabled. The action handlers all read the tree's
 * SelectedNode, walk up through Parent to reach the owning message, and call Program.ELMMain.Admin
 * to send, query status, complete, fetch results, delete or print. After a change they call
 * UpdateUI, which rebuilds the tree, the grid and the enabled states in that order. The window
 * bounds are written to the config on close and read back on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using WinFormsApp = System.Windows.Forms.Application;
using Swissdec.Elm.Viewgen.Shared;
using ELMStart.ELM;
using ELMStart.Model.Messages;
using ELMStart.Model.Messages.Institutions;
using ELMStart.View;
using ELMStart.Properties;
using ELMStart.DataProcessing;

namespace ELMStart
{
    /// <summary>
    /// The tree's SelectedNode is the one input every action handler uses, so each handler assumes
    /// the matching button was only enabled for a node of the right level and Tag type.
    /// </summary>
    public class ELMDir : System.Windows.Forms.Form
    {
        /// <summary>
        /// Used at run time only for the "$this.Text" base title, which SetTitle and the status
        /// boxes read; InitializeComponent builds its own local manager for layout.
        /// </summary>
        private readonly System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ELMDir));
        /// <summary>
        /// The node whose highlight colours AfterSelect must reset. It is null before the first
        /// selection and can point to a node from before the last tree reload.
        /// </summary>
        private TreeNode previousSelectedNode = null;

        /// <summary>
        /// Owns imageList1 and both context menus, because they are created with this container,
        /// and Dispose releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.IO.FileSystemWatcher fileSystemWatcher1;
        private System.Windows.Forms.TabPage tabPage_Parameter;
        private System.Windows.Forms.Ribbon ribbon1;
        private System.Windows.Forms.RibbonTab ribbonTab1;
        private System.Windows.Forms.RibbonPanel panelCreate;
        private System.Windows.Forms.RibbonPanel panelPrint;
        private System.Windows.Forms.RibbonPanel panelSend;
        private System.Windows.Forms.RibbonPanel panelStatus;
        private System.Windows.Forms.RibbonPanel panelCompletion;
        private System.Windows.Forms.RibbonPanel panelResult;
        private System.Windows.Forms.RibbonPanel panelSettings;
        private System.Windows.Forms.RibbonButton rbnBtnNew;
        private System.Windows.Forms.RibbonButton rbnBtnReplace;
        private System.Windows.Forms.RibbonButton rbnBtnSend;
        private System.Windows.Forms.RibbonButton rbnBtnGetState;
        private System.Windows.Forms.RibbonButton rbnBtnCompletion;
        private System.Windows.Forms.RibbonButton rbnBtnGetResult;
        private System.Windows.Forms.RibbonButton rbnBtnSettings;
        private System.Windows.Forms.RibbonButton rbnBtnParams;
        /// <summary>
        /// Level 0 nodes carry an IMessageInfos, level 1 a Domain and level 2 an IInstitution in
        /// Tag; UpdateRibbonButtons, DoDelete, DoResultat and DoPrintPDF all switch on Level and
        /// cast Tag on that basis.
        /// </summary>
        private System.Windows.Forms.TreeView messagesTree;
        /// <summary>
        /// The column objects below are reused: each CreateGridColumns overload clears the grid and
        /// adds back only the subset it needs, so one grid serves every node type.
        /// </summary>
        private System.Windows.Forms.DataGridView messagesGrid;
        /// <summary>
        /// Its keys are "message", "progress_0" to "progress_3", "progress_full", "ok", "info",
        /// "warning", "error" and "wait". Tree ImageKey values and the grid's "icon" cells look
        /// images up by these strings.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// Tree menu; its items share the click handlers of the ribbon buttons and are enabled in
        /// pairs with them.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Senden;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Quitttung;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Freigeben;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Resultat;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Ersatzmeldung;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_PdfErstellen;
        private System.Windows.Forms.RibbonButton rbnBtnAhvEma;
        private System.Windows.Forms.RibbonButton rbnBtnYearlyMessage;
        private System.Windows.Forms.RibbonButton rbnBtnQstMessage;
        private System.Windows.Forms.RibbonButton rbnBtnDelete;
        private System.Windows.Forms.RibbonButton rbnBtnCreatePdf;
        private System.Windows.Forms.RibbonPanel panelWindow;
        private System.Windows.Forms.RibbonButton rbnBtnClose;
        private System.Windows.Forms.RibbonPanel panelHelp;
        private System.Windows.Forms.RibbonButton rbnBtnHelp;
        /// <summary>
        /// Detail dictionaries are matched to these columns by Name, not by field name: the Names
        /// are "icon", "personNr", "lastName", "firstName", "institutionId", "message" and
        /// "requestId".
        /// </summary>
        private System.Windows.Forms.DataGridViewImageColumn icon;
        private System.Windows.Forms.DataGridViewTextBoxColumn personNr;
        private System.Windows.Forms.DataGridViewTextBoxColumn lastName;
        private System.Windows.Forms.DataGridViewTextBoxColumn firstName;
        private System.Windows.Forms.DataGridViewTextBoxColumn institutionID;
        private System.Windows.Forms.DataGridViewTextBoxColumn message;
        private System.Windows.Forms.DataGridViewTextBoxColumn requestID;
        /// <summary>
        /// Grid menu holding only the three "new message" entries, so it works even when no tree
        /// node is selected.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Qst;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Yearly;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_AHV;

        public ELMDir()
        {
            // Must run first so every control field exists before the rest of the constructor
            // touches it.
            this.InitializeComponent();

            // Runs before UpdateUI below, so it precedes the first archive read and any send or
            // status call.
            Program.ELMMain.Transm.Init();

            // Without the ImageList the ImageKey strings set in LoadTreeNodes would show no icon.
            this.messagesTree.ImageList = this.imageList1;
            this.messagesTree.ContextMenuStrip = this.contextMenuStrip1;

            // Row height follows content and cells wrap, which replaces the WrapMode False that
            // InitializeComponent set on the default cell style, so long result texts show in
            // full.
            this.messagesGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.messagesGrid.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            this.messagesGrid.Visible = true;
            this.messagesGrid.Rows.Clear();
            this.messagesGrid.ContextMenuStrip = this.contextMenuStrip2; // right click on empty grid shows context menu

            if ((this.messagesTree.Nodes.Count > 0) && (this.messagesTree.Nodes[0] != null))
            {
                this.messagesTree.SelectedNode = this.messagesTree.Nodes[0];
                this.messagesTree.SelectedNode.ExpandAll();
                this.messagesTree.Focus();
            }

            // Builds the window caption from the resource title, the year and the test-server
            // flag.
            this.SetTitle();

            // Fills the tree; selecting its first node triggers AfterSelect, which fills the grid
            // and sets the buttons.
            this.UpdateUI();

            // Runs while the form is still being built, so any certificate prompt appears before
            // the main window is shown.
            this.CheckCertificates();
        }

        /// <summary>
        /// Chooses the dialog from the filter flags in a fixed order: Do_QST wins even if
        /// Do_AHV_EMA is also set, and when neither is set the yearly dialog opens. The dialog is
        /// filled from the filter, shown modally, disposed by the using statement once it closes,
        /// and its DialogResult is returned so the caller can decide whether to refresh.
        /// </summary>
        public DialogResult CreateSubstitutionMessage(FilterData filter)
        {
            if (filter.Do_QST)
            {
                using var substitutionMessage = new CreateQstMsg();
                substitutionMessage.FilterForSubstitution(filter);
                return substitutionMessage.ShowDialog();
            }
            else if (filter.Do_AHV_EMA)
            {
                using var substitutionMessage = new CreateAHVEntryExit();
                substitutionMessage.FilterForSubstitution(filter);
                return substitutionMessage.ShowDialog();
            }
            else
            {
                using var substitutionMessage = new CreateYearlyMsg();
                substitutionMessage.FilterForSubstitution(filter);
                return substitutionMessage.ShowDialog();
            }
        }

        /// <summary>
        /// Asks only when the installation check fails; answering No leaves the certificates as
        /// they are and the app goes on without them.
        /// </summary>
        private void CheckCertificates()
        {
            var certificatesHandler = new CertificatesHandler();
            if (!certificatesHandler.CheckCertificateInstallation())
            {
                if (System.Windows.Forms.MessageBox.Show(
                    owner: Form.ActiveForm,
                    text: MessageTexts.UpdateCertificates,
                    caption: Strings.txtInfo,
                    buttons: MessageBoxButtons.YesNo,
                    icon: MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    this.InstallCerts();
                }
            }
        }

        /// <summary>
        /// Shows the installer modally, centred over the active form; the using block disposes it
        /// once the dialog closes.
        /// </summary>
        private void InstallCerts()
        {
            using (var installCertificate = new InstallCertificatesUi
            {
                Owner = Form.ActiveForm,
                StartPosition = FormStartPosition.CenterParent
            })
            {
                installCertificate.ShowDialog();
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the archive with the latest TransmissionDate first. Null
        /// Domains or Institutions lists count as empty, so a message without domains becomes a
        /// single childless node. Nodes whose image key ends up "progress_full" are collapsed and
        /// all others expanded, so unfinished work stays in view. The previous selection is lost
        /// with Clear, and selecting the first node at the end points the UI back to the newest
        /// message.
        /// </summary>
        private void LoadTreeNodes()
        {
            this.messagesTree.Nodes.Clear();

            var archivedMessages = Program.ELMMain.Admin.ReadArchivedMessages().OrderByDescending<IMessageInfos, DateTime>(msg => msg.TransmissionDate);
            foreach (var messageInfos in archivedMessages)
            {
                // The "message" image passed here is replaced at once by the progress key below.
                var messageNode = this.messagesTree.Nodes.Add(key: "key", text: messageInfos.Name, imageKey: "message");
                messageNode.Tag = messageInfos;
                messageNode.ImageKey = this.ProgressKey(messageInfos.Progress);
                // Using the same key for the selected image keeps the progress icon from changing
                // when the node is selected.
                messageNode.SelectedImageKey = messageNode.ImageKey;

                foreach (var domain in messageInfos.Domains ?? Enumerable.Empty<Domain>())
                {
                    // The imageIndex 0 given here does not last, since setting ImageKey on the
                    // next lines replaces it.
                    TreeNode domainNode = messageNode.Nodes.Add(key: "key", text: domain.Name, imageIndex: 0);
                    domainNode.Tag = domain;
                    domainNode.ImageKey = this.ProgressKey(domain.Progress);
                    domainNode.SelectedImageKey = domainNode.ImageKey;

                    foreach (var institution in domain.Institutions ?? Enumerable.Empty<IInstitution>())
                    {
                        TreeNode institutionNode = domainNode.Nodes.Add(key: string.Empty, text: institution.Name, imageIndex: 0);
                        institutionNode.Tag = institution;
                        institutionNode.ImageKey = this.ProgressKey(institution.Progress);
                        institutionNode.SelectedImageKey = institutionNode.ImageKey;
                    }
                    // Each domain is expanded or collapsed on its own state, before its message
                    // node; a collapsed message can therefore still hold expanded domains that
                    // show once it is opened.
                    if (domainNode.ImageKey == "progress_full")
                    {
                        domainNode.Collapse();
                    }
                    else
                    {
                        domainNode.Expand();
                    }
                }
                if (messageNode.ImageKey == "progress_full")
                {
                    messageNode.Collapse();
                }
                else
                {
                    messageNode.Expand();
                }
            }

            // Setting SelectedNode raises AfterSelect, which fills the grid and sets the buttons;
            // when the archive is empty no node is selected and nothing is raised.
            if (this.messagesTree.Nodes.Count > 0)
            {
                this.messagesTree.Nodes[0]?.EnsureVisible();
                this.messagesTree.SelectedNode = this.messagesTree.Nodes[0];
            }
        }

        /// <summary>
        /// Maps a progress stage to an image key. Created and any value not listed share
        /// "progress_0", Error maps to "error", and for example Progress.Status gives "progress_2".
        /// Only "progress_full" (Progress.Result) is treated specially, by the collapse logic in
        /// LoadTreeNodes.
        /// </summary>
        private string ProgressKey(Progress progress)
        {
            switch (progress)
            {
                case Progress.Created:
                    return "progress_0";
                case Progress.Sent:
                    return "progress_1";
                case Progress.Status:
                    return "progress_2";
                case Progress.Completion:
                    return "progress_3";
                case Progress.Result:
                    return "progress_full";
                case Progress.Error:
                    return "error";
                default:
                    return "progress_0";
            }
        }

        /// <summary>
        /// Builds "&lt;resource title&gt; - &lt;year&gt;" and appends " - TESTSERVER" when the
        /// config reports the test server; OpenSettingsUi calls it again so the caption follows a
        /// changed setting.
        /// </summary>
        private void SetTitle()
        {
            StringBuilder titleBuilder = new StringBuilder();
            titleBuilder.Append(string.Format("{0} - {1}", this.resources.GetString("$this.Text"), Program.ELMMain.Year));
            if (Program.ELMMain.Cfg.GetIsTestServer())
            {
                titleBuilder.Append(" - TESTSERVER");
            }
            this.Text = titleBuilder.ToString();
        }

        /// <summary>
        /// Sets every node-dependent button and menu pair from the selected node's level and the
        /// state of its model object. The new-message entries and Settings, Parameters, Help and
        /// Close are never touched here. The type checks compare exact runtime types, so a subclass
        /// of AhvChangeMessage or AhvEaInstitution takes the general branch.
        /// </summary>
        private void UpdateRibbonButtons()
        {
            var node = this.messagesTree.SelectedNode;
            // With no selection every node action is turned off, Delete included.
            if (node == null)
            {
                this.EnableSendFunction(false);
                this.EnableSubstitutionMessageFunction(false);
                this.EnableDeleteFunction(false);

                this.EnableStatusFunction(false);
                this.EnableCompletionFunction(false);
                this.EnableResultFunction(false);
                this.EnableCreatePdfFunction(false);
                return;
            }

            switch (node.Level)
            {
                case 0:
                    var messageInfos = node.Tag as IMessageInfos;
                    // A message can be deleted while it is a test case or has not been sent yet; a
                    // real message that has been sent stays.
                    this.EnableDeleteFunction(enable:messageInfos.TestCase || !messageInfos.IsSent);
                    
                    var isChangeMessage = messageInfos.GetType() == typeof(AhvChangeMessage);
                    // The PDF of a change message is made per domain or institution; its result
                    // follows the pending results of its domains below.
                    this.EnableCreatePdfFunction(enable:!isChangeMessage);

                    // An unsent message offers only Send; all server actions wait until it has
                    // gone out.
                    if (!messageInfos.IsSent)                    
                    {
                        this.EnableSendFunction(enable:true);
                        this.EnableSubstitutionMessageFunction(enable:false);
                        this.EnableStatusFunction(enable:false);
                        this.EnableCompletionFunction(enable:false);
                        this.EnableResultFunction(enable:false);
                    }
                    else if(messageInfos.JobFinished == false)
                    {
                        this.EnableSendFunction(enable:false);
                        this.EnableSubstitutionMessageFunction(enable:messageInfos.Progress != Progress.Result && messageInfos.Progress != Progress.Created);
                        this.EnableStatusFunction(enable:true);
                        this.EnableCompletionFunction(enable:false);
                        // Domains is read only for change messages because of the short-circuit
                        // &&, and Result turns on when at least one of their domains still has
                        // results pending.
                        this.EnableResultFunction(isChangeMessage && messageInfos.Domains.Any(messageDomain => messageDomain.HasResultsPending));
                    }
                    else
                    {
                        this.EnableSendFunction(false);
                        this.EnableSubstitutionMessageFunction(enable:messageInfos.Progress != Progress.Result && messageInfos.Progress != Progress.Created);
                        this.EnableStatusFunction(false);
                        this.EnableCompletionFunction(false);
                        this.EnableResultFunction(isChangeMessage && messageInfos.Domains.Any(messageDomain => messageDomain.HasResultsPending));
                    }
                    break;
                case 1:
                    // Domains and institutions can only be deleted as part of a test-case message;
                    // the Tag of the parent is assumed to be an IMessageInfos.
                    var parentMessagesInfos = node.Parent.Tag as IMessageInfos;
                    this.EnableDeleteFunction(parentMessagesInfos.TestCase);
                    
                    var domain = node.Tag as Domain;
                    this.EnableSendFunction(false);
                    this.EnableSubstitutionMessageFunction(false);
                    this.EnableStatusFunction(false);
                    this.EnableCompletionFunction(false);

                    this.EnableResultFunction(domain.HasResultsPending);

                    if(parentMessagesInfos.GetType() == typeof(AhvChangeMessage))
                    {
                        // For a change message the domain PDF waits until every result of the
                        // domain is ready; for other messages it is always available.
                        this.EnableCreatePdfFunction(domain.AllResultsReady);
                    }
                    else
                    {
                        this.EnableCreatePdfFunction(enable:true);
                    }

                    break;
                case 2:
                    // Two levels up is the owning message, whose test-case flag decides deletion
                    // here too.
                    var institutionParentMessageInfos = node.Parent.Parent.Tag as IMessageInfos;
                    this.EnableDeleteFunction(institutionParentMessageInfos.TestCase);

                    var institution = node.Tag as IInstitution;
                    this.EnableSendFunction(false);
                    this.EnableSubstitutionMessageFunction(false);
                    this.EnableStatusFunction(false);

                    // Completion needs a pending completion status and a result still pending; for
                    // example Pending with ResultPending true enables it, while Expired disables
                    // both Completion and Result.
                    var enableCompletion = institution.CompletionStatus == CompletionInfo.Status.Pending && institution.ResultPending;
                    this.EnableCompletionFunction(enableCompletion);

                    var enableResult = institution.CompletionStatus != CompletionInfo.Status.Expired && institution.ResultPending;
                    this.EnableResultFunction(enableResult);

                    if(institution.GetType() == typeof(AhvEaInstitution))
                    {
                        this.EnableCreatePdfFunction(institution.ResultFinished);//not ResultPending, so it corresponds to allResult (1 or more pending changed to 0)
                    }
                    else
                    {
                        this.EnableCreatePdfFunction(enable:true);
                    }

                    break;
            }
        }

        /// <summary>
        /// Cancels the tree menu when nothing is selected, so a right click on empty space shows no
        /// menu; otherwise the item states are refreshed just before it opens.
        /// </summary>
        private void ToolStripMenuItem_Opening(object sender, CancelEventArgs e)
        {
            if (this.messagesTree.SelectedNode != null)
            {
                this.UpdateRibbonButtons();
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Delete exists only on the ribbon, so this is the one helper that sets a single control.
        /// </summary>
        private void EnableDeleteFunction(bool enable)
        {
            this.rbnBtnDelete.Enabled = enable;
        }

        /// <summary>
        /// Each remaining helper sets the tree menu item and its ribbon button together, so both
        /// always show the same enabled state.
        /// </summary>
        private void EnableSendFunction(bool enable = false)
        {
            this.toolStripMenuItem_Senden.Enabled = enable;
            this.rbnBtnSend.Enabled = enable;
        }

        private void EnableStatusFunction(bool enable = false)
        {
            this.toolStripMenuItem_Quitttung.Enabled = enable;
            this.rbnBtnGetState.Enabled = enable;
        }

        private void EnableCompletionFunction(bool enable = false)
        {
            this.toolStripMenuItem_Freigeben.Enabled = enable;
            this.rbnBtnCompletion.Enabled = enable;
        }

        private void EnableResultFunction(bool enable = false)
        {
            this.toolStripMenuItem_Resultat.Enabled = enable;
            this.rbnBtnGetResult.Enabled = enable;
        }

        private void EnableSubstitutionMessageFunction(bool enable = false)
        {
            this.toolStripMenuItem_Ersatzmeldung.Enabled = enable;
            this.rbnBtnReplace.Enabled = enable;
        }

        private void EnableCreatePdfFunction(bool enable = false)
        {
            this.toolStripMenuItem_PdfErstellen.Enabled = enable;
            this.rbnBtnCreatePdf.Enabled = enable;
        }

        /// <summary>
        /// A right click moves the selection to the node under the pointer so the context menu acts
        /// on that node. Clicking empty space yields null, clears the selection and turns the node
        /// actions off.
        /// </summary>
        private void MessagesTree_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // GetNodeAt returns null over empty space.
                this.messagesTree.SelectedNode = this.messagesTree.GetNodeAt(e.X, e.Y);
                this.UpdateRibbonButtons();
            }
        }

        /// <summary>
        /// The selected node is coloured by hand: the previous node gets the tree's own colours
        /// back, the new one gets the highlight colours, and the node is remembered for the next
        /// change. Then the grid and the buttons are rebuilt for it.
        /// </summary>
        private void MessagesTree_AfterSelect(object sender, TreeViewEventArgs args)
        {
            // manage background and foreground color of the previous and new node
            if (this.previousSelectedNode != null)
            {
                this.previousSelectedNode.BackColor = this.messagesTree.BackColor;
                this.previousSelectedNode.ForeColor = this.messagesTree.ForeColor;
            }

            args.Node.BackColor = SystemColors.Highlight;
            args.Node.ForeColor = Color.White;
            // Stored after recolouring so the next AfterSelect can reset this node.
            this.previousSelectedNode = this.messagesTree.SelectedNode;

            this.UpdateGrid();
            this.UpdateRibbonButtons();
        }

        /// <summary>
        /// The Tag is handled as dynamic, so the overload of CreateGridColumns and CreateGridRows
        /// is chosen at run time by the object's actual type, the most specific one winning. An
        /// AhvEaInstitution gets the person columns, a QstInstitution gets institution and person
        /// columns, and any other IInstitution the short set. An AhvEaDomain gets its own columns
        /// but the Domain row builder, since there is no row overload for it.
        /// </summary>
        private void UpdateGrid()
        {
            if (this.messagesTree.SelectedNode != null)
            {
                dynamic item = this.messagesTree.SelectedNode.Tag;
                this.CreateGridColumns(item);
                this.CreateGridRows(item);
                // Columns are sized to their content after the rows are in, so widths fit the new
                // data.
                this.messagesGrid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            }
        }

        /// <summary>
        /// Message level: icon, institution, message text and request columns. Clearing the columns
        /// also removes every row, so rows of the previous selection never remain.
        /// </summary>
        private void CreateGridColumns(IMessageInfos message)
        {
            this.messagesGrid.Columns.Clear();
            this.messagesGrid.Columns.AddRange(new DataGridViewColumn[] { icon, institutionID, this.message, requestID });
            // AllowUserToOrderColumns lets the user drag columns around, so each overload sets the
            // display order again.
            icon.DisplayIndex = 0;
            institutionID.DisplayIndex = 1;
            this.message.DisplayIndex = 2;
            requestID.DisplayIndex = 3;
        }

        /// <summary>
        /// Domain level uses the short institution set; its rows are the rows of all its
        /// institutions.
        /// </summary>
        private void CreateGridColumns(Domain domain)
        {
            this.messagesGrid.Columns.Clear();
            this.messagesGrid.Columns.AddRange(new DataGridViewColumn[] { icon, institutionID, message });
            icon.DisplayIndex = 0;
            institutionID.DisplayIndex = 1;
        }

        /// <summary>
        /// AHV entry/exit domain: the message column is added second but shown last, after the
        /// person number and names.
        /// </summary>
        private void CreateGridColumns(AhvEaDomain domain)
        {
            this.messagesGrid.Columns.Clear();
            this.messagesGrid.Columns.AddRange(new DataGridViewColumn[] { icon, message, personNr, lastName, firstName });
            icon.DisplayIndex = 0;
            personNr.DisplayIndex = 1;
            lastName.DisplayIndex = 2;
            firstName.DisplayIndex = 3;
            message.DisplayIndex = 4;
        }

        /// <summary>
        /// Institution level for every institution type without its own overload.
        /// </summary>
        private void CreateGridColumns(IInstitution institution)
        {
            this.messagesGrid.Columns.Clear();
            this.messagesGrid.Columns.AddRange(new DataGridViewColumn[] { icon, institutionID, message });
            icon.DisplayIndex = 0;
            institutionID.DisplayIndex = 1;
            message.DisplayIndex = 2;
        }

        /// <summary>
        /// Same layout as the AHV entry/exit domain, so an institution and its domain look alike.
        /// </summary>
        private void CreateGridColumns(AhvEaInstitution institution)
        {
            this.messagesGrid.Columns.Clear();
            this.messagesGrid.Columns.AddRange(new DataGridViewColumn[] { icon, message, personNr, lastName, firstName });
            icon.DisplayIndex = 0;
            personNr.DisplayIndex = 1;
            lastName.DisplayIndex = 2;
            firstName.DisplayIndex = 3;
            message.DisplayIndex = 4;
        }

        /// <summary>
        /// Tax-at-source institutions show all six columns, institution and message first, then the
        /// person.
        /// </summary>
        private void CreateGridColumns(QstInstitution institution)
        {
            this.messagesGrid.Columns.Clear();
            this.messagesGrid.Columns.AddRange(new DataGridViewColumn[] { icon, institutionID, message, personNr, lastName, firstName });
            icon.DisplayIndex = 0;
            institutionID.DisplayIndex = 1;
            message.DisplayIndex = 2;
            personNr.DisplayIndex = 3;
            lastName.DisplayIndex = 4;
            firstName.DisplayIndex = 5;
        }

        /// <summary>
        /// Each detail is a dictionary whose keys name grid columns. There is no null check here,
        /// so every key must be one of this message-level set: "icon", "institutionId", "message"
        /// or "requestId".
        /// </summary>
        private void CreateGridRows(IMessageInfos message)
        {
            foreach (var detail in message.Details)
            {
                int rowIndex = this.messagesGrid.Rows.Add();
                DataGridViewRow row = this.messagesGrid.Rows[rowIndex];
                foreach (string key in detail.Keys)
                {
                    int index = this.messagesGrid.Columns[key].Index;
                    if (key == "icon")
                    {
                        // The "icon" value is an image key; ImageList returns null for an unknown
                        // key, which leaves the cell without an image.
                        row.Cells[index].Value = this.imageList1.Images[detail[key]];
                    }
                    else
                    {
                        row.Cells[index].Value = detail[key];
                    }
                }
            }
        }

        /// <summary>
        /// Appends the rows of every institution in order under the domain's columns; the dynamic
        /// loop variable sends each one through the row overload at run time.
        /// </summary>
        private void CreateGridRows(Domain domain)
        {
            foreach (dynamic institution in domain.Institutions)
            {
                this.CreateGridRows(institution);
            }
        }

        /// <summary>
        /// Adds two blocks of rows: first the stored details, then the lines from ResultText. Keys
        /// with no column in the current set are dropped, which lets the same details show under
        /// narrower layouts; for example at domain level a QstInstitution detail keeps its icon,
        /// institutionId and message but loses personNr and the names.
        /// </summary>
        private void CreateGridRows(IInstitution institution)
        {
            foreach (var detail in institution.Details)
            {
                int rowIndex = this.messagesGrid.Rows.Add();
                DataGridViewRow row = this.messagesGrid.Rows[rowIndex];
                foreach (string key in detail.Keys)
                {
                    if (this.messagesGrid.Columns[key] != null)
                    {
                        int index = this.messagesGrid.Columns[key].Index;
                        if (key == "icon")
                        {
                            row.Cells[index].Value = this.imageList1.Images[detail[key]];
                        }
                        else
                        {
                            row.Cells[index].Value = detail[key];
                        }
                    }
                }
            }

            foreach (var resultText in institution.ResultText())
            {
                int rowIndex = this.messagesGrid.Rows.Add();
                DataGridViewRow row = this.messagesGrid.Rows[rowIndex];
                foreach (string key in resultText.Keys)
                {
                    if (this.messagesGrid.Columns[key] != null)
                    {
                        int index = this.messagesGrid.Columns[key].Index;
                        if (key == "icon")
                        {
                            row.Cells[index].Value = this.imageList1.Images[resultText[key]];
                        }
                        else
                        {
                            row.Cells[index].Value = resultText[key];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tree reload selects the first node and so already runs AfterSelect; the two explicit
        /// calls then repeat the update for the current selection and cover an empty tree, where
        /// nothing fires and every node action ends up disabled.
        /// </summary>
        private void UpdateUI()
        {
            this.LoadTreeNodes();
            this.UpdateGrid();
            this.UpdateRibbonButtons();
        }

        /// <summary>
        /// At any level the handler climbs to the owning message and deletes by its RequestID, so
        /// deleting from a domain or institution node removes the files of the whole message. It
        /// needs a selected node, which the Delete button's enabled rule ensures.
        /// </summary>
        private void DoDelete(object sender, EventArgs e)
        {
            var node = this.messagesTree.SelectedNode;
            IMessageInfos messageItem;
            switch (node.Level)
            {
                case 0:
                    messageItem = node.Tag as IMessageInfos;
                    Program.ELMMain.Admin.DeleteFiles(messageItem.RequestID);
                    break;
                case 1:
                    messageItem = node.Parent.Tag as IMessageInfos;
                    Program.ELMMain.Admin.DeleteFiles(messageItem.RequestID);
                    break;
                case 2:
                    messageItem = node.Parent.Parent.Tag as IMessageInfos;
                    Program.ELMMain.Admin.DeleteFiles(messageItem.RequestID);
                    break;
            }
            this.UpdateUI();
        }

        /// <summary>
        /// Send is enabled only at level 0, so the Tag is the message itself. A null transmission
        /// result leaves the tree as it was; otherwise the tree is reloaded to show the new
        /// progress.
        /// </summary>
        private void DoSenden(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            var messageInfos = this.messagesTree.SelectedNode.Tag as IMessageInfos;
            StartTransmissionResult result = Program.ELMMain.Admin.SendMessage(messageInfos);
            if(result != null)
            {
                this.UpdateUI();
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The cursor is restored before any box appears. A job still running gives an error-style
        /// box and no reload; a finished job gives the success box and reloads the tree; a null
        /// status shows nothing.
        /// </summary>
        private void DoStatus(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            var messageInfos = this.messagesTree.SelectedNode.Tag as IMessageInfos;
            GetStatusFromDeclareSalaryResponse status = Program.ELMMain.Admin.RequestMessageStatus(messageInfos);
            Cursor.Current = Cursors.Default;
            if (status != null)
            {
                if (status.JobFinished == false)
                {
                    System.Windows.Forms.MessageBox.Show(owner: Form.ActiveForm, 
                        text: MessageTexts.StatusProcessing,
                        caption: this.resources.GetString("$this.Text"),
                        buttons: MessageBoxButtons.OK,
                        icon: MessageBoxIcon.Error);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(
                        text: MessageTexts.StatusSuccess,
                        caption: this.resources.GetString("$this.Text"),
                        buttons: MessageBoxButtons.OK,
                        icon: MessageBoxIcon.Information);
                    this.UpdateUI();
                }
            }
        }

        /// <summary>
        /// Completion is enabled only at level 2, so the Tag is an institution. After the request
        /// and the info box only the buttons are recomputed; the tree icons and the grid keep their
        /// old state until the next reload.
        /// </summary>
        private void DoFreigabe(object sender, EventArgs e)
        {
            var institution = this.messagesTree.SelectedNode.Tag as IInstitution;
            Program.ELMMain.Admin.MessageCompletion(institution);
            System.Windows.Forms.MessageBox.Show(
                text: MessageTexts.ResultAfterCompletion,
                caption: Strings.txtCompletion,
                buttons: MessageBoxButtons.OK,
                icon: MessageBoxIcon.Information);
            this.UpdateRibbonButtons();
        }

        /// <summary>
        /// Levels 0 and 1 request every institution still marked ResultPending below the node and
        /// then reload, without showing a result. Level 2 requests just that institution, reloads,
        /// and shows the outcome through ProcessSalaryResult, with the cursor reset first so the
        /// box is not drawn under the wait cursor. The reload moves the selection back to the
        /// newest message before that box opens.
        /// </summary>
        private void DoResultat(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            var node = this.messagesTree.SelectedNode;
            switch (node.Level)
            {
                case 0:
                    var message = node.Tag as IMessageInfos;
                    foreach (var domain in message.Domains)
                    {
                        foreach (var institution in domain.Institutions)
                        {
                            if (institution.ResultPending)
                            {
                                Program.ELMMain.Admin.RequestMessageResult(message, institution);
                            }
                        }
                    }
                    this.UpdateUI();
                    break;
                case 1:
                    var parentMessage = node.Parent.Tag as IMessageInfos;
                    var domainOfInterest = node.Tag as Domain;
                    foreach (var institution in domainOfInterest.Institutions)
                    {
                        if (institution.ResultPending)
                        {
                            Program.ELMMain.Admin.RequestMessageResult(parentMessage, institution);
                        }
                    }
                    this.UpdateUI();
                    break;
                case 2:
                    var parentparentMessageInfos = node.Parent.Parent.Tag as IMessageInfos;
                    var institutionOfInterest = node.Tag as IInstitution;
                    SalaryResultType result = Program.ELMMain.Admin.RequestMessageResult(parentparentMessageInfos, institutionOfInterest);
                    if (result != null)
                    {
                        this.UpdateUI();
                        Cursor.Current = Cursors.Default;
                        this.ProcessSalaryResult(result);
                    }
                    break;
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Climbs to the root node so the message is found from any level; its infos are turned
        /// back into FilterData, the matching create dialog opens, and the tree reloads only when
        /// that dialog closes with OK.
        /// </summary>
        private void DoErsatzmeldung(object sender, EventArgs e)
        {
            var node = this.messagesTree.SelectedNode;
            while (node.Parent != null)
            {
                node = node.Parent;
            }
            FilterData filterData = SubstitutionMessage.RecreateFilterDataFromInfos(node.Tag as IMessageInfos);
            var result = this.CreateSubstitutionMessage(filterData);
            if (result == DialogResult.OK)
            {
                this.UpdateUI();
            }
        }

        /// <summary>
        /// Passes the object of the selected level together with the owning message's Filename. The
        /// MakeSalariesPdf overload is picked at compile time from the static type of the variable
        /// (IMessageInfos, Domain or IInstitution), not at run time as in UpdateGrid. The tree is
        /// not reloaded afterwards.
        /// </summary>
        private void DoPrintPDF(object sender, EventArgs e)
        {
            var node = this.messagesTree.SelectedNode;
            var pdfProcessing = new CreatePdfSalaries();
            IMessageInfos messageItem;
            switch (node.Level)
            {
                case 0:
                    messageItem = node.Tag as IMessageInfos;
                    pdfProcessing.MakeSalariesPdf(messageItem, messageItem.Filename);
                    break;
                case 1:
                    Domain domain = node.Tag as Domain;
                    messageItem = node.Parent.Tag as IMessageInfos;
                    pdfProcessing.MakeSalariesPdf(domain, messageItem.Filename);
                    break;
                case 2:
                    IInstitution institution = node.Tag as IInstitution;
                    messageItem = node.Parent.Parent.Tag as IMessageInfos;
                    pdfProcessing.MakeSalariesPdf(institution, messageItem.Filename);
                    break;
            }
        }

        /// <summary>
        /// Reduces each kind of salary result to one ItemChoiceType8 value and an optional extra
        /// text, then shows a single box. Each branch matches result.Item by exact type; an Item of
        /// any other type leaves itemChoice null and the method returns without a box. Some kinds
        /// are read through their ItemElementName enum, others through the runtime type of their
        /// inner Item. Example: a FAKCAF result in PROCESSING sets return_msg to its expected date
        /// in short form plus "\n", and the box shows MessageTexts.Processing, ": " and that date
        /// under the txtProcessing title.
        /// </summary>
        private void ProcessSalaryResult(SalaryResultType result)
        {
            ItemChoiceType8? itemChoice = null;
            string return_msg = string.Empty;
            MessageBoxIcon icon = MessageBoxIcon.Information;

            // First check "response" objects which are directly in the base type "SalaryResultType"
            // AHVAVSSalaryResultType
            if (result.Item.GetType() == typeof(AHVAVSSalaryResultType))
            {
                AHVAVSSalaryResultType ahvavsSalaryType = result.Item as AHVAVSSalaryResultType;
                switch (ahvavsSalaryType.ItemElementName)
                {
                    case ItemChoiceType4.NOCOMPLETION:
                        itemChoice = ItemChoiceType8.NOCOMPLETION;
                        break;
                    case ItemChoiceType4.ERROR:
                        ErrorResponseType errorTypeObj = ahvavsSalaryType.Item as ErrorResponseType;
                        // Error results combine the detail text and the end-user text, each ending
                        // in a line break.
                        return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                        itemChoice = ItemChoiceType8.ERROR;
                        break;
                    case ItemChoiceType4.NOTSUPPORTED:
                        itemChoice = ItemChoiceType8.NOTSUPPORTED;
                        break;
                    case ItemChoiceType4.PROCESSING:
                        // The expected date is formatted with the current culture's short date
                        // pattern.
                        return_msg = (ahvavsSalaryType.Item as AHVAVSProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                        itemChoice = ItemChoiceType8.PROCESSING;
                        break;
                    case ItemChoiceType4.SUCCESS:
                        itemChoice = ItemChoiceType8.SUCCESS;
                        break;
                }
            }
            // BVGLPPSalaryResultType
            if (result.Item.GetType() == typeof(BVGLPPSalaryResultType))
            {
                BVGLPPSalaryResultType bvglppSalaryType = result.Item as BVGLPPSalaryResultType;
                if (bvglppSalaryType.Item.GetType() == typeof(BVGLPPMinimalResultStateType))
                {
                    // For BVGLPP the inner type alone decides: the minimal state type means
                    // completion is still missing.
                    itemChoice = ItemChoiceType8.NOCOMPLETION;
                }
                else if (bvglppSalaryType.Item.GetType() == typeof(ErrorResponseType))
                {
                    ErrorResponseType errorTypeObj = bvglppSalaryType.Item as ErrorResponseType;
                    return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                    itemChoice = ItemChoiceType8.ERROR;
                }
                else if (bvglppSalaryType.Item.GetType() == typeof(BVGLPPProcessingType))
                {
                    return_msg = (bvglppSalaryType.Item as BVGLPPProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                    itemChoice = ItemChoiceType8.PROCESSING;
                }
                else
                {
                    // The final else reads every remaining inner type as the success type and
                    // takes its ChangesConsideredUpTo value.
                    return_msg = (bvglppSalaryType.Item as BVGLPPSuccessType).ChangesConsideredUpTo.ToString() + "\n";
                    itemChoice = ItemChoiceType8.SUCCESS;
                }
            }
            // FAKCAFSalaryResultType
            if (result.Item.GetType() == typeof(FAKCAFSalaryResultType))
            {
                FAKCAFSalaryResultType fakSalaryType = result.Item as FAKCAFSalaryResultType;
                switch (fakSalaryType.ItemElementName)
                {
                    case ItemChoiceType8.NOCOMPLETION:
                        itemChoice = ItemChoiceType8.NOCOMPLETION;
                        break;
                    case ItemChoiceType8.ERROR:
                        ErrorResponseType errorTypeObj = fakSalaryType.Item as ErrorResponseType;
                        return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                        itemChoice = ItemChoiceType8.ERROR;
                        break;
                    case ItemChoiceType8.NOTSUPPORTED:
                        itemChoice = ItemChoiceType8.NOTSUPPORTED;
                        break;
                    case ItemChoiceType8.PROCESSING:
                        return_msg = (fakSalaryType.Item as FAKCAFProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                        itemChoice = ItemChoiceType8.PROCESSING;
                        break;
                    case ItemChoiceType8.SUCCESS:
                        // For FAKCAF, KTGAMC, UVGLAA and UVGZLAA success the quittance flag is put
                        // into return_msg, which the SUCCESS box text does not include.
                        return_msg = (fakSalaryType.Item as FAKCAFSuccessType).FAKCAFQuittanceWithoutCompletion.ToString() + "\n";
                        itemChoice = ItemChoiceType8.SUCCESS;
                        break;
                }
            }
            // KTGAMCSalaryResultType
            if (result.Item.GetType() == typeof(KTGAMCSalaryResultType))
            {
                KTGAMCSalaryResultType ktgamcSalaryType = result.Item as KTGAMCSalaryResultType;
                switch (ktgamcSalaryType.ItemElementName)
                {
                    case ItemChoiceType7.NOCOMPLETION:
                        itemChoice = ItemChoiceType8.NOCOMPLETION;
                        break;
                    case ItemChoiceType7.ERROR:
                        ErrorResponseType errorTypeObj = ktgamcSalaryType.Item as ErrorResponseType;
                        return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                        itemChoice = ItemChoiceType8.ERROR;
                        break;
                    case ItemChoiceType7.NOTSUPPORTED:
                        itemChoice = ItemChoiceType8.NOTSUPPORTED;
                        break;
                    case ItemChoiceType7.PROCESSING:
                        return_msg = (ktgamcSalaryType.Item as KTGAMCProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                        itemChoice = ItemChoiceType8.PROCESSING;
                        break;
                    case ItemChoiceType7.SUCCESS:
                        return_msg = (ktgamcSalaryType.Item as KTGAMCSuccessType).KTGAMCQuittanceWithoutCompletion.ToString() + "\n";
                        itemChoice = ItemChoiceType8.SUCCESS;
                        break;
                }
            }
            // StatisticSalaryResultType
            if (result.Item.GetType() == typeof(StatisticSalaryResultType))
            {
                StatisticSalaryResultType statisticType = result.Item as StatisticSalaryResultType;

                // Only the exact ResultStateBaseType counts as no completion, so a type derived
                // from it is tested by the later branches instead.
                if (statisticType.Item.GetType() == typeof(ResultStateBaseType)) // ResultBase
                {
                    itemChoice = ItemChoiceType8.NOCOMPLETION;
                }
                else if (statisticType.Item.GetType() == typeof(ErrorResponseType))
                {
                    ErrorResponseType errorTypeObj = statisticType.Item as ErrorResponseType;
                    return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                    itemChoice = ItemChoiceType8.ERROR;
                }
                else if (statisticType.Item.GetType() == typeof(StatisticProcessingType)) // ProcessingResult
                {
                    return_msg = (statisticType.Item as StatisticProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                    itemChoice = ItemChoiceType8.PROCESSING;
                }
                else
                {
                    // Any other statistic inner type counts as success, with no extra text.
                    itemChoice = ItemChoiceType8.SUCCESS;
                }
            }
            // TaxAtSourceSalaryResultType
            if (result.Item.GetType() == typeof(TaxAtSourceSalaryResultType))
            {
                TaxAtSourceSalaryResultType taxAtSourceSalaryType = result.Item as TaxAtSourceSalaryResultType;

                if (taxAtSourceSalaryType.Item.GetType() == typeof(TaxAtSourceMinimalResultStateType)) // ResultType
                {
                    itemChoice = ItemChoiceType8.NOCOMPLETION;
                }
                else if (taxAtSourceSalaryType.Item.GetType() == typeof(ErrorResponseType))
                {
                    ErrorResponseType errorTypeObj = taxAtSourceSalaryType.Item as ErrorResponseType;
                    return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                    itemChoice = ItemChoiceType8.ERROR;
                }
                else if (taxAtSourceSalaryType.Item.GetType() == typeof(TaxAtSourceProcessingType)) // ProcessingResult
                {
                    return_msg = (taxAtSourceSalaryType.Item as TaxAtSourceProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                    itemChoice = ItemChoiceType8.PROCESSING;
                }
                else
                {
                    // As with statistics, any remaining tax-at-source inner type counts as success
                    // without extra text.
                    itemChoice = ItemChoiceType8.SUCCESS;
                }
            }
            // UVGLAASalaryResultType
            if (result.Item.GetType() == typeof(UVGLAASalaryResultType))
            {
                UVGLAASalaryResultType uvgSalaryType = result.Item as UVGLAASalaryResultType;
                switch (uvgSalaryType.ItemElementName)
                {
                    case ItemChoiceType5.NOCOMPLETION:
                        itemChoice = ItemChoiceType8.NOCOMPLETION;
                        break;
                    case ItemChoiceType5.ERROR:
                        ErrorResponseType errorTypeObj = uvgSalaryType.Item as ErrorResponseType;
                        return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                        itemChoice = ItemChoiceType8.ERROR;
                        break;
                    case ItemChoiceType5.NOTSUPPORTED:
                        itemChoice = ItemChoiceType8.NOTSUPPORTED;
                        break;
                    case ItemChoiceType5.PROCESSING:
                        return_msg = (uvgSalaryType.Item as UVGLAAProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                        itemChoice = ItemChoiceType8.PROCESSING;
                        break;
                    case ItemChoiceType5.SUCCESS:
                        return_msg = (uvgSalaryType.Item as UVGLAASuccessType).UVGLAAQuittanceWithoutCompletion.ToString() + "\n";
                        itemChoice = ItemChoiceType8.SUCCESS;
                        break;
                }
            }
            // UVGZLAACSalaryResultType
            if (result.Item.GetType() == typeof(UVGZLAACSalaryResultType))
            {
                UVGZLAACSalaryResultType uvgzSalaryType = result.Item as UVGZLAACSalaryResultType;
                switch (uvgzSalaryType.ItemElementName)
                {
                    case ItemChoiceType6.NOCOMPLETION:
                        itemChoice = ItemChoiceType8.NOCOMPLETION;
                        break;
                    case ItemChoiceType6.ERROR:
                        ErrorResponseType errorTypeObj = uvgzSalaryType.Item as ErrorResponseType;
                        return_msg = errorTypeObj.DetailInformation + "\n" + errorTypeObj.EndUserInformation + "\n";
                        itemChoice = ItemChoiceType8.ERROR;
                        break;
                    case ItemChoiceType6.NOTSUPPORTED:
                        itemChoice = ItemChoiceType8.NOTSUPPORTED;
                        break;
                    case ItemChoiceType6.PROCESSING:
                        return_msg = (uvgzSalaryType.Item as UVGZLAACProcessingType).ExpectedAvailability.ToShortDateString() + "\n";
                        itemChoice = ItemChoiceType8.PROCESSING;
                        break;
                    case ItemChoiceType6.SUCCESS:
                        return_msg = (uvgzSalaryType.Item as UVGZLAACSuccessType).UVGZLAACQuittanceWithoutCompletion.ToString() + "\n";
                        itemChoice = ItemChoiceType8.SUCCESS;
                        break;
                }
            }

            // No recognised result kind means no box at all.
            if (itemChoice == null)
            {
                return;
            }

            string sMessageTitle = string.Empty;
            string sMessage = string.Empty;
            // Now check if itemChoice is available (which belongs to the MessageBody/ElementLayer Message/Response/Body... )
            if (itemChoice.HasValue)
            {
                // Sets the title, text and icon: ERROR and NOTSUPPORTED get the Hand icon, SUCCESS
                // none, PROCESSING Information and NOCOMPLETION Warning; only ERROR and PROCESSING
                // append return_msg.
                switch (itemChoice.GetValueOrDefault())
                {
                    case ItemChoiceType8.ERROR:
                        sMessageTitle = Strings.txtError;
                        sMessage = MessageTexts.ErrorInData + " " + return_msg;
                        icon = MessageBoxIcon.Hand;
                        break;
                    case ItemChoiceType8.NOTSUPPORTED:
                        sMessageTitle = Strings.txtNotSupported;
                        sMessage = MessageTexts.ErrorNotSupported;
                        icon = MessageBoxIcon.Hand;
                        break;
                    case ItemChoiceType8.SUCCESS:
                        sMessageTitle = Strings.txtSuccess;
                        sMessage = MessageTexts.ResultSuccess;
                        icon = MessageBoxIcon.None;
                        break;
                    case ItemChoiceType8.PROCESSING:
                        sMessageTitle = Strings.txtProcessing;
                        sMessage = MessageTexts.Processing + ": " + return_msg;
                        icon = MessageBoxIcon.Information;
                        break;
                    case ItemChoiceType8.NOCOMPLETION:
                        sMessageTitle = Strings.txtNoCompletion;
                        sMessage = MessageTexts.AwaitCompletion;
                        icon = MessageBoxIcon.Warning;
                        break;
                }
            }

            // The box appears only when both a title and a text were set by the switch above.
            if (itemChoice.HasValue && sMessageTitle != string.Empty && sMessage != string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(text: sMessage,
                    caption: sMessageTitle,
                    buttons: MessageBoxButtons.OK,
                    icon: icon);
            }
        }

        /// <summary>
        /// Restores the bounds saved by ELMFilter_FormClosed from the "state,left,top,width,height"
        /// string. Exactly five integers are needed, and int.Parse throws on a non-numeric part.
        /// Empty parts are removed, so "1,,2" counts as two values and is ignored. Example:
        /// "2,100,50,800,600" gives SetBounds(100, 50, 800, 600). The saved state at index 0 is not
        /// applied; the window always reopens in Normal state.
        /// </summary>
        private void ELMFilter_Load(object sender, EventArgs e)
        {
            string text = Program.ELMMain.Cfg.GetValue(ElmCfg.ELMFilter_WinPos);
            if (!string.IsNullOrEmpty(text))
            {
                List<int> values = (from v in text.Split(new char[]{','},
                    StringSplitOptions.RemoveEmptyEntries) select int.Parse(v)).ToList<int>();
                if (values.Count == 5)
                {
                    base.SetBounds(values[1], values[2], values[3], values[4]);
                    this.WindowState = FormWindowState.Normal;
                }
            }
        }

        private void ELMFilter_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A maximized or minimized window saves RestoreBounds, its normal size, so the next
            // start does not reopen with maximized bounds; only a Normal window saves its
            // DesktopBounds.
            Rectangle rectangle = this.WindowState == FormWindowState.Normal ? base.DesktopBounds : base.RestoreBounds;
            // The window state goes first as its enum number (Normal 0, Minimized 1, Maximized 2),
            // matching the five-part layout the load handler expects.
            Program.ELMMain.Cfg.SetValue(ElmCfg.ELMFilter_WinPos, string.Format("{0},{1},{2},{3},{4}", new object[]
            {
                (int) this.WindowState,
                rectangle.Left,
                rectangle.Top,
                rectangle.Width,
                rectangle.Height
            }));
        }

        /// <summary>
        /// The caption is rebuilt only when the dialog closes with OK, so a changed test-server
        /// setting shows in the title.
        /// </summary>
        private void OpenSettingsUi(object sender, EventArgs e)
        {
            using var settingsUi = new SettingsUi();
            if (settingsUi.ShowDialog() == DialogResult.OK)
            {
                this.SetTitle();
            }
        }
        /// <summary>
        /// The parameter dialog's result is ignored and nothing is refreshed afterwards.
        /// </summary>
        private void OpenParameterUi(object sender, EventArgs e)
        {
            using var parameterUi = new ParameterUi();
            parameterUi.ShowDialog();
        }

        /// <summary>
        /// The ribbon drop-down entry and the grid menu entry both lead here; the tree reloads only
        /// on OK so that a cancelled dialog keeps the current selection.
        /// </summary>
        private void CreateNewYearlyMessage()
        {
            using CreateYearlyMsg createYearlyMsg = new CreateYearlyMsg();
            if (createYearlyMsg.ShowDialog() == DialogResult.OK)
            {
                this.UpdateUI();
            }
        }

        private void RbnBtnYearlyMessage_Click(object sender, EventArgs e)
        {
            this.CreateNewYearlyMessage();
        }

        /// <summary>
        /// Same flow for tax-at-source messages: modal dialog, reload only on OK.
        /// </summary>
        private void CreateNewQstMessage()
        {
            using CreateQstMsg createQstMsg = new CreateQstMsg();
            if (createQstMsg.ShowDialog() == DialogResult.OK)
            {
                this.UpdateUI();
            }
        }

        private void RbnBtnQstMessage_Click(object sender, EventArgs e)
        {
            this.CreateNewQstMessage();
        }

        /// <summary>
        /// Same flow for AHV entry/exit messages.
        /// </summary>
        private void CreateNewAhvEmaMessage()
        {
            using CreateAHVEntryExit createAhvEmaMsg = new CreateAHVEntryExit();
            if (createAhvEmaMsg.ShowDialog() == DialogResult.OK)
            {
                this.UpdateUI();
            }
        }

        private void RbnBtnAhvEma_Click(object sender, EventArgs e)
        {
            this.CreateNewAhvEmaMessage();
        }

        private void RbnBtnClose_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which saves the window bounds.
            this.Close();
        }

        private void RbnBtnHelp_Click(object sender, EventArgs e)
        {
            // Opens the online help page for the app language through Process.Start; a language
            // not listed opens nothing.
            switch (Program.ELMMain.AppLanguage)
            {
                case Language.German:
                    Process.Start(@"https://onlinehelp.example/start/de-ch/default.htm#cshid=703");
                    break;
                case Language.French:
                    Process.Start(@"https://onlinehelp.example/start/fr-ch/default.htm#cshid=703");
                    break;
                case Language.Italian:
                    Process.Start(@"https://onlinehelp.example/start/de-ch/default.htm#cshid=703");
                    break;
            }
        }

        /// <summary>
        /// The three grid menu handlers reuse the ribbon's create methods, so both paths behave the
        /// same.
        /// </summary>
        private void ToolStripMenuItem_Qst_Click(object sender, EventArgs e)
        {
            this.CreateNewQstMessage();
        }

        private void ToolStripMenuItem_Yearly_Click(object sender, EventArgs e)
        {
            this.CreateNewYearlyMessage();
        }

        private void ToolStripMenuItem_AHV_Click(object sender, EventArgs e)
        {
            this.CreateNewAhvEmaMessage();
        }

        /// <summary>
        /// Releases the components container (image list and both menus); the base Dispose takes
        /// care of the controls added to Controls.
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
        /// Creates and lays out every control and wires the events: ribbon clicks to the Do* and
        /// Open* handlers, tree AfterSelect and MouseClick, the tree menu's Opening, and the form's
        /// Load and FormClosed. The Send, Replace, GetState, Completion and GetResult buttons start
        /// disabled until a node is selected. The image list keys are given by position, and the
        /// grid is set read-only with full-row single selection and no user rows. It sets a
        /// non-wrapping default cell style that the constructor later overrides, and column Names
        /// that the detail keys must match.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ELMDir));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.tabPage_Parameter = new System.Windows.Forms.TabPage();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.ribbon1 = new System.Windows.Forms.Ribbon();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.panelCreate = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnNew = new System.Windows.Forms.RibbonButton();
            this.rbnBtnQstMessage = new System.Windows.Forms.RibbonButton();
            this.rbnBtnYearlyMessage = new System.Windows.Forms.RibbonButton();
            this.rbnBtnAhvEma = new System.Windows.Forms.RibbonButton();
            this.rbnBtnReplace = new System.Windows.Forms.RibbonButton();
            this.rbnBtnDelete = new System.Windows.Forms.RibbonButton();
            this.panelPrint = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnCreatePdf = new System.Windows.Forms.RibbonButton();
            this.panelSend = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnSend = new System.Windows.Forms.RibbonButton();
            this.panelStatus = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnGetState = new System.Windows.Forms.RibbonButton();
            this.panelCompletion = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnCompletion = new System.Windows.Forms.RibbonButton();
            this.panelResult = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnGetResult = new System.Windows.Forms.RibbonButton();
            this.panelSettings = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnSettings = new System.Windows.Forms.RibbonButton();
            this.rbnBtnParams = new System.Windows.Forms.RibbonButton();
            this.panelHelp = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnHelp = new System.Windows.Forms.RibbonButton();
            this.panelWindow = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnClose = new System.Windows.Forms.RibbonButton();
            this.messagesTree = new System.Windows.Forms.TreeView();
            this.messagesGrid = new System.Windows.Forms.DataGridView();
            this.icon = new System.Windows.Forms.DataGridViewImageColumn();
            this.personNr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lastName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.firstName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.institutionID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.message = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.requestID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_Senden = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Quitttung = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Freigeben = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Resultat = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Ersatzmeldung = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_PdfErstellen = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_Qst = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Yearly = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_AHV = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.messagesGrid)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPage_Parameter
            // 
            resources.ApplyResources(this.tabPage_Parameter, "tabPage_Parameter");
            this.tabPage_Parameter.Name = "tabPage_Parameter";
            this.tabPage_Parameter.UseVisualStyleBackColor = true;
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // ribbon1
            // 
            this.ribbon1.BorderMode = System.Windows.Forms.RibbonWindowMode.InsideWindow;
            this.ribbon1.CaptionBarVisible = false;
            resources.ApplyResources(this.ribbon1, "ribbon1");
            this.ribbon1.Minimized = false;
            this.ribbon1.Name = "ribbon1";
            // 
            // 
            // 
            this.ribbon1.OrbDropDown.BorderRoundness = 8;
            this.ribbon1.OrbDropDown.Location = ((System.Drawing.Point)(resources.GetObject("ribbon1.OrbDropDown.Location")));
            this.ribbon1.OrbDropDown.Name = "";
            this.ribbon1.OrbDropDown.Size = ((System.Drawing.Size)(resources.GetObject("ribbon1.OrbDropDown.Size")));
            this.ribbon1.OrbDropDown.TabIndex = ((int)(resources.GetObject("ribbon1.OrbDropDown.TabIndex")));
            this.ribbon1.OrbStyle = System.Windows.Forms.RibbonOrbStyle.Office_2010_Extended;
            this.ribbon1.OrbVisible = false;
            this.ribbon1.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
            this.ribbon1.Tabs.Add(this.ribbonTab1);
            this.ribbon1.TabsMargin = new System.Windows.Forms.Padding(5, 2, 20, 0);
            this.ribbon1.TabSpacing = 4;
            this.ribbon1.ThemeColor = System.Windows.Forms.RibbonTheme.Black;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Name = "ribbonTab1";
            this.ribbonTab1.Panels.Add(this.panelCreate);
            this.ribbonTab1.Panels.Add(this.panelPrint);
            this.ribbonTab1.Panels.Add(this.panelSend);
            this.ribbonTab1.Panels.Add(this.panelStatus);
            this.ribbonTab1.Panels.Add(this.panelCompletion);
            this.ribbonTab1.Panels.Add(this.panelResult);
            this.ribbonTab1.Panels.Add(this.panelSettings);
            this.ribbonTab1.Panels.Add(this.panelHelp);
            this.ribbonTab1.Panels.Add(this.panelWindow);
            resources.ApplyResources(this.ribbonTab1, "ribbonTab1");
            // 
            // panelCreate
            // 
            this.panelCreate.ButtonMoreEnabled = false;
            this.panelCreate.ButtonMoreVisible = false;
            this.panelCreate.Items.Add(this.rbnBtnNew);
            this.panelCreate.Items.Add(this.rbnBtnReplace);
            this.panelCreate.Items.Add(this.rbnBtnDelete);
            this.panelCreate.Name = "panelCreate";
            resources.ApplyResources(this.panelCreate, "panelCreate");
            // 
            // rbnBtnNew
            // 
            this.rbnBtnNew.DrawDropDownIconsBar = false;
            this.rbnBtnNew.DropDownItems.Add(this.rbnBtnQstMessage);
            this.rbnBtnNew.DropDownItems.Add(this.rbnBtnYearlyMessage);
            this.rbnBtnNew.DropDownItems.Add(this.rbnBtnAhvEma);
            this.rbnBtnNew.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnNew.Image")));
            this.rbnBtnNew.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnNew.LargeImage")));
            this.rbnBtnNew.Name = "rbnBtnNew";
            this.rbnBtnNew.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnNew.SmallImage")));
            this.rbnBtnNew.Style = System.Windows.Forms.RibbonButtonStyle.DropDown;
            resources.ApplyResources(this.rbnBtnNew, "rbnBtnNew");
            // 
            // rbnBtnQstMessage
            // 
            this.rbnBtnQstMessage.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.rbnBtnQstMessage.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnQstMessage.Image")));
            this.rbnBtnQstMessage.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnQstMessage.LargeImage")));
            this.rbnBtnQstMessage.Name = "rbnBtnQstMessage";
            this.rbnBtnQstMessage.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnQstMessage.SmallImage")));
            resources.ApplyResources(this.rbnBtnQstMessage, "rbnBtnQstMessage");
            this.rbnBtnQstMessage.Click += new System.EventHandler(this.RbnBtnQstMessage_Click);
            // 
            // rbnBtnYearlyMessage
            // 
            this.rbnBtnYearlyMessage.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.rbnBtnYearlyMessage.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnYearlyMessage.Image")));
            this.rbnBtnYearlyMessage.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnYearlyMessage.LargeImage")));
            this.rbnBtnYearlyMessage.Name = "rbnBtnYearlyMessage";
            this.rbnBtnYearlyMessage.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnYearlyMessage.SmallImage")));
            resources.ApplyResources(this.rbnBtnYearlyMessage, "rbnBtnYearlyMessage");
            this.rbnBtnYearlyMessage.Click += new System.EventHandler(this.RbnBtnYearlyMessage_Click);
            // 
            // rbnBtnAhvEma
            // 
            this.rbnBtnAhvEma.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.rbnBtnAhvEma.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnAhvEma.Image")));
            this.rbnBtnAhvEma.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnAhvEma.LargeImage")));
            this.rbnBtnAhvEma.Name = "rbnBtnAhvEma";
            this.rbnBtnAhvEma.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnAhvEma.SmallImage")));
            resources.ApplyResources(this.rbnBtnAhvEma, "rbnBtnAhvEma");
            this.rbnBtnAhvEma.Click += new System.EventHandler(this.RbnBtnAhvEma_Click);
            // 
            // rbnBtnReplace
            // 
            this.rbnBtnReplace.AltKey = "";
            this.rbnBtnReplace.Enabled = false;
            this.rbnBtnReplace.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnReplace.Image")));
            this.rbnBtnReplace.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnReplace.LargeImage")));
            this.rbnBtnReplace.MinimumSize = new System.Drawing.Size(86, 0);
            this.rbnBtnReplace.Name = "rbnBtnReplace";
            this.rbnBtnReplace.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnReplace.SmallImage")));
            resources.ApplyResources(this.rbnBtnReplace, "rbnBtnReplace");
            this.rbnBtnReplace.Click += new System.EventHandler(this.DoErsatzmeldung);
            // 
            // rbnBtnDelete
            // 
            this.rbnBtnDelete.AltKey = "";
            this.rbnBtnDelete.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnDelete.Image")));
            this.rbnBtnDelete.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnDelete.LargeImage")));
            this.rbnBtnDelete.Name = "rbnBtnDelete";
            this.rbnBtnDelete.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnDelete.SmallImage")));
            resources.ApplyResources(this.rbnBtnDelete, "rbnBtnDelete");
            this.rbnBtnDelete.Click += new System.EventHandler(this.DoDelete);
            // 
            // panelPrint
            // 
            this.panelPrint.ButtonMoreEnabled = false;
            this.panelPrint.ButtonMoreVisible = false;
            this.panelPrint.Items.Add(this.rbnBtnCreatePdf);
            this.panelPrint.Name = "panelPrint";
            resources.ApplyResources(this.panelPrint, "panelPrint");
            // 
            // rbnBtnCreatePdf
            // 
            this.rbnBtnCreatePdf.AltKey = "";
            this.rbnBtnCreatePdf.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnCreatePdf.Image")));
            this.rbnBtnCreatePdf.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCreatePdf.LargeImage")));
            this.rbnBtnCreatePdf.Name = "rbnBtnCreatePdf";
            this.rbnBtnCreatePdf.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCreatePdf.SmallImage")));
            resources.ApplyResources(this.rbnBtnCreatePdf, "rbnBtnCreatePdf");
            this.rbnBtnCreatePdf.Click += new System.EventHandler(this.DoPrintPDF);
            // 
            // panelSend
            // 
            this.panelSend.ButtonMoreEnabled = false;
            this.panelSend.ButtonMoreVisible = false;
            this.panelSend.Items.Add(this.rbnBtnSend);
            this.panelSend.Name = "panelSend";
            resources.ApplyResources(this.panelSend, "panelSend");
            // 
            // rbnBtnSend
            // 
            this.rbnBtnSend.AltKey = "";
            this.rbnBtnSend.Enabled = false;
            this.rbnBtnSend.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnSend.Image")));
            this.rbnBtnSend.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnSend.LargeImage")));
            this.rbnBtnSend.Name = "rbnBtnSend";
            this.rbnBtnSend.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnSend.SmallImage")));
            resources.ApplyResources(this.rbnBtnSend, "rbnBtnSend");
            this.rbnBtnSend.Click += new System.EventHandler(this.DoSenden);
            // 
            // panelStatus
            // 
            this.panelStatus.ButtonMoreEnabled = false;
            this.panelStatus.ButtonMoreVisible = false;
            this.panelStatus.Items.Add(this.rbnBtnGetState);
            this.panelStatus.Name = "panelStatus";
            resources.ApplyResources(this.panelStatus, "panelStatus");
            // 
            // rbnBtnGetState
            // 
            this.rbnBtnGetState.AltKey = "";
            this.rbnBtnGetState.Enabled = false;
            this.rbnBtnGetState.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnGetState.Image")));
            this.rbnBtnGetState.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnGetState.LargeImage")));
            this.rbnBtnGetState.MinimumSize = new System.Drawing.Size(66, 0);
            this.rbnBtnGetState.Name = "rbnBtnGetState";
            this.rbnBtnGetState.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnGetState.SmallImage")));
            resources.ApplyResources(this.rbnBtnGetState, "rbnBtnGetState");
            this.rbnBtnGetState.Click += new System.EventHandler(this.DoStatus);
            // 
            // panelCompletion
            // 
            this.panelCompletion.ButtonMoreEnabled = false;
            this.panelCompletion.ButtonMoreVisible = false;
            this.panelCompletion.Items.Add(this.rbnBtnCompletion);
            this.panelCompletion.Name = "panelCompletion";
            resources.ApplyResources(this.panelCompletion, "panelCompletion");
            // 
            // rbnBtnCompletion
            // 
            this.rbnBtnCompletion.AltKey = "";
            this.rbnBtnCompletion.Enabled = false;
            this.rbnBtnCompletion.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnCompletion.Image")));
            this.rbnBtnCompletion.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCompletion.LargeImage")));
            this.rbnBtnCompletion.Name = "rbnBtnCompletion";
            this.rbnBtnCompletion.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCompletion.SmallImage")));
            resources.ApplyResources(this.rbnBtnCompletion, "rbnBtnCompletion");
            this.rbnBtnCompletion.Click += new System.EventHandler(this.DoFreigabe);
            // 
            // panelResult
            // 
            this.panelResult.ButtonMoreEnabled = false;
            this.panelResult.ButtonMoreVisible = false;
            this.panelResult.Items.Add(this.rbnBtnGetResult);
            this.panelResult.Name = "panelResult";
            resources.ApplyResources(this.panelResult, "panelResult");
            // 
            // rbnBtnGetResult
            // 
            this.rbnBtnGetResult.AltKey = "";
            this.rbnBtnGetResult.Enabled = false;
            this.rbnBtnGetResult.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnGetResult.Image")));
            this.rbnBtnGetResult.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnGetResult.LargeImage")));
            this.rbnBtnGetResult.MinimumSize = new System.Drawing.Size(60, 0);
            this.rbnBtnGetResult.Name = "rbnBtnGetResult";
            this.rbnBtnGetResult.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnGetResult.SmallImage")));
            resources.ApplyResources(this.rbnBtnGetResult, "rbnBtnGetResult");
            this.rbnBtnGetResult.Click += new System.EventHandler(this.DoResultat);
            // 
            // panelSettings
            // 
            this.panelSettings.ButtonMoreEnabled = false;
            this.panelSettings.ButtonMoreVisible = false;
            this.panelSettings.Items.Add(this.rbnBtnSettings);
            this.panelSettings.Items.Add(this.rbnBtnParams);
            this.panelSettings.Name = "panelSettings";
            resources.ApplyResources(this.panelSettings, "panelSettings");
            // 
            // rbnBtnSettings
            // 
            this.rbnBtnSettings.AltKey = "";
            this.rbnBtnSettings.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnSettings.Image")));
            this.rbnBtnSettings.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnSettings.LargeImage")));
            this.rbnBtnSettings.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.rbnBtnSettings.Name = "rbnBtnSettings";
            this.rbnBtnSettings.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnSettings.SmallImage")));
            resources.ApplyResources(this.rbnBtnSettings, "rbnBtnSettings");
            this.rbnBtnSettings.Click += new System.EventHandler(this.OpenSettingsUi);
            // 
            // rbnBtnParams
            // 
            this.rbnBtnParams.AltKey = "";
            this.rbnBtnParams.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnParams.Image")));
            this.rbnBtnParams.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnParams.LargeImage")));
            this.rbnBtnParams.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.rbnBtnParams.Name = "rbnBtnParams";
            this.rbnBtnParams.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnParams.SmallImage")));
            resources.ApplyResources(this.rbnBtnParams, "rbnBtnParams");
            this.rbnBtnParams.Click += new System.EventHandler(this.OpenParameterUi);
            // 
            // panelHelp
            // 
            this.panelHelp.ButtonMoreEnabled = false;
            this.panelHelp.ButtonMoreVisible = false;
            this.panelHelp.Items.Add(this.rbnBtnHelp);
            this.panelHelp.Name = "panelHelp";
            resources.ApplyResources(this.panelHelp, "panelHelp");
            // 
            // rbnBtnHelp
            // 
            this.rbnBtnHelp.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnHelp.Image")));
            this.rbnBtnHelp.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnHelp.LargeImage")));
            this.rbnBtnHelp.MinimumSize = new System.Drawing.Size(48, 0);
            this.rbnBtnHelp.Name = "rbnBtnHelp";
            this.rbnBtnHelp.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnHelp.SmallImage")));
            resources.ApplyResources(this.rbnBtnHelp, "rbnBtnHelp");
            this.rbnBtnHelp.Click += new System.EventHandler(this.RbnBtnHelp_Click);
            // 
            // panelWindow
            // 
            this.panelWindow.ButtonMoreEnabled = false;
            this.panelWindow.ButtonMoreVisible = false;
            this.panelWindow.Items.Add(this.rbnBtnClose);
            this.panelWindow.Name = "panelWindow";
            resources.ApplyResources(this.panelWindow, "panelWindow");
            // 
            // rbnBtnClose
            // 
            this.rbnBtnClose.AltKey = "";
            this.rbnBtnClose.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnClose.Image")));
            this.rbnBtnClose.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnClose.LargeImage")));
            this.rbnBtnClose.Name = "rbnBtnClose";
            this.rbnBtnClose.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnClose.SmallImage")));
            resources.ApplyResources(this.rbnBtnClose, "rbnBtnClose");
            this.rbnBtnClose.Click += new System.EventHandler(this.RbnBtnClose_Click);
            // 
            // messagesTree
            //
            resources.ApplyResources(this.messagesTree, "messagesTree");
            this.messagesTree.Name = "messagesTree";
            this.messagesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.MessagesTree_AfterSelect);
            this.messagesTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MessagesTree_Click);
            // 
            // messagesGrid
            // 
            this.messagesGrid.AllowUserToAddRows = false;
            this.messagesGrid.AllowUserToDeleteRows = false;
            this.messagesGrid.AllowUserToOrderColumns = true;
            resources.ApplyResources(this.messagesGrid, "messagesGrid");
            this.messagesGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.messagesGrid.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.messagesGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.messagesGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.icon,
            this.personNr,
            this.lastName,
            this.firstName,
            this.institutionID,
            this.message,
            this.requestID});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Gainsboro;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.messagesGrid.DefaultCellStyle = dataGridViewCellStyle1;
            this.messagesGrid.MultiSelect = false;
            this.messagesGrid.Name = "messagesGrid";
            this.messagesGrid.ReadOnly = true;
            this.messagesGrid.RowHeadersVisible = false;
            this.messagesGrid.RowTemplate.Height = 46;
            this.messagesGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // icon
            // 
            this.icon.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.icon, "icon");
            this.icon.Name = "icon";
            this.icon.ReadOnly = true;
            this.icon.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // personNr
            // 
            resources.ApplyResources(this.personNr, "personNr");
            this.personNr.Name = "personNr";
            this.personNr.ReadOnly = true;
            this.personNr.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // lastName
            // 
            resources.ApplyResources(this.lastName, "lastName");
            this.lastName.Name = "lastName";
            this.lastName.ReadOnly = true;
            this.lastName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // firstName
            // 
            resources.ApplyResources(this.firstName, "firstName");
            this.firstName.Name = "firstName";
            this.firstName.ReadOnly = true;
            this.firstName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // institutionID
            // 
            this.institutionID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.institutionID, "institutionID");
            this.institutionID.Name = "institutionId";
            this.institutionID.ReadOnly = true;
            this.institutionID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // message
            // 
            this.message.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.message.DefaultCellStyle = dataGridViewCellStyle2;
            this.message.FillWeight = 200F;
            resources.ApplyResources(this.message, "message");
            this.message.Name = "message";
            this.message.ReadOnly = true;
            this.message.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // requestID
            // 
            this.requestID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.requestID, "requestID");
            this.requestID.Name = "requestId";
            this.requestID.ReadOnly = true;
            this.requestID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "message");
            this.imageList1.Images.SetKeyName(1, "progress_0");
            this.imageList1.Images.SetKeyName(2, "progress_1");
            this.imageList1.Images.SetKeyName(3, "progress_2");
            this.imageList1.Images.SetKeyName(4, "progress_3");
            this.imageList1.Images.SetKeyName(5, "progress_full");
            this.imageList1.Images.SetKeyName(6, "ok");
            this.imageList1.Images.SetKeyName(7, "info");
            this.imageList1.Images.SetKeyName(8, "warning");
            this.imageList1.Images.SetKeyName(9, "error");
            this.imageList1.Images.SetKeyName(10, "wait");
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Senden,
            this.toolStripMenuItem_Quitttung,
            this.toolStripMenuItem_Freigeben,
            this.toolStripMenuItem_Resultat,
            this.toolStripMenuItem_Ersatzmeldung,
            this.toolStripMenuItem_PdfErstellen});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.ToolStripMenuItem_Opening);
            // 
            // toolStripMenuItem_Senden
            // 
            this.toolStripMenuItem_Senden.Name = "toolStripMenuItem_Senden";
            resources.ApplyResources(this.toolStripMenuItem_Senden, "toolStripMenuItem_Senden");
            this.toolStripMenuItem_Senden.Click += new System.EventHandler(this.DoSenden);
            // 
            // toolStripMenuItem_Quitttung
            // 
            this.toolStripMenuItem_Quitttung.Name = "toolStripMenuItem_Quitttung";
            resources.ApplyResources(this.toolStripMenuItem_Quitttung, "toolStripMenuItem_Quitttung");
            this.toolStripMenuItem_Quitttung.Click += new System.EventHandler(this.DoStatus);
            // 
            // toolStripMenuItem_Freigeben
            // 
            this.toolStripMenuItem_Freigeben.Name = "toolStripMenuItem_Freigeben";
            resources.ApplyResources(this.toolStripMenuItem_Freigeben, "toolStripMenuItem_Freigeben");
            this.toolStripMenuItem_Freigeben.Click += new System.EventHandler(this.DoFreigabe);
            // 
            // toolStripMenuItem_Resultat
            // 
            this.toolStripMenuItem_Resultat.Name = "toolStripMenuItem_Resultat";
            resources.ApplyResources(this.toolStripMenuItem_Resultat, "toolStripMenuItem_Resultat");
            this.toolStripMenuItem_Resultat.Click += new System.EventHandler(this.DoResultat);
            // 
            // toolStripMenuItem_Ersatzmeldung
            // 
            this.toolStripMenuItem_Ersatzmeldung.Name = "toolStripMenuItem_Ersatzmeldung";
            resources.ApplyResources(this.toolStripMenuItem_Ersatzmeldung, "toolStripMenuItem_Ersatzmeldung");
            this.toolStripMenuItem_Ersatzmeldung.Click += new System.EventHandler(this.DoErsatzmeldung);
            // 
            // toolStripMenuItem_PdfErstellen
            // 
            this.toolStripMenuItem_PdfErstellen.Name = "toolStripMenuItem_PdfErstellen";
            resources.ApplyResources(this.toolStripMenuItem_PdfErstellen, "toolStripMenuItem_PdfErstellen");
            this.toolStripMenuItem_PdfErstellen.Click += new System.EventHandler(this.DoPrintPDF);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Qst,
            this.toolStripMenuItem_Yearly,
            this.toolStripMenuItem_AHV});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            resources.ApplyResources(this.contextMenuStrip2, "contextMenuStrip2");
            // 
            // toolStripMenuItem_Qst
            // 
            this.toolStripMenuItem_Qst.Name = "toolStripMenuItem_Qst";
            resources.ApplyResources(this.toolStripMenuItem_Qst, "toolStripMenuItem_Qst");
            this.toolStripMenuItem_Qst.Click += new System.EventHandler(this.ToolStripMenuItem_Qst_Click);
            // 
            // toolStripMenuItem_Yearly
            // 
            this.toolStripMenuItem_Yearly.Name = "toolStripMenuItem_Yearly";
            resources.ApplyResources(this.toolStripMenuItem_Yearly, "toolStripMenuItem_Yearly");
            this.toolStripMenuItem_Yearly.Click += new System.EventHandler(this.ToolStripMenuItem_Yearly_Click);
            // 
            // toolStripMenuItem_AHV
            // 
            this.toolStripMenuItem_AHV.Name = "toolStripMenuItem_AHV";
            resources.ApplyResources(this.toolStripMenuItem_AHV, "toolStripMenuItem_AHV");
            this.toolStripMenuItem_AHV.Click += new System.EventHandler(this.ToolStripMenuItem_AHV_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.messagesTree);
            this.Controls.Add(this.messagesGrid);
            this.Controls.Add(this.ribbon1);
            this.KeyPreview = true;
            this.Name = "ELMDir";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ELMFilter_FormClosed);
            this.Load += new System.EventHandler(this.ELMFilter_Load);
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.messagesGrid)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
