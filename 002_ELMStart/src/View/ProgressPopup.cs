using ELMStart.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace ELMStart.View
{
    /// <summary>
    /// Modal wait window shown while a message is calculated; the caller closes it when the work
    /// is done, so it has no buttons of its own.
    /// </summary>
    public class ProgressPopup : Form
    {
        public ProgressPopup()
        {
            var label = new Label
            {
                Text = Strings.txtProcessing,
                Location = new Point(12, 12),
                AutoSize = true
            };
            var progressBar = new ProgressBar
            {
                Style = ProgressBarStyle.Marquee,
                Location = new Point(12, 36),
                Size = new Size(276, 20)
            };
            this.Controls.Add(label);
            this.Controls.Add(progressBar);
            this.ClientSize = new Size(300, 68);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.txtAnualMessage;
        }
    }
}
