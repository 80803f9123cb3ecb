/*
 * Collects a date range, a comment and a test flag, lets the user tick people in a grid, builds a
 * salary declaration request from them and saves it signed. The constructor binds the grid to the
 * person list held in filterData. Calculating copies the controls and the ticked rows into
 * filterData, passes it to salDec.DoSwissdec and rebinds the grid. The shared flag isCalculated is
 * set only by a successful calculation, and any change to the dates, comment, test flag or ticks
 * clears it. OK saves only when that flag holds, someone is selected and the list has no errors.
 * FilterForSubstitution instead loads a given filter, computes at once and locks most inputs.
 */
using System.Linq;
using System.Windows.Forms;
using System.Net.Security;

using ELMStart.ELM;
using ELMStart.DataProcessing;
using ELMStart.Model;

using ELMStart.Properties;


namespace ELMStart.View
{
    public partial class CreateAHVEntryExit : Form
    {
        /// <summary>
        /// salDec builds the request; salaryRequest keeps its latest result, which RbnBtnOk_Click
        /// saves.
        /// </summary>
        private SalaryDeclaration salDec;
        private DeclareSalaryRequest salaryRequest;

        /// <summary>
        /// True only after DoSwissdec returned without exception and no input has changed since.
        /// isSubstitution makes Elm clicks do nothing.
        /// </summary>
        private bool isCalculated;
        private bool isSubstitution;
        /// <summary>
        /// Holds the inputs and the person list shown in the grid. FilterForSubstitution replaces
        /// this object.
        /// </summary>
        private FilterData filterData;
        public CreateAHVEntryExit()
        {
            InitializeComponent();

            filterData = new FilterData();

            salDec = new SalaryDeclaration();

            // Binding comes first: the header, visibility and sizing steps look up columns by
            // name, so each named column must come from the bound list.
            grid.DataSource = new BindingSource() { DataSource = filterData.PersList.GetPeople() };
            grid.AllowUserToAddRows = false;

            LocalizeGridHeaders();
            SetColumnVisibility();

            dateTimePickerFromDateAhv.MinDate = Program.ELMMain.YearStart;
            dateTimePickerFromDateAhv.MaxDate = Program.ELMMain.YearEnd;
            dateTimePickerToDateAhv.MinDate = Program.ELMMain.YearStart;
            dateTimePickerToDateAhv.MaxDate = Program.ELMMain.YearEnd;
        }

        public void GetFilterData()
        {
            filterData.Do_AHV_EMA = true;
            // Only the day part is kept, and the comment is trimmed before it is stored.
            filterData.ValidFrom = dateTimePickerFromDateAhv.Value.Date;
            filterData.MessageTo = dateTimePickerToDateAhv.Value.Date;
            filterData.CommonNote = textboxCommentAhvChanges.Text.Trim();
            filterData.CommonIsTest = checkboxTestmessage.Checked;

            // The Elm ticks must reach the person list before DoSwissdec reads it.
            PersonListFromGrid();
        }

        /// <summary>
        /// Touches neither the person list nor the grid. Assigning a picker Value outside its
        /// MinDate/MaxDate throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetFilterData(FilterData filter)
        {
            dateTimePickerFromDateAhv.Value = filter.ValidFrom;
            dateTimePickerToDateAhv.Value = filter.MessageTo;
            textboxCommentAhvChanges.Text = filter.CommonNote;
            checkboxTestmessage.Checked = filter.CommonIsTest;
        }

        public void FilterForSubstitution(FilterData filter)
        {
            Cursor.Current = Cursors.WaitCursor;
            // The dates are set before the given filter replaces the dialog's own: their change
            // empties the person list of the dialog's filter, not the substituted message's.
            SetFilterData(filter);
            filterData = filter;
            DisableControlsForSubstitution();

            // The title is the resource title with the substitution text appended.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateAHVEntryExit));
            Text = resources.GetString("$this.Text") + " - " + Strings.txtSubstitution;

            // No exception is caught here, unlike in CalculateMessage; the caller gets any that
            // DoSwissdec throws.
            salaryRequest = salDec.DoSwissdec(filterData);
            isCalculated = true;
            // From here on Elm clicks are ignored. The comment box stays enabled, and editing it
            // clears isCalculated, so OK then recalculates through CalculateMessage.
            isSubstitution = true;
            FillGrid();

            Cursor.Current = Cursors.Default;
        }

