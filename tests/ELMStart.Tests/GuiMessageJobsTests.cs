using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ELMStart.ELM;
using ELMStart.Model.Messages;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// The message jobs of the main window as a user runs them: the start, new yearly, QST and
    /// AHV entry/exit messages, a substitution for a sent message and deleting a message.
    /// </summary>
    public class GuiMessageJobsTests
    {
        [Fact]
        public void TheStartShowsTheCompanysMessagesNewestFirstAndImportsTheHourFile()
        {
            using (new DistributorStandIn())
            {
                Start(dir =>
                {
                    NewYearlyMessage(dir, "checkBoxAhv", "checkBoxFak");
                    Send(dir);
                    NewYearlyMessage(dir, "checkBoxUvg");
                });
            }
            Assert.False(File.Exists(SampleProgram.SettingsFolder + "hours.txt"));
            // A message of another company in the same archive is dropped at the start.
            string request = Directory.GetFiles(SampleProgram.SettingsFolder + "Request").First();
            File.WriteAllText(SampleProgram.SettingsFolder + "Request/SalaryDeclaration_other.xml", File.ReadAllText(request).Replace("Lindenhof Handels AG", "Muster AG"));

            Start(dir =>
            {
                Assert.Equal("1100", Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Statistics_AmountHours));
                var nodes = Tree(dir).Nodes.Cast<TreeNode>().ToList();
                Assert.Equal(new[] { "progress_0", "progress_1" }, nodes.Select(node => node.ImageKey));
                Assert.True(Message(nodes[0]).TransmissionDate > Message(nodes[1]).TransmissionDate);
                Assert.Same(nodes[0], Tree(dir).SelectedNode);
            }, false);
            Assert.False(File.Exists(SampleProgram.SettingsFolder + "Request/SalaryDeclaration_other.xml"));
        }

        [Fact]
        public void ANoArgumentStartTakesTheCurrentYear()
        {
            Start(dir =>
            {
                Assert.Equal(DateTime.Today.Year, Program.ELMMain.Year);
                GuiDriver.Answer("CreateQstMsg", form => Click(form, "rbnBtnCancel"));
                Click(dir, "rbnBtnQstMessage");
                GuiDriver.Answer("CreateAHVEntryExit", form => Click(form, "rbnBtnCancel"));
                Click(dir, "rbnBtnAhvEma");
            }, true, new string[0]);
        }

        [Fact]
        public void AYearlyMessageIsComputedSavedAndSavedAs()
        {
            string saveAs = Path.Combine(Path.GetTempPath(), "elm-saveas-" + Path.GetRandomFileName() + ".xml");
            int rows = 0;
            Start(dir =>
            {
                GuiDriver.Answer("CreateYearlyMsg", form =>
                {
                    Check(form, "checkBoxAhv", "checkBoxFak", "checkBoxWageStatement");
                    Click(form, "rbnBtnCalculate");
                    var grid = (DataGridView)form.Controls.Find("grid", true)[0];
                    rows = grid.Rows.Count;
                    GuiDriver.AnswerSaveFileDialog(saveAs);
                    grid.ContextMenuStrip.Items["toolStripMenuSaveAs"].PerformClick();
                    Click(form, "rbnBtnSave");
                });
                Click(dir, "rbnBtnYearlyMessage");

                IMessageInfos message = Message(Tree(dir).Nodes.Cast<TreeNode>().Single());
                Assert.Equal(Progress.Created, message.Progress);
                Assert.Equal("Lindenhof Handels AG", message.Request.RequestContext.CompanyName.HRRCName);
                Assert.Equal(4, message.Request.SalaryDeclaration.Company.Staff.Length);
                Assert.NotNull(message.Request.Job.Addressees.Tax);
            });
            Assert.Equal(4, rows);
            Assert.Contains("Lindenhof Handels AG", File.ReadAllText(saveAs));
            File.Delete(saveAs);
        }

        [Fact]
        public void AQstMessageForSeptemberDeclaresTheCantonsOfThatMonth()
        {
            Start(dir =>
            {
                GuiDriver.Answer("CreateQstMsg", form =>
                {
                    ((ComboBox)form.Controls.Find("comboBoxMonth", true)[0]).SelectedIndex = 8;
                    Check(form, "checkboxAllCantons");
                    Click(form, "rbnBtnCalculate");
                    Click(form, "rbnBtnSave");
                });
                Click(dir, "rbnBtnQstMessage");

                IMessageInfos message = Message(Tree(dir).Nodes.Cast<TreeNode>().Single());
                Assert.Equal(new[] { "#KantonGE", "#KantonZH" }, message.Request.Job.Addressees.TaxAtSource.Select(a => a.institutionIDRef).OrderBy(id => id));
            });
        }

        [Fact]
        public void AnAhvEntryExitMessageFollowsTheTestBoxTickedAfterComputing()
        {
            Start(dir =>
            {
                GuiDriver.Answer("CreateAHVEntryExit", form =>
                {
                    MarchToSeptember(form);
                    Click(form, "rbnBtnCalculate");
                    Check(form, "checkboxTestmessage");
                    Click(form, "rbnBtnOk");
                });
                Click(dir, "rbnBtnAhvEma");

                IMessageInfos message = Message(Tree(dir).Nodes.Cast<TreeNode>().Single());
                Assert.True(message.TestCase);
                Assert.Equal(new[] { "1002", "1003" }, message.Request.SalaryDeclaration.Company.Staff.Select(p => p.Particulars.EmployeeNumber).OrderBy(id => id));
            });
        }

        [Fact]
        public void ASubstitutionForASentMessageNamesItsPredecessorAndKeepsItsPeople()
        {
            using (new DistributorStandIn())
            {
                Start(dir =>
                {
                    GuiDriver.Answer("CreateAHVEntryExit", form =>
                    {
                        MarchToSeptember(form);
                        Click(form, "rbnBtnCalculate");
                        var grid = (DataGridView)form.Controls.Find("grid", true)[0];
                        GuiDriver.ClickCell(grid, "Elm", grid.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells["Pid"].Value == "1003").Index);
                        Click(form, "rbnBtnOk");
                    });
                    Click(dir, "rbnBtnAhvEma");
                    Send(dir);
                    IMessageInfos sent = Message(Tree(dir).SelectedNode);

                    GuiDriver.Answer("CreateAHVEntryExit", form => Click(form, "rbnBtnOk"));
                    Click(dir, "rbnBtnReplace");

                    IMessageInfos substitution = Message(Tree(dir).Nodes[0]);
                    Assert.Equal(2, Tree(dir).Nodes.Count);
                    Assert.Equal(sent.RequestID, substitution.Request.Substitution.PredecessorDeclarationIDWithAcceptedState);
                    Assert.Equal("1002", substitution.Request.SalaryDeclaration.Company.Staff.Single().Particulars.EmployeeNumber);
                });
            }
        }

        [Fact]
        public void DeletingAMessageRemovesItsFilesAndItsNode()
        {
            Start(dir =>
            {
                NewYearlyMessage(dir, "checkBoxAhv", "checkBoxFak");
                NewYearlyMessage(dir, "checkBoxUvg");
                string deleted = Message(Tree(dir).SelectedNode).RequestID;

                Click(dir, "rbnBtnDelete");

                Assert.NotEqual(deleted, Message(Tree(dir).Nodes.Cast<TreeNode>().Single()).RequestID);
                Assert.Empty(Directory.GetFiles(SampleProgram.SettingsFolder, "*" + deleted + "*", SearchOption.AllDirectories));
            });
        }

        /// <summary>
        /// Starts the program as GuiDriver.Run does and answers No when it asks to install the
        /// certificates.
        /// </summary>
        private static void Start(Action<ELMDir> steps, bool reset = true, string[] args = null)
        {
            if (reset)
            {
                SampleProgram.Reset();
            }
            Program.ELMMain = new ElmMain(null);
            if (!new CertificatesHandler().CheckCertificateInstallation())
            {
                GuiDriver.AnswerMessageBox(DialogResult.No);
            }
            Assert.Equal(0, args == null ? GuiDriver.Run(steps, false) : GuiDriver.Run(steps, false, args));
        }

        /// <summary>A new yearly message for the given domains, computed and saved by OK.</summary>
        private static void NewYearlyMessage(ELMDir dir, params string[] domains)
        {
            GuiDriver.Answer("CreateYearlyMsg", form =>
            {
                Check(form, domains);
                Click(form, "rbnBtnSave");
            });
            Click(dir, "rbnBtnYearlyMessage");
        }

        /// <summary>Sends the selected message (to the distributor stand-in) and confirms the report.</summary>
        private static void Send(ELMDir dir)
        {
            GuiDriver.AnswerMessageBox(DialogResult.OK);
            Click(dir, "rbnBtnSend");
        }

        /// <summary>Sets the period of the AHV entry/exit dialog to March to September 2024.</summary>
        private static void MarchToSeptember(Form form)
        {
            GuiDriver.Field<DateTimePicker>(form, "dateTimePickerFromDateAhv").Value = new DateTime(2024, 3, 1);
            GuiDriver.Field<DateTimePicker>(form, "dateTimePickerToDateAhv").Value = new DateTime(2024, 9, 30);
        }

        private static TreeView Tree(ELMDir dir) => (TreeView)dir.Controls.Find("messagesTree", true)[0];

        private static IMessageInfos Message(TreeNode node) => (IMessageInfos)node.Tag;

        private static void Click(Form form, string button) => GuiDriver.Field<RibbonButton>(form, button).PerformClick();

        private static void Check(Form form, params string[] boxes)
        {
            foreach (string box in boxes)
            {
                ((CheckBox)form.Controls.Find(box, true)[0]).Checked = true;
            }
        }
    }
}
