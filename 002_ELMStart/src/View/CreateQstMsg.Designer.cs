namespace ELMStart.View
{
    partial class CreateQstMsg
    {
        private static System.Windows.Forms.SortOrder sortOrder = System.Windows.Forms.SortOrder.Ascending;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateQstMsg));
            this.ribbon1 = new System.Windows.Forms.Ribbon();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.rbnPanelQst = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnCalculate = new System.Windows.Forms.RibbonButton();
            this.rbnPanelWindow = new System.Windows.Forms.RibbonPanel();
            this.rbnBtnSave = new System.Windows.Forms.RibbonButton();
            this.rbnBtnCancel = new System.Windows.Forms.RibbonButton();
            this.groupBoxQst = new System.Windows.Forms.GroupBox();
            this.checkboxTestmessage = new System.Windows.Forms.CheckBox();
            this.checkboxCantonZh = new System.Windows.Forms.CheckBox();
            this.checkboxCantonSz = new System.Windows.Forms.CheckBox();
            this.checkboxCantonZg = new System.Windows.Forms.CheckBox();
            this.checkboxCantonNe = new System.Windows.Forms.CheckBox();
            this.checkboxCantonVd = new System.Windows.Forms.CheckBox();
            this.checkboxCantonVs = new System.Windows.Forms.CheckBox();
            this.checkboxCantonUr = new System.Windows.Forms.CheckBox();
            this.checkboxCantonAi = new System.Windows.Forms.CheckBox();
            this.checkboxCantonTi = new System.Windows.Forms.CheckBox();
            this.checkboxCantonBs = new System.Windows.Forms.CheckBox();
            this.checkboxCantonFr = new System.Windows.Forms.CheckBox();
            this.checkboxCantonAr = new System.Windows.Forms.CheckBox();
            this.checkboxCantonTg = new System.Windows.Forms.CheckBox();
            this.checkboxCantonBe = new System.Windows.Forms.CheckBox();
            this.checkboxCantonSo = new System.Windows.Forms.CheckBox();
            this.checkboxCantonSh = new System.Windows.Forms.CheckBox();
            this.checkboxCantonGe = new System.Windows.Forms.CheckBox();
            this.checkboxCantonSg = new System.Windows.Forms.CheckBox();
            this.checkboxCantonJu = new System.Windows.Forms.CheckBox();
            this.checkboxCantonNw = new System.Windows.Forms.CheckBox();
            this.labelCommentQst = new System.Windows.Forms.Label();
            this.textboxCommentQst = new System.Windows.Forms.TextBox();
            this.checkboxCantonOw = new System.Windows.Forms.CheckBox();
            this.checkboxCantonLu = new System.Windows.Forms.CheckBox();
            this.checkboxCantonGl = new System.Windows.Forms.CheckBox();
            this.checkboxCantonBl = new System.Windows.Forms.CheckBox();
            this.checkboxAllCantons = new System.Windows.Forms.CheckBox();
            this.labelMonth = new System.Windows.Forms.Label();
            this.comboBoxMonth = new System.Windows.Forms.ComboBox();
            this.checkboxCantonAg = new System.Windows.Forms.CheckBox();
            this.checkboxCantonGr = new System.Windows.Forms.CheckBox();
            this.groupBoxCantons = new System.Windows.Forms.GroupBox();
            this.grid = new System.Windows.Forms.DataGridView();
            this.groupBoxQst.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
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
            this.ribbon1.ThemeColor = System.Windows.Forms.RibbonTheme.Black;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Name = "ribbonTab1";
            this.ribbonTab1.Panels.Add(this.rbnPanelQst);
            this.ribbonTab1.Panels.Add(this.rbnPanelWindow);
            resources.ApplyResources(this.ribbonTab1, "ribbonTab1");
            // 
            // rbnPanelQst
            // 
            this.rbnPanelQst.ButtonMoreEnabled = false;
            this.rbnPanelQst.ButtonMoreVisible = false;
            this.rbnPanelQst.Items.Add(this.rbnBtnCalculate);
            this.rbnPanelQst.Name = "rbnPanelQst";
            resources.ApplyResources(this.rbnPanelQst, "rbnPanelQst");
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
            // groupBoxQst
            // 
            resources.ApplyResources(this.groupBoxQst, "groupBoxQst");
            this.groupBoxQst.Controls.Add(this.checkboxTestmessage);
            this.groupBoxQst.Controls.Add(this.checkboxCantonZh);
            this.groupBoxQst.Controls.Add(this.checkboxCantonSz);
            this.groupBoxQst.Controls.Add(this.checkboxCantonZg);
            this.groupBoxQst.Controls.Add(this.checkboxCantonNe);
            this.groupBoxQst.Controls.Add(this.checkboxCantonVd);
            this.groupBoxQst.Controls.Add(this.checkboxCantonVs);
            this.groupBoxQst.Controls.Add(this.checkboxCantonUr);
            this.groupBoxQst.Controls.Add(this.checkboxCantonAi);
            this.groupBoxQst.Controls.Add(this.checkboxCantonTi);
            this.groupBoxQst.Controls.Add(this.checkboxCantonBs);
            this.groupBoxQst.Controls.Add(this.checkboxCantonFr);
            this.groupBoxQst.Controls.Add(this.checkboxCantonAr);
            this.groupBoxQst.Controls.Add(this.checkboxCantonTg);
            this.groupBoxQst.Controls.Add(this.checkboxCantonBe);
            this.groupBoxQst.Controls.Add(this.checkboxCantonSo);
            this.groupBoxQst.Controls.Add(this.checkboxCantonSh);
            this.groupBoxQst.Controls.Add(this.checkboxCantonGe);
            this.groupBoxQst.Controls.Add(this.checkboxCantonSg);
            this.groupBoxQst.Controls.Add(this.checkboxCantonJu);
            this.groupBoxQst.Controls.Add(this.checkboxCantonNw);
            this.groupBoxQst.Controls.Add(this.labelCommentQst);
            this.groupBoxQst.Controls.Add(this.textboxCommentQst);
            this.groupBoxQst.Controls.Add(this.checkboxCantonOw);
            this.groupBoxQst.Controls.Add(this.checkboxCantonLu);
            this.groupBoxQst.Controls.Add(this.checkboxCantonGl);
            this.groupBoxQst.Controls.Add(this.checkboxCantonBl);
            this.groupBoxQst.Controls.Add(this.checkboxAllCantons);
            this.groupBoxQst.Controls.Add(this.labelMonth);
            this.groupBoxQst.Controls.Add(this.comboBoxMonth);
            this.groupBoxQst.Controls.Add(this.checkboxCantonAg);
            this.groupBoxQst.Controls.Add(this.checkboxCantonGr);
            this.groupBoxQst.Controls.Add(this.groupBoxCantons);
            this.groupBoxQst.Name = "groupBoxQst";
            this.groupBoxQst.TabStop = false;
            // 
            // checkboxTestmessage
            // 
            resources.ApplyResources(this.checkboxTestmessage, "checkboxTestmessage");
            this.checkboxTestmessage.Name = "checkboxTestmessage";
            this.checkboxTestmessage.UseVisualStyleBackColor = true;
            this.checkboxTestmessage.CheckedChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkboxCantonZh
            // 
            resources.ApplyResources(this.checkboxCantonZh, "checkboxCantonZh");
            this.checkboxCantonZh.Name = "checkboxCantonZh";
            this.checkboxCantonZh.Tag = "ZH";
            this.checkboxCantonZh.UseVisualStyleBackColor = true;
            this.checkboxCantonZh.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonSz
            // 
            resources.ApplyResources(this.checkboxCantonSz, "checkboxCantonSz");
            this.checkboxCantonSz.Name = "checkboxCantonSz";
            this.checkboxCantonSz.Tag = "SZ";
            this.checkboxCantonSz.UseVisualStyleBackColor = true;
            this.checkboxCantonSz.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonZg
            // 
            resources.ApplyResources(this.checkboxCantonZg, "checkboxCantonZg");
            this.checkboxCantonZg.Name = "checkboxCantonZg";
            this.checkboxCantonZg.Tag = "ZG";
            this.checkboxCantonZg.UseVisualStyleBackColor = true;
            this.checkboxCantonZg.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonNe
            // 
            resources.ApplyResources(this.checkboxCantonNe, "checkboxCantonNe");
            this.checkboxCantonNe.Name = "checkboxCantonNe";
            this.checkboxCantonNe.Tag = "NE";
            this.checkboxCantonNe.UseVisualStyleBackColor = true;
            this.checkboxCantonNe.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonVd
            // 
            resources.ApplyResources(this.checkboxCantonVd, "checkboxCantonVd");
            this.checkboxCantonVd.Name = "checkboxCantonVd";
            this.checkboxCantonVd.Tag = "VD";
            this.checkboxCantonVd.UseVisualStyleBackColor = true;
            this.checkboxCantonVd.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonVs
            // 
            resources.ApplyResources(this.checkboxCantonVs, "checkboxCantonVs");
            this.checkboxCantonVs.Name = "checkboxCantonVs";
            this.checkboxCantonVs.Tag = "VS";
            this.checkboxCantonVs.UseVisualStyleBackColor = true;
            this.checkboxCantonVs.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonUr
            // 
            resources.ApplyResources(this.checkboxCantonUr, "checkboxCantonUr");
            this.checkboxCantonUr.Name = "checkboxCantonUr";
            this.checkboxCantonUr.Tag = "UR";
            this.checkboxCantonUr.UseVisualStyleBackColor = true;
            this.checkboxCantonUr.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonAi
            // 
            resources.ApplyResources(this.checkboxCantonAi, "checkboxCantonAi");
            this.checkboxCantonAi.Name = "checkboxCantonAi";
            this.checkboxCantonAi.Tag = "AI";
            this.checkboxCantonAi.UseVisualStyleBackColor = true;
            this.checkboxCantonAi.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonTi
            // 
            resources.ApplyResources(this.checkboxCantonTi, "checkboxCantonTi");
            this.checkboxCantonTi.Name = "checkboxCantonTi";
            this.checkboxCantonTi.Tag = "TI";
            this.checkboxCantonTi.UseVisualStyleBackColor = true;
            this.checkboxCantonTi.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonBs
            // 
            resources.ApplyResources(this.checkboxCantonBs, "checkboxCantonBs");
            this.checkboxCantonBs.Name = "checkboxCantonBs";
            this.checkboxCantonBs.Tag = "BS";
            this.checkboxCantonBs.UseVisualStyleBackColor = true;
            this.checkboxCantonBs.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonFr
            // 
            resources.ApplyResources(this.checkboxCantonFr, "checkboxCantonFr");
            this.checkboxCantonFr.Name = "checkboxCantonFr";
            this.checkboxCantonFr.Tag = "FR";
            this.checkboxCantonFr.UseVisualStyleBackColor = true;
            this.checkboxCantonFr.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonAr
            // 
            resources.ApplyResources(this.checkboxCantonAr, "checkboxCantonAr");
            this.checkboxCantonAr.Name = "checkboxCantonAr";
            this.checkboxCantonAr.Tag = "AR";
            this.checkboxCantonAr.UseVisualStyleBackColor = true;
            this.checkboxCantonAr.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonTg
            // 
            resources.ApplyResources(this.checkboxCantonTg, "checkboxCantonTg");
            this.checkboxCantonTg.Name = "checkboxCantonTg";
            this.checkboxCantonTg.Tag = "TG";
            this.checkboxCantonTg.UseVisualStyleBackColor = true;
            this.checkboxCantonTg.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonBe
            // 
            resources.ApplyResources(this.checkboxCantonBe, "checkboxCantonBe");
            this.checkboxCantonBe.Name = "checkboxCantonBe";
            this.checkboxCantonBe.Tag = "BE";
            this.checkboxCantonBe.UseVisualStyleBackColor = true;
            this.checkboxCantonBe.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonSo
            // 
            resources.ApplyResources(this.checkboxCantonSo, "checkboxCantonSo");
            this.checkboxCantonSo.Name = "checkboxCantonSo";
            this.checkboxCantonSo.Tag = "SO";
            this.checkboxCantonSo.UseVisualStyleBackColor = true;
            this.checkboxCantonSo.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonSh
            // 
            resources.ApplyResources(this.checkboxCantonSh, "checkboxCantonSh");
            this.checkboxCantonSh.Name = "checkboxCantonSh";
            this.checkboxCantonSh.Tag = "SH";
            this.checkboxCantonSh.UseVisualStyleBackColor = true;
            this.checkboxCantonSh.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonGe
            // 
            resources.ApplyResources(this.checkboxCantonGe, "checkboxCantonGe");
            this.checkboxCantonGe.Name = "checkboxCantonGe";
            this.checkboxCantonGe.Tag = "GE";
            this.checkboxCantonGe.UseVisualStyleBackColor = true;
            this.checkboxCantonGe.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonSg
            // 
            resources.ApplyResources(this.checkboxCantonSg, "checkboxCantonSg");
            this.checkboxCantonSg.Name = "checkboxCantonSg";
            this.checkboxCantonSg.Tag = "SG";
            this.checkboxCantonSg.UseVisualStyleBackColor = true;
            this.checkboxCantonSg.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonJu
            // 
            resources.ApplyResources(this.checkboxCantonJu, "checkboxCantonJu");
            this.checkboxCantonJu.Name = "checkboxCantonJu";
            this.checkboxCantonJu.Tag = "JU";
            this.checkboxCantonJu.UseVisualStyleBackColor = true;
            this.checkboxCantonJu.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonNw
            // 
            resources.ApplyResources(this.checkboxCantonNw, "checkboxCantonNw");
            this.checkboxCantonNw.Name = "checkboxCantonNw";
            this.checkboxCantonNw.Tag = "NW";
            this.checkboxCantonNw.UseVisualStyleBackColor = true;
            this.checkboxCantonNw.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // labelCommentQst
            // 
            resources.ApplyResources(this.labelCommentQst, "labelCommentQst");
            this.labelCommentQst.Name = "labelCommentQst";
            // 
            // textboxCommentQst
            // 
            resources.ApplyResources(this.textboxCommentQst, "textboxCommentQst");
            this.textboxCommentQst.Name = "textboxCommentQst";
            this.textboxCommentQst.TextChanged += new System.EventHandler(this.MarkCalculationStale);
            // 
            // checkboxCantonOw
            // 
            resources.ApplyResources(this.checkboxCantonOw, "checkboxCantonOw");
            this.checkboxCantonOw.Name = "checkboxCantonOw";
            this.checkboxCantonOw.Tag = "OW";
            this.checkboxCantonOw.UseVisualStyleBackColor = true;
            this.checkboxCantonOw.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonLu
            // 
            resources.ApplyResources(this.checkboxCantonLu, "checkboxCantonLu");
            this.checkboxCantonLu.Name = "checkboxCantonLu";
            this.checkboxCantonLu.Tag = "LU";
            this.checkboxCantonLu.UseVisualStyleBackColor = true;
            this.checkboxCantonLu.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonGl
            // 
            resources.ApplyResources(this.checkboxCantonGl, "checkboxCantonGl");
            this.checkboxCantonGl.Name = "checkboxCantonGl";
            this.checkboxCantonGl.Tag = "GL";
            this.checkboxCantonGl.UseVisualStyleBackColor = true;
            this.checkboxCantonGl.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonBl
            // 
            resources.ApplyResources(this.checkboxCantonBl, "checkboxCantonBl");
            this.checkboxCantonBl.Name = "checkboxCantonBl";
            this.checkboxCantonBl.Tag = "BL";
            this.checkboxCantonBl.UseVisualStyleBackColor = true;
            this.checkboxCantonBl.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxAllCantons
            // 
            resources.ApplyResources(this.checkboxAllCantons, "checkboxAllCantons");
            this.checkboxAllCantons.Name = "checkboxAllCantons";
            this.checkboxAllCantons.UseVisualStyleBackColor = true;
            this.checkboxAllCantons.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // labelMonth
            // 
            resources.ApplyResources(this.labelMonth, "labelMonth");
            this.labelMonth.Name = "labelMonth";
            // 
            // comboBoxMonth
            // 
            this.comboBoxMonth.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMonth, "comboBoxMonth");
            this.comboBoxMonth.Name = "comboBoxMonth";
            this.comboBoxMonth.SelectedIndexChanged += new System.EventHandler(this.MonthCombo_ValueChanged);
            // 
            // checkboxCantonAg
            // 
            resources.ApplyResources(this.checkboxCantonAg, "checkboxCantonAg");
            this.checkboxCantonAg.Name = "checkboxCantonAg";
            this.checkboxCantonAg.Tag = "AG";
            this.checkboxCantonAg.UseVisualStyleBackColor = true;
            this.checkboxCantonAg.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // checkboxCantonGr
            // 
            resources.ApplyResources(this.checkboxCantonGr, "checkboxCantonGr");
            this.checkboxCantonGr.Name = "checkboxCantonGr";
            this.checkboxCantonGr.Tag = "GR";
            this.checkboxCantonGr.UseVisualStyleBackColor = true;
            this.checkboxCantonGr.CheckedChanged += new System.EventHandler(this.CantonCheckBox_CheckedChanged);
            // 
            // groupBoxCantons
            // 
            resources.ApplyResources(this.groupBoxCantons, "groupBoxCantons");
            this.groupBoxCantons.Name = "groupBoxCantons";
            this.groupBoxCantons.TabStop = false;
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
            // CreateQstMsg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.ribbon1);
            this.Controls.Add(this.groupBoxQst);
            this.KeyPreview = true;
            this.Name = "CreateQstMsg";
            this.groupBoxQst.ResumeLayout(false);
            this.groupBoxQst.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Ribbon ribbon1;
        private System.Windows.Forms.RibbonTab ribbonTab1;
        private System.Windows.Forms.RibbonPanel rbnPanelQst;
        private System.Windows.Forms.RibbonButton rbnBtnCalculate;
        private System.Windows.Forms.RibbonPanel rbnPanelWindow;
        private System.Windows.Forms.RibbonButton rbnBtnSave;
        private System.Windows.Forms.RibbonButton rbnBtnCancel;
        private System.Windows.Forms.GroupBox groupBoxQst;
        private System.Windows.Forms.Label labelMonth;
        private System.Windows.Forms.ComboBox comboBoxMonth;
        private System.Windows.Forms.CheckBox checkboxCantonSz;
        private System.Windows.Forms.CheckBox checkboxCantonZh;
        private System.Windows.Forms.CheckBox checkboxCantonZg;
        private System.Windows.Forms.CheckBox checkboxCantonVd;
        private System.Windows.Forms.CheckBox checkboxCantonVs;
        private System.Windows.Forms.CheckBox checkboxCantonUr;
        private System.Windows.Forms.CheckBox checkboxCantonTi;
        private System.Windows.Forms.CheckBox checkboxCantonTg;
        private System.Windows.Forms.CheckBox checkboxCantonGr;
        private System.Windows.Forms.CheckBox checkboxCantonSo;
        private System.Windows.Forms.CheckBox checkboxCantonSh;
        private System.Windows.Forms.CheckBox checkboxCantonSg;
        private System.Windows.Forms.CheckBox checkboxCantonOw;
        private System.Windows.Forms.CheckBox checkboxCantonNw;
        private System.Windows.Forms.CheckBox checkboxCantonNe;
        private System.Windows.Forms.CheckBox checkboxCantonLu;
        private System.Windows.Forms.CheckBox checkboxCantonJu;
        private System.Windows.Forms.CheckBox checkboxCantonAg;
        private System.Windows.Forms.CheckBox checkboxCantonGl;
        private System.Windows.Forms.CheckBox checkboxCantonGe;
        private System.Windows.Forms.CheckBox checkboxCantonFr;
        private System.Windows.Forms.CheckBox checkboxCantonBs;
        private System.Windows.Forms.CheckBox checkboxCantonBl;
        private System.Windows.Forms.CheckBox checkboxCantonBe;
        private System.Windows.Forms.CheckBox checkboxCantonAr;
        private System.Windows.Forms.CheckBox checkboxCantonAi;
        private System.Windows.Forms.CheckBox checkboxAllCantons;
        private System.Windows.Forms.CheckBox checkboxTestmessage;
        private System.Windows.Forms.Label labelCommentQst;
        private System.Windows.Forms.TextBox textboxCommentQst;
        public System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.GroupBox groupBoxCantons;
    }
}