        private void FillGrid()
        {
            // A fresh BindingSource shows the list in the order PersList gives. A header sort only
            // reordered a copy, so that order is lost here.
            grid.DataSource = new BindingSource() { DataSource = filterData.PersList.GetPeople() };
            ResizeGridColumns();
            grid.Refresh();
        }

        private void LocalizeGridHeaders()
        {
            grid.Columns["Elm"].HeaderText = Person.GetPublicNameElm();
            grid.Columns["StateIcon"].HeaderText = Person.GetPublicNameStateIcon();
            grid.Columns["Pid"].HeaderText = Person.GetPublicNameKey();
            grid.Columns["FirstName"].HeaderText = Person.GetPublicNameFirstName();
            grid.Columns["Name"].HeaderText = Person.GetPublicNameName();
            grid.Columns["Entry"].HeaderText = Person.GetPublicNameEntry();
            grid.Columns["Exit"].HeaderText = Person.GetPublicNameExit();
            grid.Columns["Message"].HeaderText = Person.GetPublicNameMessage();
        }

        private void SetColumnVisibility()
        {
            grid.Columns["Elm"].Visible = true;
            grid.Columns["StateIcon"].Visible = true;
            grid.Columns["Pid"].Visible = true;
            grid.Columns["FirstName"].Visible = true;
            grid.Columns["Name"].Visible = true;
            grid.Columns["Entry"].Visible = true;
            grid.Columns["Exit"].Visible = true;
            grid.Columns["Message"].Visible = true;
        }

