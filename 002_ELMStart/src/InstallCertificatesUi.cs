using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ELMStart
{
    public partial class InstallCertificatesUi : Form
    {
        public InstallCertificatesUi()
        {
            InitializeComponent();
        }

        private void Button_ZertifikatInstallieren_Click(object sender, EventArgs e)
		{
			bool isMachineWide = checkBox_DomainUsers.Checked;

			// Prozess (bei maschinenweiter Installation mit Admin-Rechten) starten, welcher selbst den Installationsvorgang durchführt
			using (var proc = new Process())
			{
				proc.StartInfo.FileName = Application.ExecutablePath;
				proc.StartInfo.Arguments = "-InstallCerts=" + (isMachineWide ? "machine" : "user");
				// Shell execution is required for the "runas" verb, which requests administrator
				// rights.
				proc.StartInfo.UseShellExecute = true;
				if (isMachineWide)			
				   proc.StartInfo.Verb = "runas";

				try
				{
					proc.Start();
				}
				catch (System.ComponentModel.Win32Exception)
				{
					// The user declined the elevation; the dialog stays open.
					return;
				}
				// Waiting here means the settings are reloaded only after the installing process
				// has ended.
				proc.WaitForExit();
			}

			// Einstellungen neu laden
			Program.ELMMain.Cfg.ReloadSettingsFromFile();
			Close();
		}

	}
}
