/*
 * A dialog that builds a yearly salary declaration request from a set of declaration check boxes,
 * a comment, a test flag and a per-person selection in the grid. GetFilterData copies the form
 * into Filter, salDec.DoSwissdec(Filter) turns Filter into SalaryRequest, and FillGrid rebinds the
 * grid so the people's updated state shows. CalculateMessage runs that build on a background
 * worker behind a modal progress popup. isCalculated records whether SalaryRequest still matches
 * the inputs: every input change clears it, and Save recalculates while it is false.
 * FilterForSubstitution is another entry point that loads a given filter, builds at once and locks
 * most controls.
 */
using ELMStart.DataProcessing;
using ELMStart.ELM;
using ELMStart.Model;
using ELMStart.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Net.Security;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace ELMStart.View
{
    public class CreateYearlyMsg : Form
    {
        /// <summary>
        /// Static, so one sort direction is shared by every instance and every sortable column: a
        /// click on Pid sorting ascending makes the next click on FirstName sort descending.
        /// </summary>
        private static SortOrder sortOrder = SortOrder.Ascending;
        /// <summary>
        /// Used on the UI thread by FilterForSubstitution and Save As, and on the worker thread by
        /// BackgroundWorker_DoWork.
        /// </summary>
        private SalaryDeclaration salDec;
        /// <summary>
        /// True only after a build that has not been followed by a change of any check box, the
        /// comment or a person's Elm cell.
        /// </summary>
        private bool isCalculated = false;
        /// <summary>
        /// Set by FilterForSubstitution; Grid_CellClick then ignores clicks on the Elm column.
        /// </summary>
        private bool isSubstitution = false;
        /// <summary>
        /// One popup is reused for every calculation. A form closed after ShowDialog is hidden, not
        /// disposed, so it can be shown again; it is disposed with this dialog.
        /// </summary>
        ProgressPopup progressPopup = new ProgressPopup();
        /// <summary>The error of the last calculation on the worker thread, or null.</summary>
        private Exception calculationError;

        private IContainer components;
        /// <summary>
        /// Public, so code outside the form can reach the grid.
        /// </summary>
        public DataGridView grid;
        private Ribbon ribbon1;
        private RibbonTab ribbonTab1;
        private RibbonPanel rbnPanelYearly;
        private RibbonButton rbnBtnCalculate;
        private RibbonPanel rbnPanelWindow;
        private RibbonButton rbnBtnSave;
        private RibbonButton rbnBtnCancel;
        private GroupBox groupBoxYearly;
        private CheckBox checkBoxStatistic;
        private CheckBox checkBoxWageStatement;
        private CheckBox checkBoxUvgz;
        private CheckBox checkBoxUvg;
        private CheckBox checkBoxKtg;
        private CheckBox checkBoxFak;
        private CheckBox checkBoxAhv;
        private Label labelCommentYearly;
        private TextBox textboxCommentYearly;
        private CheckBox checkboxTestmessage;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuSaveAs;
        private BackgroundWorker backgroundWorker;

        public CreateYearlyMsg()
        {
            // Must run first, because every statement below uses grid.
            InitializeComponent();

            // The grid is bound to this filter's people. The column names used by
            // LocalizeGridHeaders and SetColumnsVisibility come from that binding.
            Filter = new FilterData();
            salDec = new SalaryDeclaration();

            BindingSource bs = new BindingSource();
            bs.DataSource = Filter.PersList.GetPeople();

            // set some display options
            grid.DataSource = bs;
            
            // A new blank row would have no Elm value, and the (bool) cast in PersonListFromGrid
            // would throw on it.
            grid.AllowUserToAddRows = false;

            LocalizeGridHeaders();
            SetColumnsVisibility();
        }

        /// <summary>
        /// Stays null until the first build. Button_Save_Click refuses to save while it is null.
        /// </summary>
        public DeclareSalaryRequest SalaryRequest { get; set; }
        public FilterData Filter { get; set; }

        /// <summary>
        /// Filter is assigned before SetFilterData because SetFilterData reads the Filter property,
        /// not its argument. The build runs on the UI thread under a wait cursor, without the
        /// AHV/FAK question or the progress popup, so an exception reaches the caller.
        /// </summary>
        public void FilterForSubstitution(FilterData filter)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            Filter = filter;
            SetFilterData(Filter);
            DisableControlsForSubstitution();

            ComponentResourceManager resources = new ComponentResourceManager(typeof(CreateYearlyMsg));
            // The resource title plus the substitution suffix.
            this.Text = resources.GetString("$this.Text") + " - " + Strings.txtSubstitution;
            SalaryRequest = salDec.DoSwissdec(Filter);

            // Must follow SetFilterData, because setting the check boxes fires MarkCalculationStale, which
            // would clear this flag again.
            isCalculated = true;
            isSubstitution = true;

            FillGrid();

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void LocalizeGridHeaders()
        {
            // Each header text comes from a static Person method rather than from the bound
            // property name.
            grid.Columns["Elm"].HeaderText = Person.GetPublicNameElm();
            grid.Columns["StateIcon"].HeaderText = Person.GetPublicNameStateIcon();
            grid.Columns["Pid"].HeaderText = Person.GetPublicNameKey();
            grid.Columns["FirstName"].HeaderText = Person.GetPublicNameFirstName();
            grid.Columns["Name"].HeaderText = Person.GetPublicNameName();
            grid.Columns["Entry"].HeaderText = Person.GetPublicNameEntry();
            grid.Columns["Exit"].HeaderText = Person.GetPublicNameExit();
            grid.Columns["Message"].HeaderText = Person.GetPublicNameMessage();
        }

        private void SetColumnsVisibility()
        {
            grid.Columns["Elm"].Visible = true;
            grid.Columns["StateIcon"].Visible = true;
            grid.Columns["Pid"].Visible = true;
            grid.Columns["FirstName"].Visible = true;
            grid.Columns["Name"].Visible = true;
            grid.Columns["Message"].Visible = true;

            // Entry and Exit stay bound but hidden.
            grid.Columns["Entry"].Visible = false;
            grid.Columns["Exit"].Visible = false;
        }

        /// <summary>
        /// Elm and StateIcon are fixed at 48 pixels, and Message takes the remaining width. The
        /// other columns use NotSet and size with the final AllCells pass. FillGrid calls this
        /// after every rebind.
        /// </summary>
        private void ResizeGridColumns()
        {
            grid.Columns["Elm"].Width = 48;
            grid.Columns["Elm"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            grid.Columns["StateIcon"].Width = 48;
            grid.Columns["StateIcon"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            grid.Columns["Pid"].MinimumWidth = 32;
            grid.Columns["Pid"].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            grid.Columns["FirstName"].MinimumWidth = 32;
            grid.Columns["FirstName"].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            grid.Columns["Name"].MinimumWidth = 32;
            grid.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            grid.Columns["Message"].MinimumWidth = 60;
            grid.Columns["Message"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// AHV_EMA and QST are always switched off by this dialog. The comment is stored trimmed.
        /// The person selection is written last, through PersonListFromGrid.
        /// </summary>
        private void GetFilterData()
        {
            Filter.Do_AHV_EMA = false;
            Filter.Do_QST = false;

            Filter.Do_AHV = checkBoxAhv.Checked;
            Filter.Do_FAK = checkBoxFak.Checked;
            Filter.Do_KTG = checkBoxKtg.Checked;
            Filter.Do_UVG = checkBoxUvg.Checked;
            Filter.Do_UVGZ = checkBoxUvgz.Checked;
            Filter.Do_WageStmt = checkBoxWageStatement.Checked;
            Filter.Do_LSE = checkBoxStatistic.Checked;

            Filter.CommonNote = textboxCommentYearly.Text.Trim();
            Filter.CommonIsTest = checkboxTestmessage.Checked;

            PersonListFromGrid();
        }

        /// <summary>
        /// Each person is looked up by the Pid in its row, so this works in any sort order the grid
        /// shows.
        /// </summary>
        private void PersonListFromGrid()
        {
            foreach (var person in grid.Rows.Cast<DataGridViewRow>().Select(row => (
                Pid: row.Cells["Pid"].Value as string,
                Enabled: (bool)row.Cells["Elm"].Value
                )))
            {
                Filter.PersList.GetPersonByPid(person.Pid).Elm = person.Enabled;
            }
        }

        /// <summary>
        /// Each assignment that changes a check box or the comment fires MarkCalculationStale, so
        /// isCalculated is false afterwards.
        /// </summary>
        private void SetFilterData(FilterData filter)
        {
            checkBoxAhv.Checked = Filter.Do_AHV;
            checkBoxFak.Checked = Filter.Do_FAK;
            checkBoxKtg.Checked = Filter.Do_KTG;
            checkBoxUvg.Checked = Filter.Do_UVG;
            checkBoxUvgz.Checked = Filter.Do_UVGZ;
            checkBoxWageStatement.Checked = Filter.Do_WageStmt;
            checkBoxStatistic.Checked = Filter.Do_LSE;

            textboxCommentYearly.Text = Filter.CommonNote;
            checkboxTestmessage.Checked = Filter.CommonIsTest;
        }

        /// <summary>
        /// A new BindingSource shows the people in the order GetPeople returns. This drops any sort
        /// made by a header click, while sortOrder keeps its value.
        /// </summary>
        private void FillGrid()
        {
            BindingSource bs = new BindingSource();
            bs.DataSource = Filter.PersList.GetPeople();
            grid.DataSource = bs;
            
            ResizeGridColumns();
            grid.Refresh();
        }

        /// <summary>
        /// Example: a finished build with one person in error still returns false, and so does a
        /// finished build with nobody selected.
        /// </summary>
        private bool IsCalculationOk()
        {
            return isCalculated && Filter.PersList.HasSelectedPeople() && !Filter.PersList.HasErrors();
        }

        /// <summary>
        /// Only the check boxes whose declaration the given filter switched on stay enabled, so the
        /// user can clear them but cannot add another declaration.
        /// </summary>
        private void DisableControlsForSubstitution()
        {
            rbnBtnCalculate.Enabled = false;

            checkBoxAhv.Enabled = Filter.Do_AHV;
            checkBoxFak.Enabled = Filter.Do_FAK;
            checkBoxKtg.Enabled = Filter.Do_KTG;
            checkBoxUvg.Enabled = Filter.Do_UVG;
            checkBoxUvgz.Enabled = Filter.Do_UVGZ;
            checkBoxWageStatement.Enabled = Filter.Do_WageStmt;
            checkBoxStatistic.Enabled = Filter.Do_LSE;
            checkboxTestmessage.Enabled = false;
        }

        /// <summary>
        /// Reads the form, asks about AHV/FAK when needed, builds on the worker, then refreshes the
        /// grid.
        /// </summary>
        private void CalculateMessage()
        {
            GetFilterData();

            // AHV and FAK are meant to be declared together. Answering No returns before anything
            // is calculated, so SalaryRequest keeps its earlier state and Save refuses it.
            if (Filter.Do_AHV != Filter.Do_FAK)
            {
                if (MessageBox.Show(MessageTexts.AhvAndFakTogether, Strings.txtAnualMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }

            try
            {
                // The worker starts before ShowDialog, and ShowDialog blocks until
                // BackgroundWorker_RunWorkerCompleted closes the popup. The popup's message loop
                // is what lets that completion handler run.
                backgroundWorker.RunWorkerAsync();
                progressPopup.ShowDialog();
                // An error of the worker is reported here, and the result stays uncalculated.
                if (calculationError != null)
                {
                    // Only a FormatException is caught below; any other error from the worker
                    // leaves this method.
                    throw calculationError;
                }
                isCalculated = true;
            }
            catch (FormatException ex)
            {
                // The workplace id and name are read from the exception's Data entries WpID and
                // WpName.
                MessageBox.Show(string.Format(MessageTexts.ErrorWorkplaceMunID, ex.Data["WpID"], ex.Data["WpName"]), 
                    Strings.txtError, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error
                    );
            }

            // Runs after a success and after a caught FormatException, so the grid shows whatever
            // state the people now have.
            FillGrid();
        }

        private void Button_Berechnen_Click(object sender, EventArgs e)
        {
            CalculateMessage();
        }

        /// <summary>
        /// Builds a request from the form at once, whatever isCalculated says. It proposes a path
        /// derived from the new RequestID and writes the file only if the user picks a name.
        /// SalaryRequest is replaced either way, so a later Save with isCalculated still true saves
        /// this request.
        /// </summary>
        private void Button_SpeichernUnter_Click(object sender, EventArgs e)
        {
            // Manually generating a new RequestId in case someone selects "Save as" but never selects "OK",
            // from the current state of the form
            GetFilterData();
            SalaryRequest = salDec.DoSwissdec(Filter);
            Program.ELMMain.Transm.SetRequestResponseFileName(SalaryRequest.RequestContext.RequestID);

            string defaultPath = Program.ELMMain.Transm.RequestFilename;
            
            using SaveFileDialog saveDialog = new SaveFileDialog()
            {
                Filter = "XML documents (*.xml)|*.xml",
                DefaultExt = "xml",
                InitialDirectory = Path.GetDirectoryName(defaultPath),
                FileName = Path.GetFileName(defaultPath),
            };

            // The variable is reused to hold the chosen path.
            defaultPath = String.Empty;
         
            if (saveDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveDialog.FileName))
            {
                defaultPath = saveDialog.FileName;
            }
            else
            {
                return;
            }

            // Uses SaveSalaryDeclaration with the chosen path. The dialog stays open.
            Program.ELMMain.Transm.SaveSalaryDeclaration(defaultPath, SalaryRequest);
        }

        /// <summary>
        /// Recalculates when the current build is missing, stale or in error. It then saves and
        /// closes with OK only if the check now passes.
        /// </summary>
        private void Button_Save_Click(object sender, EventArgs e)
        {
            if (!IsCalculationOk())
            {
                CalculateMessage();
            }

            // This returns without closing when the calculation still fails the check, e.g. a
            // person has errors, or when no request has ever been built in this dialog.
            if (SalaryRequest == null || !IsCalculationOk())
            {
                return;
            }

            SaveToXml();

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The file name is set from the RequestID before SaveRequest, which is given
        /// ProtectionLevel.Sign.
        /// </summary>
        private void SaveToXml()
        {
            Program.ELMMain.Transm.SetRequestResponseFileName(SalaryRequest.RequestContext.RequestID);

            Program.ELMMain.Transm.SaveRequest(ProtectionLevel.Sign, SalaryRequest);
        }

        /// <summary>
        /// Because the grid is read-only, Elm values change only through this handler. Header
        /// clicks on Pid, FirstName and Name sort; clicks elsewhere do nothing.
        /// </summary>
        private void Grid_CellClick(object sender, DataGridViewCellEventArgs args)
        {
            // select / unselect a person
            if (args.ColumnIndex == grid.Columns["Elm"].Index)
            {
                if (isSubstitution)
                {
                    return;
                }

                // select / unselect everybody if column head is clicked
                if (args.RowIndex < 0)
                {
                    // Convert.ToBoolean turns a null cell into false. Example: with three rows and
                    // two checked, a header click checks all three; with all three checked, it
                    // clears them all.
                    bool selectAll = grid.Rows.Cast<DataGridViewRow>().Any(row => !Convert.ToBoolean(row.Cells[args.ColumnIndex].Value));
                    foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>())
                    {
                        var cell = row.Cells[args.ColumnIndex];
                        cell.Value = selectAll;
                    }
                }
                else
                {
                    var cell = grid.Rows[args.RowIndex].Cells[args.ColumnIndex];

                    if (Convert.ToBoolean(cell.Value))
                    {
                        cell.Value = false;
                    }
                    else
                    {
                        cell.Value = true;
                    }
                }

                // Any change of the selection makes the last build stale.
                this.isCalculated = false;

                return;
            }

            // sorting method, one for every used column

            if (args.RowIndex < 0)
            {
                // The BindingSource's data source is replaced with a newly sorted list, so it must
                // hold a List<Person>. sortOrder then flips for the next header click.
                if (args.ColumnIndex == grid.Columns["Pid"].Index)
                {
                    if (sortOrder == SortOrder.Ascending)
                    {
                        List<Person> people = (grid.DataSource as BindingSource).DataSource as List<Person>;
                        (grid.DataSource as BindingSource).DataSource = people.OrderBy(person => person.Pid).ToList();
                        sortOrder = SortOrder.Descending;
                    }
                    else
                    {
                        List<Person> people = (grid.DataSource as BindingSource).DataSource as List<Person>;
                        (grid.DataSource as BindingSource).DataSource = people.OrderByDescending(person => person.Pid).ToList();
                        sortOrder = SortOrder.Ascending;
                    }

                    grid.Update();

                    return;
                }

                if (args.ColumnIndex == grid.Columns["FirstName"].Index)
                {
                    if (sortOrder == SortOrder.Ascending)
                    {
                        List<Person> people = (grid.DataSource as BindingSource).DataSource as List<Person>;
                        (grid.DataSource as BindingSource).DataSource = people.OrderBy(person => person.FirstName).ToList();
                        sortOrder = SortOrder.Descending;
                    }
                    else
                    {
                        List<Person> people = (grid.DataSource as BindingSource).DataSource as List<Person>;
                        (grid.DataSource as BindingSource).DataSource = people.OrderByDescending(person => person.FirstName).ToList();
                        sortOrder = SortOrder.Ascending;
                    }

                    grid.Update();

                    return;
                }

                if (args.ColumnIndex == grid.Columns["Name"].Index)
                {
                    if (sortOrder == SortOrder.Ascending)
                    {
                        List<Person> people = (grid.DataSource as BindingSource).DataSource as List<Person>;
                        (grid.DataSource as BindingSource).DataSource = people.OrderBy(person => person.Name).ToList();
                        sortOrder = SortOrder.Descending;
                    }
                    else
                    {
                        List<Person> people = (grid.DataSource as BindingSource).DataSource as List<Person>;
                        (grid.DataSource as BindingSource).DataSource = people.OrderByDescending(person => person.Name).ToList();
                        sortOrder = SortOrder.Ascending;
                    }

                    grid.Update();

                    return;
                }
            }
        }

        private void RbnBtnCancel_Click(object sender, EventArgs e)
        {
            // Closes without saving anything.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Wired to every check box's CheckedChanged event and to the comment's TextChanged event.
        /// </summary>
        private void MarkCalculationStale(object sender, EventArgs e)
        {
            this.isCalculated = false;
        }

        /// <summary>
        /// Runs on a worker thread. Filter was already filled on the UI thread by GetFilterData. An
        /// exception here reaches RunWorkerCompleted as e.Error, and SalaryRequest keeps its
        /// previous value.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.SalaryRequest = salDec.DoSwissdec(this.Filter);
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stored before Close, so CalculateMessage sees it when ShowDialog returns. It is null
            // after a success, which clears any earlier error.
            calculationError = e.Error;
            progressPopup.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The reused progress popup is disposed only here, together with this dialog.
                progressPopup.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The grid is read-only with CellClick and the Save As context menu. The
        /// ribbon buttons call Calculate, Save and Cancel. Every check box and the comment call
        /// MarkCalculationStale, and the worker's two events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateYearlyMsg));
            this.grid = new System.Windows.Forms.DataGridView();
            this.ribbon1 = new System.Windows.Forms.Ribbon();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.rbnPanelYearly = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnCalculate = new System.Windows.Forms.RibbonButton();
            this.rbnPanelWindow = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnSave = new System.Windows.Forms.RibbonButton();
            this.rbnBtnCancel = new System.Windows.Forms.RibbonButton();
            this.groupBoxYearly = new System.Windows.Forms.GroupBox();
            this.checkboxTestmessage = new System.Windows.Forms.CheckBox();
            this.labelCommentYearly = new System.Windows.Forms.Label();
            this.textboxCommentYearly = new System.Windows.Forms.TextBox();
            this.checkBoxStatistic = new System.Windows.Forms.CheckBox();
            this.checkBoxWageStatement = new System.Windows.Forms.CheckBox();
            this.checkBoxUvgz = new System.Windows.Forms.CheckBox();
            this.checkBoxUvg = new System.Windows.Forms.CheckBox();
            this.checkBoxKtg = new System.Windows.Forms.CheckBox();
            this.checkBoxFak = new System.Windows.Forms.CheckBox();
            this.checkBoxAhv = new System.Windows.Forms.CheckBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.groupBoxYearly.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.grid, "grid");
            this.grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.ContextMenuStrip = this.contextMenuStrip1;
            this.grid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellClick);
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
            this.ribbon1.OrbStyle = System.Windows.Forms.RibbonOrbStyle.Office_2013;
            this.ribbon1.OrbVisible = false;
            this.ribbon1.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
            this.ribbon1.Tabs.Add(this.ribbonTab1);
            this.ribbon1.TabsMargin = new System.Windows.Forms.Padding(5, 2, 20, 0);
            this.ribbon1.TabSpacing = 4;
            this.ribbon1.ThemeColor = System.Windows.Forms.RibbonTheme.Green;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Name = "ribbonTab1";
            this.ribbonTab1.Panels.Add(this.rbnPanelYearly);
            this.ribbonTab1.Panels.Add(this.rbnPanelWindow);
            resources.ApplyResources(this.ribbonTab1, "ribbonTab1");
            // 
            // rbnPanelYearly
            // 
            this.rbnPanelYearly.ButtonMoreEnabled = false;
            this.rbnPanelYearly.ButtonMoreVisible = false;
            this.rbnPanelYearly.Items.Add(this.rbnBtnCalculate);
            this.rbnPanelYearly.Name = "rbnPanelYearly";
            resources.ApplyResources(this.rbnPanelYearly, "rbnPanelYearly");
            // 
            // rbnBtnCalculate
            // 
            this.rbnBtnCalculate.AltKey = "";
            this.rbnBtnCalculate.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnCalculate.Image")));
            this.rbnBtnCalculate.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCalculate.LargeImage")));
            this.rbnBtnCalculate.Name = "rbnBtnCalculate";
            this.rbnBtnCalculate.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCalculate.SmallImage")));
            resources.ApplyResources(this.rbnBtnCalculate, "rbnBtnCalculate");
            this.rbnBtnCalculate.Click += new System.EventHandler(this.Button_Berechnen_Click);
            // 
            // rbnPanelWindow
            // 
            this.rbnPanelWindow.ButtonMoreEnabled = false;
            this.rbnPanelWindow.ButtonMoreVisible = false;
            this.rbnPanelWindow.Items.Add(this.rbnBtnSave);
            this.rbnPanelWindow.Items.Add(this.rbnBtnCancel);
            this.rbnPanelWindow.Name = "rbnPanelWindow";
            resources.ApplyResources(this.rbnPanelWindow, "rbnPanelWindow");
            // 
            // rbnBtnSave
            // 
            this.rbnBtnSave.AltKey = "";
            this.rbnBtnSave.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnSave.Image")));
            this.rbnBtnSave.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnSave.LargeImage")));
            this.rbnBtnSave.Name = "rbnBtnSave";
            this.rbnBtnSave.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnSave.SmallImage")));
            resources.ApplyResources(this.rbnBtnSave, "rbnBtnSave");
            this.rbnBtnSave.Click += new System.EventHandler(this.Button_Save_Click);
            // 
            // rbnBtnCancel
            // 
            this.rbnBtnCancel.AltKey = "";
            this.rbnBtnCancel.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnCancel.Image")));
            this.rbnBtnCancel.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCancel.LargeImage")));
            this.rbnBtnCancel.Name = "rbnBtnCancel";
            this.rbnBtnCancel.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCancel.SmallImage")));
            resources.ApplyResources(this.rbnBtnCancel, "rbnBtnCancel");
            this.rbnBtnCancel.Click += new System.EventHandler(this.RbnBtnCancel_Click);
            // 
            // groupBoxYearly
            // 
            this.groupBoxYearly.Controls.Add(this.checkboxTestmessage);
            this.groupBoxYearly.Controls.Add(this.labelCommentYearly);
            this.groupBoxYearly.Controls.Add(this.textboxCommentYearly);
            this.groupBoxYearly.Controls.Add(this.checkBoxStatistic);
            this.groupBoxYearly.Controls.Add(this.checkBoxWageStatement);
            this.groupBoxYearly.Controls.Add(this.checkBoxUvgz);
            this.groupBoxYearly.Controls.Add(this.checkBoxUvg);
            this.groupBoxYearly.Controls.Add(this.checkBoxKtg);
            this.groupBoxYearly.Controls.Add(this.checkBoxFak);
            this.groupBoxYearly.Controls.Add(this.checkBoxAhv);
            resources.ApplyResources(this.groupBoxYearly, "groupBoxYearly");
            this.groupBoxYearly.Name = "groupBoxYearly";
            this.groupBoxYearly.TabStop = false;
            // 
            // checkboxTestmessage
            // 
            resources.ApplyResources(this.checkboxTestmessage, "checkboxTestmessage");
            this.checkboxTestmessage.Name = "checkboxTestmessage";
            this.checkboxTestmessage.UseVisualStyleBackColor = true;
            this.checkboxTestmessage.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // labelCommentYearly
            // 
            resources.ApplyResources(this.labelCommentYearly, "labelCommentYearly");
            this.labelCommentYearly.Name = "labelCommentYearly";
            // 
            // textboxCommentYearly
            // 
            resources.ApplyResources(this.textboxCommentYearly, "textboxCommentYearly");
            this.textboxCommentYearly.Name = "textboxCommentYearly";
            this.textboxCommentYearly.TextChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkBoxStatistic
            // 
            resources.ApplyResources(this.checkBoxStatistic, "checkBoxStatistic");
            this.checkBoxStatistic.Name = "checkBoxStatistic";
            this.checkBoxStatistic.UseVisualStyleBackColor = true;
            this.checkBoxStatistic.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkBoxWageStatement
            // 
            resources.ApplyResources(this.checkBoxWageStatement, "checkBoxWageStatement");
            this.checkBoxWageStatement.Name = "checkBoxWageStatement";
            this.checkBoxWageStatement.UseVisualStyleBackColor = true;
            this.checkBoxWageStatement.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkBoxUvgz
            // 
            resources.ApplyResources(this.checkBoxUvgz, "checkBoxUvgz");
            this.checkBoxUvgz.Name = "checkBoxUvgz";
            this.checkBoxUvgz.UseVisualStyleBackColor = true;
            this.checkBoxUvgz.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkBoxUvg
            // 
            resources.ApplyResources(this.checkBoxUvg, "checkBoxUvg");
            this.checkBoxUvg.Name = "checkBoxUvg";
            this.checkBoxUvg.UseVisualStyleBackColor = true;
            this.checkBoxUvg.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkBoxKtg
            // 
            resources.ApplyResources(this.checkBoxKtg, "checkBoxKtg");
            this.checkBoxKtg.Name = "checkBoxKtg";
            this.checkBoxKtg.UseVisualStyleBackColor = true;
            this.checkBoxKtg.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkBoxFak
            // 
            resources.ApplyResources(this.checkBoxFak, "checkBoxFak");
            this.checkBoxFak.Name = "checkBoxFak";
            this.checkBoxFak.UseVisualStyleBackColor = true;
            this.checkBoxFak.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkBoxAhv
            // 
            resources.ApplyResources(this.checkBoxAhv, "checkBoxAhv");
            this.checkBoxAhv.Name = "checkBoxAhv";
            this.checkBoxAhv.UseVisualStyleBackColor = true;
            this.checkBoxAhv.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuSaveAs});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // toolStripMenuSaveAs
            // 
            this.toolStripMenuSaveAs.Name = "toolStripMenuSaveAs";
            resources.ApplyResources(this.toolStripMenuSaveAs, "toolStripMenuSaveAs");
            this.toolStripMenuSaveAs.Click += new System.EventHandler(this.Button_SpeichernUnter_Click);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);
            // 
            // CreateYearlyMsg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxYearly);
            this.Controls.Add(this.ribbon1);
            this.Controls.Add(this.grid);
            this.KeyPreview = true;
            this.Name = "CreateYearlyMsg";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.groupBoxYearly.ResumeLayout(false);
            this.groupBoxYearly.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
