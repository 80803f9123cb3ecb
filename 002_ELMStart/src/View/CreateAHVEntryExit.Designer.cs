namespace ELMStart.View
{
    partial class CreateAHVEntryExit
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateAHVEntryExit));
            this.labelToDateAhv = new System.Windows.Forms.Label();
            this.labelFromDateAhv = new System.Windows.Forms.Label();
            this.dateTimePickerToDateAhv = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerFromDateAhv = new System.Windows.Forms.DateTimePicker();
            this.grid = new System.Windows.Forms.DataGridView();
            this.labelCommentAhvChanges = new System.Windows.Forms.Label();
            this.textboxCommentAhvChanges = new System.Windows.Forms.TextBox();
            this.checkboxTestmessage = new System.Windows.Forms.CheckBox();
            this.ribbon1 = new System.Windows.Forms.Ribbon();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.rbnPanelCalc = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnCalculate = new System.Windows.Forms.RibbonButton();
            this.rbnPanelWindow = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnOk = new System.Windows.Forms.RibbonButton();
            this.rbnBtnCancel = new System.Windows.Forms.RibbonButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelToDateAhv
            // 
            resources.ApplyResources(this.labelToDateAhv, "labelToDateAhv");
            this.labelToDateAhv.Name = "labelToDateAhv";
            // 
            // labelFromDateAhv
            // 
            resources.ApplyResources(this.labelFromDateAhv, "labelFromDateAhv");
            this.labelFromDateAhv.Name = "labelFromDateAhv";
            // 
            // dateTimePickerToDateAhv
            // 
            this.dateTimePickerToDateAhv.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.dateTimePickerToDateAhv, "dateTimePickerToDateAhv");
            this.dateTimePickerToDateAhv.Name = "dateTimePickerToDateAhv";
            this.dateTimePickerToDateAhv.ValueChanged += new System.EventHandler(this.FilterDateChanged);
            // 
            // dateTimePickerFromDateAhv
            // 
            this.dateTimePickerFromDateAhv.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.dateTimePickerFromDateAhv, "dateTimePickerFromDateAhv");
            this.dateTimePickerFromDateAhv.Name = "dateTimePickerFromDateAhv";
            this.dateTimePickerFromDateAhv.ValueChanged += new System.EventHandler(this.FilterDateChanged);
            // 
            // grid
            // 
            this.grid.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.grid, "grid");
            this.grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellClick);
            // 
            // labelCommentAhvChanges
            // 
            resources.ApplyResources(this.labelCommentAhvChanges, "labelCommentAhvChanges");
            this.labelCommentAhvChanges.Name = "labelCommentAhvChanges";
            // 
            // textboxCommentAhvChanges
            // 
            resources.ApplyResources(this.textboxCommentAhvChanges, "textboxCommentAhvChanges");
            this.textboxCommentAhvChanges.Name = "textboxCommentAhvChanges";
            this.textboxCommentAhvChanges.TextChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkboxTestmessage
            // 
            resources.ApplyResources(this.checkboxTestmessage, "checkboxTestmessage");
            this.checkboxTestmessage.Name = "checkboxTestmessage";
            this.checkboxTestmessage.UseVisualStyleBackColor = true;
            this.checkboxTestmessage.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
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
            this.ribbon1.ThemeColor = (System.Windows.Forms.RibbonTheme)3;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Name = "ribbonTab1";
            this.ribbonTab1.Panels.Add(this.rbnPanelCalc);
            this.ribbonTab1.Panels.Add(this.rbnPanelWindow);
            resources.ApplyResources(this.ribbonTab1, "ribbonTab1");
            // 
            // rbnPanelCalc
            // 
            this.rbnPanelCalc.ButtonMoreEnabled = false;
            this.rbnPanelCalc.ButtonMoreVisible = false;
            this.rbnPanelCalc.Items.Add(this.rbnBtnCalculate);
            this.rbnPanelCalc.Name = "rbnPanelCalc";
            resources.ApplyResources(this.rbnPanelCalc, "rbnPanelCalc");
            // 
            // rbnBtnCalculate
            // 
            this.rbnBtnCalculate.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnCalculate.Image")));
            this.rbnBtnCalculate.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCalculate.LargeImage")));
            this.rbnBtnCalculate.Name = "rbnBtnCalculate";
            this.rbnBtnCalculate.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCalculate.SmallImage")));
            resources.ApplyResources(this.rbnBtnCalculate, "rbnBtnCalculate");
            this.rbnBtnCalculate.Click += new System.EventHandler(this.RbnBtnCalculate_Click);
            // 
            // rbnPanelWindow
            // 
            this.rbnPanelWindow.ButtonMoreEnabled = false;
            this.rbnPanelWindow.ButtonMoreVisible = false;
            this.rbnPanelWindow.Items.Add(this.rbnBtnOk);
            this.rbnPanelWindow.Items.Add(this.rbnBtnCancel);
            this.rbnPanelWindow.Name = "rbnPanelWindow";
            resources.ApplyResources(this.rbnPanelWindow, "rbnPanelWindow");
            // 
            // rbnBtnOk
            // 
            this.rbnBtnOk.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnOk.Image")));
            this.rbnBtnOk.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnOk.LargeImage")));
            this.rbnBtnOk.Name = "rbnBtnOk";
            this.rbnBtnOk.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnOk.SmallImage")));
            resources.ApplyResources(this.rbnBtnOk, "rbnBtnOk");
            this.rbnBtnOk.Click += new System.EventHandler(this.RbnBtnOk_Click);
            // 
            // rbnBtnCancel
            // 
            this.rbnBtnCancel.Image = ((System.Drawing.Image)(resources.GetObject("rbnBtnCancel.Image")));
            this.rbnBtnCancel.LargeImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCancel.LargeImage")));
            this.rbnBtnCancel.Name = "rbnBtnCancel";
            this.rbnBtnCancel.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbnBtnCancel.SmallImage")));
            resources.ApplyResources(this.rbnBtnCancel, "rbnBtnCancel");
            this.rbnBtnCancel.Click += new System.EventHandler(this.RbnBtnCancel_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.dateTimePickerToDateAhv);
            this.groupBox1.Controls.Add(this.labelToDateAhv);
            this.groupBox1.Controls.Add(this.dateTimePickerFromDateAhv);
            this.groupBox1.Controls.Add(this.labelFromDateAhv);
            this.groupBox1.Controls.Add(this.textboxCommentAhvChanges);
            this.groupBox1.Controls.Add(this.checkboxTestmessage);
            this.groupBox1.Controls.Add(this.labelCommentAhvChanges);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // CreateAHVEntryExit
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbon1);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.groupBox1);
            this.KeyPreview = true;
            this.Name = "CreateAHVEntryExit";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelToDateAhv;
        private System.Windows.Forms.Label labelFromDateAhv;
        private System.Windows.Forms.DateTimePicker dateTimePickerToDateAhv;
        private System.Windows.Forms.DateTimePicker dateTimePickerFromDateAhv;
        public System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.Label labelCommentAhvChanges;
        private System.Windows.Forms.TextBox textboxCommentAhvChanges;
        private System.Windows.Forms.CheckBox checkboxTestmessage;
        private System.Windows.Forms.Ribbon ribbon1;
        private System.Windows.Forms.RibbonTab ribbonTab1;
        private System.Windows.Forms.RibbonPanel rbnPanelCalc;
        private System.Windows.Forms.RibbonButton rbnBtnCalculate;
        private System.Windows.Forms.RibbonPanel rbnPanelWindow;
        private System.Windows.Forms.RibbonButton rbnBtnOk;
        private System.Windows.Forms.RibbonButton rbnBtnCancel;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