        private void ResizeGridColumns()
        {
            // Elm and StateIcon are fixed at 48 px, Entry and Exit keep their own width, the name
            // columns follow the grid's mode, and Message fills what is left. AutoResizeColumns
            // then sizes the columns to their content once.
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

            grid.Columns["Entry"].MinimumWidth = 20;
            grid.Columns["Entry"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            grid.Columns["Exit"].MinimumWidth = 20;
            grid.Columns["Exit"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            grid.Columns["Message"].MinimumWidth = 60;
            grid.Columns["Message"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private void PersonListFromGrid()
        {   
            // The query runs lazily inside the foreach. Every Elm cell must hold a bool for the
            // cast, and every Pid must be found by GetPersonByPid.
            var persons = from row in grid.Rows.Cast<DataGridViewRow>()
                          select new
                          {
                              Pid = row.Cells["Pid"].Value as string,
                              Enabled = (bool)row.Cells["Elm"].Value
                          };

            foreach (var p in persons)
            {
                filterData.PersList.GetPersonByPid(p.Pid).Elm = p.Enabled;
            }
        }

        private bool IsCalculationOk()
        {
            // All three must hold: a current calculation, at least one selected person and no
            // person with errors.
            return (isCalculated && 
                filterData.PersList.HasSelectedPeople() &&
                !filterData.PersList.HasErrors());
        }

        private void DisableControlsForSubstitution()
        {
            rbnBtnCalculate.Enabled = false;
            checkboxTestmessage.Enabled = false;
            dateTimePickerFromDateAhv.Enabled = false;
            dateTimePickerToDateAhv.Enabled = false;
        }

        private void Grid_CellClick(object sender, DataGridViewCellEventArgs args)
        {
            // A click in the Elm column toggles selection; a header click in any other column may
            // sort.
            if (args.ColumnIndex == grid.Columns["Elm"].Index)
            {
                // Disable select/deselect all for display and cancel because it is only used for substitution
                if (isSubstitution)
                {
                    return;
                }
                // A header click (RowIndex -1) selects every row, or unselects every row when all
                // are selected. An empty cell counts as unchecked.
                if (args.RowIndex < 0)
                {
                    // selectAll is true when any row is unticked. Example: ticks true, false, true
                    // give true, so all three become true; a second header click finds none
                    // unticked and sets all to false.
                    bool selectAll = grid.Rows.Cast<DataGridViewRow>().Any(row => !System.Convert.ToBoolean(row.Cells[args.ColumnIndex].Value));
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        var cell = row.Cells[args.ColumnIndex];
                        cell.Value = selectAll;
                    }
                }
                else
                {
                    DataGridViewCell cell = grid.Rows[args.RowIndex].Cells[args.ColumnIndex];
                    bool isChecked = System.Convert.ToBoolean(cell.Value);
                    if (isChecked)
                    {
                        cell.Value = false;
                    }
                    else
                    {
                        cell.Value = true;
                    }
                }
                // Any change of selection makes the last calculation stale.
                isCalculated = false;
            }
            else
            {
                if (args.RowIndex < 0)
                {
                    // Only Pid, FirstName and Name sort; a header click in any other column does
                    // nothing.
                    System.Func<Person, string> sortKey = null;
                    if (args.ColumnIndex == grid.Columns["Pid"].Index)
                    {
                        sortKey = person => person.Pid;
                    }
                    else if (args.ColumnIndex == grid.Columns["FirstName"].Index)
                    {
                        sortKey = person => person.FirstName;
                    }
                    else if (args.ColumnIndex == grid.Columns["Name"].Index)
                    {
                        sortKey = person => person.Name;
                    }

                    if (sortKey != null)
                    {
                        var personList = ((BindingSource)grid.DataSource).DataSource as System.Collections.Generic.List<Person>;
                        // The direction flips on every sorting click, whatever the column.
                        // Example: Pid sorts ascending, then Name sorts descending.
                        if (sortOrder == SortOrder.Ascending)
                        {
                            ((BindingSource)grid.DataSource).DataSource = personList.OrderBy(sortKey).ToList();
                            sortOrder = SortOrder.Descending;
                        }
                        else
                        {
                            ((BindingSource)grid.DataSource).DataSource = personList.OrderByDescending(sortKey).ToList();
                            sortOrder = SortOrder.Ascending;
                        }
                        grid.Update();
                    }
                }
            }
        }

        private void CalculateMessage()
        {
            GetFilterData();
            try
            {
                salaryRequest = salDec.DoSwissdec(filterData);
                // Only a calculation without error counts.
                isCalculated = true;
            }
            catch (System.FormatException ex)
            {
                // The exception's Data supplies WpID and WpName for the text. isCalculated stays
                // as it was, so a failed calculation never enables saving.
                MessageBox.Show(string.Format(Properties.MessageTexts.ErrorWorkplaceMunID, ex.Data["WpID"], ex.Data["WpName"]),
                    Strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Refilled even after an error, so the grid shows the list as it now stands.
            FillGrid();
        }

        private void RbnBtnCalculate_Click(object sender, System.EventArgs e)
        {
            CalculateMessage();
        }

        private void RbnBtnOk_Click(object sender, System.EventArgs e)
        {
            // Recalculates only when the check fails, and then checks again.
            if (!IsCalculationOk())
            {
                CalculateMessage();
            }
            // Nothing is saved while the calculation still fails the check.
            if (!IsCalculationOk())
            {
                return;
            }

            Program.ELMMain.Transm.SetRequestResponseFileName(salaryRequest.RequestContext.RequestID); // needed if more than one message is sent
            // The request is saved with the Sign protection level.
            Program.ELMMain.Transm.SaveRequest(ProtectionLevel.Sign, salaryRequest);

            DialogResult = DialogResult.OK;
            Close();
        }

        private void RbnBtnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        // sets isCalculated to false to disable sending messages that haven't been calculated
        private void MarkCalculationStale(object sender, System.EventArgs e)
        {
            isCalculated = false;
        }

        private void FilterDateChanged(object sender, System.EventArgs e)
        {
            // People belong to a date range, so a change of either date empties the list. The grid
            // shows it again only at the next FillGrid.
            filterData.PersList.RemoveAllPeople();
            grid.DataSource = new BindingSource { DataSource = filterData.PersList.GetPeople() };

            isCalculated = false;
        }

        /// <summary>
        /// Static, so the next sort direction carries over to every later instance of this form.
        /// </summary>
        private static SortOrder sortOrder = SortOrder.Ascending;
    }
}
