/*
 * Fills a grid from Program.ELMMain.Prm in the constructor, one row per integer key from the
 * parameter's minimum to its maximum key. On OK, every row is compared with the parameter's
 * current value before anything is written. The window bounds are restored before the form is
 * shown and stored when it closes.
 */
using ELMStart.ELM;
using ELMStart.Properties;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ELMStart.View
{
    /// <summary>
    /// Parameter dialog: one row per key of Program.ELMMain.Prm (swissdec.par) with its
    /// description and value. OK writes the changed values, Cancel writes nothing; the window
    /// keeps its size and position in the user settings.
    /// </summary>
    public class ParameterUi : Form
    {
        private DataGridView grid;
        private DataGridViewTextBoxColumn keyColumn;
        private DataGridViewTextBoxColumn descriptionColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private FlowLayoutPanel buttonPanel;
        private Button btnOk;
        private Button btnCancel;

        public ParameterUi()
        {
            this.InitializeComponent();
            // Manual is needed so that the Location assigned next is kept rather than replaced by
            // the default placement when the form is shown.
            this.StartPosition = FormStartPosition.Manual;
            this.Size = Settings.Default.ParameterUiSize;
            this.Location = Settings.Default.ParameterUiLocation;
            this.LoadValues();
        }

        private void LoadValues()
        {
            ElmParameter prm = Program.ELMMain.Prm;
            for (int key = prm.GetMinKey(); key <= prm.GetMaxKey(); key++)
            {
                this.grid.Rows.Add(key, prm.GetDescription(key), prm.GetValue(key));
            }
        }

        /// <summary>
        /// Only values that differ from the loaded ones are written; a cleared cell is stored as
        /// an empty value.
        /// </summary>
        private void SaveValues()
        {
            ElmParameter prm = Program.ELMMain.Prm;
            foreach (DataGridViewRow row in this.grid.Rows)
            {
                int key = (int)row.Cells[this.keyColumn.Index].Value;
                // Null on either side counts as empty, so an untouched empty cell of a key with no
                // value is not written back.
                string value = row.Cells[this.valueColumn.Index].Value as string ?? string.Empty;
                if (value != (prm.GetValue(key) ?? string.Empty))
                {
                    prm.SetValue(key, value);
                }
            }
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Commits any cell still in edit mode, so that SaveValues reads the typed text rather
            // than the previous cell value.
            this.grid.EndEdit();
            this.SaveValues();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void ParameterUi_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The size and location of a minimized or maximized window are not its normal bounds,
            // so in those states the stored values stay as they were.
            if (this.WindowState == FormWindowState.Normal)
            {
                Settings.Default.ParameterUiSize = this.Size;
                Settings.Default.ParameterUiLocation = this.Location;
                Settings.Default.Save();
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ParameterUi));
            this.grid = new DataGridView();
            this.keyColumn = new DataGridViewTextBoxColumn();
            this.descriptionColumn = new DataGridViewTextBoxColumn();
            this.valueColumn = new DataGridViewTextBoxColumn();
            this.buttonPanel = new FlowLayoutPanel();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            ((ISupportInitialize)(this.grid)).BeginInit();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();

            this.keyColumn.Name = "keyColumn";
            this.keyColumn.ReadOnly = true;
            this.keyColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.keyColumn, "keyColumn");
            this.descriptionColumn.Name = "descriptionColumn";
            this.descriptionColumn.ReadOnly = true;
            this.descriptionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.descriptionColumn, "descriptionColumn");
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.valueColumn, "valueColumn");

            this.grid.Name = "grid";
            this.grid.Dock = DockStyle.Fill;
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.RowHeadersVisible = false;
            this.grid.Columns.AddRange(new DataGridViewColumn[] { this.keyColumn, this.descriptionColumn, this.valueColumn });

            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new EventHandler(this.BtnOk_Click);
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);
            resources.ApplyResources(this.btnCancel, "btnCancel");

            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.AutoSize = true;
            this.buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            this.buttonPanel.Controls.Add(this.btnCancel);
            this.buttonPanel.Controls.Add(this.btnOk);

            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.grid);
            this.Controls.Add(this.buttonPanel);
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ShowInTaskbar = false;
            this.Name = "ParameterUi";
            this.FormClosed += new FormClosedEventHandler(this.ParameterUi_FormClosed);
            ((ISupportInitialize)(this.grid)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
