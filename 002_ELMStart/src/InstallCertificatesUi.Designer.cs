namespace ELMStart
{
    partial class InstallCertificatesUi
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallCertificatesUi));
            this.button_ZertifikatInstallieren = new System.Windows.Forms.Button();
            this.checkBox_DomainUsers = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // button_ZertifikatInstallieren
            // 
            resources.ApplyResources(this.button_ZertifikatInstallieren, "button_ZertifikatInstallieren");
            this.button_ZertifikatInstallieren.Name = "button_ZertifikatInstallieren";
            this.button_ZertifikatInstallieren.Click += new System.EventHandler(this.Button_ZertifikatInstallieren_Click);
            // 
            // checkBox_DomainUsers
            // 
            resources.ApplyResources(this.checkBox_DomainUsers, "checkBox_DomainUsers");
            this.checkBox_DomainUsers.Name = "checkBox_DomainUsers";
            this.checkBox_DomainUsers.UseVisualStyleBackColor = true;
            // 
            // InstallCertificatesUi
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox_DomainUsers);
            this.Controls.Add(this.button_ZertifikatInstallieren);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "InstallCertificatesUi";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_ZertifikatInstallieren;
        private System.Windows.Forms.CheckBox checkBox_DomainUsers;
    }
}
