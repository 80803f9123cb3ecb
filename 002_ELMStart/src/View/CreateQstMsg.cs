/*
 * Builds one source-tax salary declaration request from a month, a set of cantons, a note and a
 * test flag, shows the affected people in a grid and hands the signed request to the transmission
 * layer on save. The controls and the shared FilterData are mirrored both ways by GetFilterData
 * and SetFilterData, and CalculateMessage passes that filter to SalaryDeclaration.DoSwissdec. The
 * isCalculated flag is set only after a successful calculation; every input change clears it, and
 * Save recalculates when the flag or the people list fails IsCalculationOk. FilterForSubstitution
 * switches the form into a read-mostly mode that calculates at once from a given filter and blocks
 * row selection. Header clicks on Pid, FirstName or Name rebind the grid to a sorted list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Security;
using System.Windows.Forms;
using ELMStart.DataProcessing;
using ELMStart.Helper;
using ELMStart.ELM;
using ELMStart.Model;

namespace ELMStart.View
{
    public partial class CreateQstMsg : System.Windows.Forms.Form
    {
        /// <summary>
        /// The 26 canton boxes, without the "all" and test boxes. Each box's Tag holds the
        /// upper-case code that DisableUnneededCantons looks up in the canton list from the
        /// database.
        /// </summary>
        private readonly List<CheckBox> ktCheckboxes;
        private SalaryDeclaration salDec;
        /// <summary>
        /// Result of the last DoSwissdec call that did not throw. A failed calculation leaves the
        /// previous request here, so Save relies on isCalculated rather than on this being
        /// non-null.
        /// </summary>
        private DeclareSalaryRequest salaryRequest;
        FilterData filterData;
        /// <summary>
        /// True only between a successful DoSwissdec and the next change to month, cantons, note,
        /// test flag or row selection.
        /// </summary>
        private bool isCalculated;
        /// <summary>
        /// Set by FilterForSubstitution and never cleared. While true, clicks on the Elm column do
        /// not change selection.
        /// </summary>
        private bool isSubstitution;

        public CreateQstMsg()
        {
            // Must run first, because the list below and every later step reference the designer's
            // controls.
            this.InitializeComponent();

            this.ktCheckboxes = new List<CheckBox> {
                this.checkboxCantonAg,
                this.checkboxCantonAi,
                this.checkboxCantonAr,
                this.checkboxCantonBe,
                this.checkboxCantonBl,
                this.checkboxCantonBs,
                this.checkboxCantonFr,
                this.checkboxCantonGe,
                this.checkboxCantonGl,
                this.checkboxCantonGr,
                this.checkboxCantonJu,
                this.checkboxCantonLu,
                this.checkboxCantonNe,
                this.checkboxCantonNw,
                this.checkboxCantonOw,
                this.checkboxCantonSg,
                this.checkboxCantonSh,
                this.checkboxCantonSo,
                this.checkboxCantonSz,
                this.checkboxCantonTg,
                this.checkboxCantonTi,
                this.checkboxCantonUr,
                this.checkboxCantonVd,
                this.checkboxCantonVs,
                this.checkboxCantonZg,
                this.checkboxCantonZh
            };

            this.filterData = new FilterData();

            this.salDec = new SalaryDeclaration();

            // The designer defines no columns, so the columns looked up by name in the next two
            // calls are the ones generated from this binding; binding must come before them.
            this.grid.DataSource = new BindingSource { DataSource = this.filterData.PersList.GetPeople() };

            this.grid.AllowUserToAddRows = false;

            this.LocalizeGridHeaders();
            this.SetColumnVisibility();

            // Must precede DisableUnneededCantons, which reads the selected index. Setting the
            // index to 0 already raises MonthCombo_ValueChanged.
            this.FillComboBoxMonth();
            this.DisableUnneededCantons();
        }

        /// <summary>
        /// Call on a constructed form before it is shown. The given filter replaces the current
        /// one, and the controls are loaded from it and then locked. DoSwissdec runs here without a
        /// try block, so a FormatException reaches the caller.
        /// </summary>
        public void FilterForSubstitution(FilterData filter)
        {
            Cursor.Current = Cursors.WaitCursor;

            this.filterData = filter;
            // Loading the checkboxes fires the change handlers, which clear isCalculated; that is
            // why the flag is set to true only after this.
            this.SetFilterData(this.filterData);
            this.DisableControlsForSubstitution();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CreateQstMsg));
            // The title is the form's resource title plus the localized substitution suffix.
            this.Text = resources.GetString("$this.Text") + " - " + ELMStart.Properties.Strings.txtSubstitution;

            this.salaryRequest = this.salDec.DoSwissdec(this.filterData);
            this.isCalculated = true;
            this.isSubstitution = true;
            this.FillGrid();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Each name must match a column generated from Person; the string indexer returns null for
        /// an unknown name, and the property access then throws.
        /// </summary>
        private void LocalizeGridHeaders()
        {
            this.grid.Columns["Elm"].HeaderText = Person.GetPublicNameElm();
            this.grid.Columns["StateIcon"].HeaderText = Person.GetPublicNameStateIcon();
            this.grid.Columns["Pid"].HeaderText = Person.GetPublicNameKey();
            this.grid.Columns["FirstName"].HeaderText = Person.GetPublicNameFirstName();
            this.grid.Columns["Name"].HeaderText = Person.GetPublicNameName();
            this.grid.Columns["Entry"].HeaderText = Person.GetPublicNameEntry();
            this.grid.Columns["Exit"].HeaderText = Person.GetPublicNameExit();
            this.grid.Columns["Message"].HeaderText = Person.GetPublicNameMessage();
        }

        private void SetColumnVisibility()
        {
            this.grid.Columns["Elm"].Visible = true;
            this.grid.Columns["StateIcon"].Visible = true;
            this.grid.Columns["Pid"].Visible = true;
            this.grid.Columns["FirstName"].Visible = true;
            this.grid.Columns["Name"].Visible = true;
            this.grid.Columns["Message"].Visible = true;

            // Entry and Exit stay bound but hidden.
            this.grid.Columns["Entry"].Visible = false;
            this.grid.Columns["Exit"].Visible = false;
        }

        /// <summary>
        /// Elm and StateIcon are fixed at 48 pixels, the name columns follow the grid's mode with a
        /// 32 pixel floor, and Message takes the remaining width with at least 60. The final call
        /// sizes columns once to their content. FillGrid calls this after each rebinding.
        /// </summary>
        private void ResizeGridColumns()
        {
            this.grid.Columns["Elm"].Width = 48;
            this.grid.Columns["Elm"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.grid.Columns["StateIcon"].Width = 48;
            this.grid.Columns["StateIcon"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.grid.Columns["Pid"].MinimumWidth = 32;
            this.grid.Columns["Pid"].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            this.grid.Columns["FirstName"].MinimumWidth = 32;
            this.grid.Columns["FirstName"].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            this.grid.Columns["Name"].MinimumWidth = 32;
            this.grid.Columns["Name"].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            this.grid.Columns["Message"].MinimumWidth = 60;
            this.grid.Columns["Message"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            this.grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// Copies every control into filterData. QST processing is always switched on, and the
        /// month becomes the first day of that month in Program.ELMMain.Year; for example, index 2
        /// gives 1 March of that year.
        /// </summary>
        private void GetFilterData()
        {
            this.filterData.Do_QST = true;
            this.filterData.Qst_Month = this.ConvertMonth( this.GetSelectedMonth());
            this.filterData.Qst_AllCantons = this.checkboxAllCantons.Checked;
            this.filterData.Qst_Kt_AG = this.checkboxCantonAg.Checked;
            this.filterData.Qst_Kt_AI = this.checkboxCantonAi.Checked;
            this.filterData.Qst_Kt_AR = this.checkboxCantonAr.Checked;
            this.filterData.Qst_Kt_BE = this.checkboxCantonBe.Checked;
            this.filterData.Qst_Kt_BL = this.checkboxCantonBl.Checked;
            this.filterData.Qst_Kt_BS = this.checkboxCantonBs.Checked;
            this.filterData.Qst_Kt_FR = this.checkboxCantonFr.Checked;
            this.filterData.Qst_Kt_GE = this.checkboxCantonGe.Checked;
            this.filterData.Qst_Kt_GL = this.checkboxCantonGl.Checked;
            this.filterData.Qst_Kt_GR = this.checkboxCantonGr.Checked;
            this.filterData.Qst_Kt_JU = this.checkboxCantonJu.Checked;
            this.filterData.Qst_Kt_LU = this.checkboxCantonLu.Checked;
            this.filterData.Qst_Kt_NE = this.checkboxCantonNe.Checked;
            this.filterData.Qst_Kt_NW = this.checkboxCantonNw.Checked;
            this.filterData.Qst_Kt_OW = this.checkboxCantonOw.Checked;
            this.filterData.Qst_Kt_SG = this.checkboxCantonSg.Checked;
            this.filterData.Qst_Kt_SH = this.checkboxCantonSh.Checked;
            this.filterData.Qst_Kt_SO = this.checkboxCantonSo.Checked;
            this.filterData.Qst_Kt_SZ = this.checkboxCantonSz.Checked;
            this.filterData.Qst_Kt_TG = this.checkboxCantonTg.Checked;
            this.filterData.Qst_Kt_TI = this.checkboxCantonTi.Checked;
            this.filterData.Qst_Kt_UR = this.checkboxCantonUr.Checked;
            this.filterData.Qst_Kt_VS = this.checkboxCantonVs.Checked;
            this.filterData.Qst_Kt_VD = this.checkboxCantonVd.Checked;
            this.filterData.Qst_Kt_ZG = this.checkboxCantonZg.Checked;
            this.filterData.Qst_Kt_ZH = this.checkboxCantonZh.Checked;

            // The note is stored trimmed, so "  text " becomes "text".
            this.filterData.CommonNote = this.textboxCommentQst.Text.Trim();
            this.filterData.CommonIsTest = this.checkboxTestmessage.Checked;
        }

        /// <summary>
        /// Reverse of GetFilterData. A null argument keeps the current filter and only refreshes
        /// the controls from it.
        /// </summary>
        private void SetFilterData(FilterData filter = null)
        {
            if (filter != null)
            {
                this.filterData = filter;
            }

            // The month goes first: changing it raises MonthCombo_ValueChanged, which unchecks
            // every canton, and the lines below then restore the saved canton states.
            this.SetSelectedMonth(this.filterData.Qst_Month.Month);
            this.checkboxAllCantons.Checked = this.filterData.Qst_AllCantons;
            this.checkboxCantonAg.Checked = this.filterData.Qst_Kt_AG;
            this.checkboxCantonAi.Checked = this.filterData.Qst_Kt_AI;
            this.checkboxCantonAr.Checked = this.filterData.Qst_Kt_AR;
            this.checkboxCantonBe.Checked = this.filterData.Qst_Kt_BE;
            this.checkboxCantonBl.Checked = this.filterData.Qst_Kt_BL;
            this.checkboxCantonBs.Checked = this.filterData.Qst_Kt_BS;
            this.checkboxCantonFr.Checked = this.filterData.Qst_Kt_FR;
            this.checkboxCantonGe.Checked = this.filterData.Qst_Kt_GE;
            this.checkboxCantonGl.Checked = this.filterData.Qst_Kt_GL;
            this.checkboxCantonGr.Checked = this.filterData.Qst_Kt_GR;
            this.checkboxCantonJu.Checked = this.filterData.Qst_Kt_JU;
            this.checkboxCantonLu.Checked = this.filterData.Qst_Kt_LU;
            this.checkboxCantonNe.Checked = this.filterData.Qst_Kt_NE;
            this.checkboxCantonNw.Checked = this.filterData.Qst_Kt_NW;
            this.checkboxCantonOw.Checked = this.filterData.Qst_Kt_OW;
            this.checkboxCantonSg.Checked = this.filterData.Qst_Kt_SG;
            this.checkboxCantonSh.Checked = this.filterData.Qst_Kt_SH;
            this.checkboxCantonSo.Checked = this.filterData.Qst_Kt_SO;
            this.checkboxCantonSz.Checked = this.filterData.Qst_Kt_SZ;
            this.checkboxCantonTg.Checked = this.filterData.Qst_Kt_TG;
            this.checkboxCantonTi.Checked = this.filterData.Qst_Kt_TI;
            this.checkboxCantonUr.Checked = this.filterData.Qst_Kt_UR;
            this.checkboxCantonVs.Checked = this.filterData.Qst_Kt_VS;
            this.checkboxCantonVd.Checked = this.filterData.Qst_Kt_VD;
            this.checkboxCantonZg.Checked = this.filterData.Qst_Kt_ZG;
            this.checkboxCantonZh.Checked = this.filterData.Qst_Kt_ZH;

            this.textboxCommentQst.Text = this.filterData.CommonNote;
            this.checkboxTestmessage.Checked = this.filterData.CommonIsTest;
        }

        /// <summary>
        /// Enables a canton box only when its Tag appears in the list of cantons in use from the
        /// first to the last day of the selected month. In February of a leap year the range ends
        /// on the 29th. It does not change the Checked state; MonthCombo_ValueChanged clears that.
        /// </summary>
        private void DisableUnneededCantons() {
            int monthSelected = this.GetSelectedMonth();

            DateTime start = new DateTime(Program.ELMMain.Year, monthSelected, 1);
            DateTime end = new DateTime(Program.ELMMain.Year, monthSelected, DateTime.DaysInMonth(Program.ELMMain.Year, monthSelected));
            // The lookup uses List.Contains, an exact, case-sensitive string match against the
            // Tag.
            List<string> cantonsInUse = Tools.GetQstCantonList(Program.ELMMain.DB, start, end);

            foreach (CheckBox checkBoxKt in this.ktCheckboxes)
            {
                if (cantonsInUse.Contains(checkBoxKt.Tag.ToString()))
                {
                    checkBoxKt.Enabled = true;
                }
                else
                {
                    checkBoxKt.Enabled = false;
                }
            }
        }

        #region month handling

        /// <summary>
        /// Twelve entries in calendar order, so index 0 to 11 maps to month 1 to 12 through
        /// GetSelectedMonth and SetSelectedMonth.
        /// </summary>
        private void FillComboBoxMonth()
        {
            this.comboBoxMonth.Items.Add(Properties.Strings.txtJan);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtFeb);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtMar);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtApr);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtMay);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtJun);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtJul);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtAug);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtSep);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtOct);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtNov);
            this.comboBoxMonth.Items.Add(Properties.Strings.txtDec);

            this.comboBoxMonth.SelectedIndex = 0;
        }

        /// <summary>
        /// Month must be 1 to 12; other values make the DateTime constructor throw.
        /// </summary>
        private DateTime ConvertMonth(int month) {
            return new DateTime(Program.ELMMain.Year, month, 1);
        }

        /// <summary>
        /// Returns 0 when nothing is selected, which every DateTime built from it rejects.
        /// </summary>
        private int GetSelectedMonth() {
            return this.comboBoxMonth.SelectedIndex + 1;
        }

        /// <summary>
        /// Month 1 to 12 gives index 0 to 11; other values make the ComboBox throw.
        /// </summary>
        private void SetSelectedMonth(int month) {
            this.comboBoxMonth.SelectedIndex = month - 1;
        }

        #endregion

        /// <summary>
        /// Rebinds to the people list in the order GetPeople returns it, which drops any order set
        /// by header clicks. Column sizes are applied again after each rebinding.
        /// </summary>
        private void FillGrid()
        {
            this.grid.DataSource = new BindingSource { DataSource = this.filterData.PersList.GetPeople() };

            this.ResizeGridColumns();
            this.grid.Refresh();
        }

        /// <summary>
        /// All three must hold: a current calculation, at least one selected person, and no person
        /// with errors.
        /// </summary>
        private bool IsCalculationOk() {
            return this.isCalculated && this.filterData.PersList.HasSelectedPeople() && !this.filterData.PersList.HasErrors();
        }

        /// <summary>
        /// A new month can change which cantons are in use, so the enabled set is rebuilt and every
        /// canton is cleared.
        /// </summary>
        private void MonthCombo_ValueChanged(object sender, EventArgs e)
        {
            this.DisableUnneededCantons();

            this.checkboxAllCantons.Checked = false;
            // Setting the "all" box to false raises its handler only when it was checked; this
            // explicit call also clears the cantons when it was already unchecked.
            this.AllCantons_Checked(false);

            this.isCalculated = false;
        }

        /// <summary>
        /// Only a FormatException is caught and shown, with its message and the "source" entry of
        /// its Data on a second line; other exceptions propagate. The grid is refilled in both
        /// cases, so the people's state after the attempt is visible.
        /// </summary>
        private void CalculateMessage()
        {
            this.GetFilterData();
            try {
                this.salaryRequest = this.salDec.DoSwissdec(this.filterData);
                // Only a calculation without error counts.
                this.isCalculated = true;
            } catch (FormatException ex) {
                MessageBox.Show(string.Format("{0}\n{1}", ex.Message, ex.Data["source"]), ELMStart.Properties.Strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.FillGrid();
        }

        private void Button_Berechnen_Click(object sender, EventArgs e)
        {
            this.CalculateMessage();
        }

        /// <summary>
        /// Recalculates only when the check fails, so a valid calculation is saved without being
        /// recomputed.
        /// </summary>
        private void Button_Save_Click(object sender, EventArgs e)
        {
            if (!this.IsCalculationOk()) {
                this.CalculateMessage();
            }
            // Nothing is saved while the calculation still fails the check.
            if (!this.IsCalculationOk()) {
                return;
            }

            // The file name is set from the request ID before saving, and the request is saved
            // with signing protection. The form then closes with OK.
            Program.ELMMain.Transm.SetRequestResponseFileName(this.salaryRequest.RequestContext.RequestID);
            Program.ELMMain.Transm.SaveRequest(ProtectionLevel.Sign, salaryRequest);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Clicks on Elm cells toggle a person's selection. Header clicks on Pid, FirstName or Name
        /// sort the grid. Clicks anywhere else do nothing.
        /// </summary>
        private void Grid_CellClick(object sender, DataGridViewCellEventArgs args)
        {
            if (args.ColumnIndex == this.grid.Columns["Elm"].Index) {
                if (this.isSubstitution) {
                    return;
                }

                // A row index below zero is a click on the header. It selects everybody, or
                // unselects everybody when all are selected.
                if (args.RowIndex < 0) {
                    // A header click selects everyone if any row is unselected, and otherwise
                    // clears everyone. With three rows of which two are checked, all three become
                    // checked; with all three checked, all become unchecked. A null cell value
                    // counts as unchecked.
                    bool selectAll = this.grid.Rows.Cast<DataGridViewRow>().Any(row => !Convert.ToBoolean(row.Cells[args.ColumnIndex].Value));
                    foreach (DataGridViewRow row in this.grid.Rows.Cast<DataGridViewRow>()) {
                        DataGridViewCell cell = row.Cells[args.ColumnIndex];
                        cell.Value = selectAll;
                    }
                } else {
                    DataGridViewCell cell = this.grid.Rows[args.RowIndex].Cells[args.ColumnIndex];
                    if (Convert.ToBoolean(cell.Value)) {
                        cell.Value = false;
                    } else {
                        cell.Value = true;
                    }
                }

                // Any change to the selection requires a new calculation before saving.
                this.isCalculated = false;
            }
            else if (args.RowIndex < 0 && args.ColumnIndex == this.grid.Columns["Pid"].Index) {      // sorting
                 
                 // The sort order is one static toggle shared by all three sortable columns and
                 // all instances of this form. Sorting by Pid ascending and then clicking Name
                 // therefore sorts Name descending.
                 if (CreateQstMsg.sortOrder == SortOrder.Ascending) {
                     // The as-cast yields null if the bound data is not a List<Person>. The sorted
                     // copy is rebound, and the people objects in it are the same ones.
                     List<Person> unsorted = ((BindingSource)this.grid.DataSource).DataSource as List<Person>;
                     ((BindingSource)this.grid.DataSource).DataSource = unsorted.OrderBy(person => person.Pid).ToList();
                     CreateQstMsg.sortOrder = SortOrder.Descending;
                 }
                 else {
                     List<Person> unsorted = ((BindingSource)this.grid.DataSource).DataSource as List<Person>;
                     ((BindingSource)this.grid.DataSource).DataSource = unsorted.OrderByDescending(person => person.Pid).ToList();
                     CreateQstMsg.sortOrder = SortOrder.Ascending;
                 }
                 this.grid.Update();
            }
            else if (args.RowIndex < 0 && args.ColumnIndex == this.grid.Columns["FirstName"].Index) {      // sorting

                 // Same toggle as for Pid, keyed on FirstName.
                 if (CreateQstMsg.sortOrder == SortOrder.Ascending) {
                     List<Person> unsorted = ((BindingSource)this.grid.DataSource).DataSource as List<Person>;
                     ((BindingSource)this.grid.DataSource).DataSource = unsorted.OrderBy(person => person.FirstName).ToList();
                     CreateQstMsg.sortOrder = SortOrder.Descending;
                 }
                 else {
                     List<Person> unsorted = ((BindingSource)this.grid.DataSource).DataSource as List<Person>;
                     ((BindingSource)this.grid.DataSource).DataSource = unsorted.OrderByDescending(person => person.FirstName).ToList();
                     CreateQstMsg.sortOrder = SortOrder.Ascending;
                 }
                 this.grid.Update();
            }
            else if (args.RowIndex < 0 && args.ColumnIndex == this.grid.Columns["Name"].Index) {      // sorting

                 // Same toggle as for Pid, keyed on Name.
                 if (CreateQstMsg.sortOrder == SortOrder.Ascending) {
                     List<Person> unsorted = ((BindingSource)this.grid.DataSource).DataSource as List<Person>;
                     ((BindingSource)this.grid.DataSource).DataSource = unsorted.OrderBy(person => person.Name).ToList();
                     CreateQstMsg.sortOrder = SortOrder.Descending;
                 }
                 else {
                     List<Person> unsorted = ((BindingSource)this.grid.DataSource).DataSource as List<Person>;
                     ((BindingSource)this.grid.DataSource).DataSource = unsorted.OrderByDescending(person => person.Name).ToList();
                     CreateQstMsg.sortOrder = SortOrder.Ascending;
                 }
                 this.grid.Update();
            }
        }

        /// <summary>
        /// Freezes the inputs that define the substitution. Calculate, month, test flag and the
        /// "all" box are disabled, and only cantons already set in the filter stay enabled. The
        /// note box and Save remain usable.
        /// </summary>
        private void DisableControlsForSubstitution()
        {
            this.rbnBtnCalculate.Enabled = false;

            this.checkboxAllCantons.Enabled = false;
            this.checkboxCantonAg.Enabled = this.filterData.Qst_Kt_AG;
            this.checkboxCantonAi.Enabled = this.filterData.Qst_Kt_AI;
            this.checkboxCantonAr.Enabled = this.filterData.Qst_Kt_AR;
            this.checkboxCantonBe.Enabled = this.filterData.Qst_Kt_BE;
            this.checkboxCantonBl.Enabled = this.filterData.Qst_Kt_BL;
            this.checkboxCantonBs.Enabled = this.filterData.Qst_Kt_BS;
            this.checkboxCantonFr.Enabled = this.filterData.Qst_Kt_FR;
            this.checkboxCantonGe.Enabled = this.filterData.Qst_Kt_GE;
            this.checkboxCantonGl.Enabled = this.filterData.Qst_Kt_GL;
            this.checkboxCantonGr.Enabled = this.filterData.Qst_Kt_GR;
            this.checkboxCantonJu.Enabled = this.filterData.Qst_Kt_JU;
            this.checkboxCantonLu.Enabled = this.filterData.Qst_Kt_LU;
            this.checkboxCantonNe.Enabled = this.filterData.Qst_Kt_NE;
            this.checkboxCantonNw.Enabled = this.filterData.Qst_Kt_NW;
            this.checkboxCantonOw.Enabled = this.filterData.Qst_Kt_OW;
            this.checkboxCantonSg.Enabled = this.filterData.Qst_Kt_SG;
            this.checkboxCantonSh.Enabled = this.filterData.Qst_Kt_SH;
            this.checkboxCantonSo.Enabled = this.filterData.Qst_Kt_SO;
            this.checkboxCantonSz.Enabled = this.filterData.Qst_Kt_SZ;
            this.checkboxCantonTg.Enabled = this.filterData.Qst_Kt_TG;
            this.checkboxCantonTi.Enabled = this.filterData.Qst_Kt_TI;
            this.checkboxCantonUr.Enabled = this.filterData.Qst_Kt_UR;
            this.checkboxCantonVs.Enabled = this.filterData.Qst_Kt_VS;
            this.checkboxCantonVd.Enabled = this.filterData.Qst_Kt_VD;
            this.checkboxCantonZg.Enabled = this.filterData.Qst_Kt_ZG;
            this.checkboxCantonZh.Enabled = this.filterData.Qst_Kt_ZH;

            this.comboBoxMonth.Enabled = false;

            this.checkboxTestmessage.Enabled = false;
        }

        /// <summary>
        /// Closes without saving and returns Cancel to the caller.
        /// </summary>
        private void RbnBtnCancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        // Checkboxen Kantone
        private void CantonCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The "all" box is told apart by its control name. Any other sender, including a null
            // from a failed cast, takes the single-canton branch.
            CheckBox checkBox = sender as CheckBox;
            if (checkBox?.Name == "checkboxAllCantons") {
                this.AllCantons_Checked(checkBox.Checked);
            }
            else {
                // Lazy query; it is evaluated once by Count below, after the click has updated the
                // box.
                IEnumerable<CheckBox> chkUncheckedEnabled = ktCheckboxes.Where(chk => chk.Enabled).Where(chk => chk.Checked == false);

                // Detaching stops the state change below from running AllCantons_Checked, which
                // would overwrite the individual boxes. For example, with three enabled boxes all
                // checked, unchecking one turns "all" off but leaves the other two checked.
                this.checkboxAllCantons.CheckedChanged -= this.CantonCheckBox_CheckedChanged;
                // With no enabled cantons the count is 0, so "all" becomes checked.
                if (chkUncheckedEnabled.Count() > 0) {
                    this.checkboxAllCantons.Checked = false;
                }
                else {
                    this.checkboxAllCantons.Checked = true;
                }
                this.checkboxAllCantons.CheckedChanged += this.CantonCheckBox_CheckedChanged;
            }

            this.isCalculated = false;
        }

        /// <summary>
        /// Applies the "all" state to every canton box. Disabled boxes are always forced off.
        /// </summary>
        private void AllCantons_Checked(bool check)
        {
            foreach (CheckBox chkBox in this.ktCheckboxes)
            {
                // Detached for each box so that the individual changes do not run the
                // single-canton logic again and again.
                chkBox.CheckedChanged -= this.CantonCheckBox_CheckedChanged;
                if (chkBox.Enabled)
                {
                    chkBox.Checked = check;
                }
                else
                {
                    chkBox.Checked = false;
                }
                chkBox.CheckedChanged += this.CantonCheckBox_CheckedChanged;
            }
        }

        /// <summary>
        /// Handler for the note text and the test flag; either change requires a new calculation.
        /// </summary>
        private void MarkCalculationStale(object sender, EventArgs e)
        {
            this.isCalculated = false;
        }
    }
}
