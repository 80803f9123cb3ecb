/*
 * Tests the main window's message jobs through GuiDriver.Start. The dialogs are modal, so each
 * test queues a GuiDriver.Answer for a dialog before clicking the ribbon button that opens it, and
 * the click returns only after the answer has closed it. Checks then read the message tree, whose
 * node Tags hold IMessageInfos. Tests that send run inside a DistributorStandIn. Refused, Nobody,
 * NewYearlyMessage, Send, MarchToSeptember and Check repeat the dialog steps that several tests
 * share.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
            // The program starts twice here. The first start sends one yearly message and only
            // creates a second. The second start, without reset, checks the tree and the imported
            // hour file.
            using (new DistributorStandIn())
            {
                GuiDriver.Start(dir =>
                {
                    NewYearlyMessage(dir, "checkBoxAhv", "checkBoxFak");
                    Send(dir);
                    NewYearlyMessage(dir, "checkBoxUvg");
                });
            }
            // After the first start the hour file is no longer in the settings folder.
            Assert.False(File.Exists(SampleProgram.SettingsFolder + "hours.txt"));
            // A message of another company in the same archive is dropped at the start.
            string request = Directory.GetFiles(SampleProgram.SettingsFolder + "Request").First();
            // A copy of the first request file with another company name must be gone after the
            // second start.
            File.WriteAllText(SampleProgram.SettingsFolder + "Request/SalaryDeclaration_other.xml", File.ReadAllText(request).Replace("Lindenhof Handels AG", "Muster AG"));

            GuiDriver.Start(dir =>
            {
                Assert.Equal("1100", Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Statistics_AmountHours));
                var nodes = GuiDriver.Tree(dir).Nodes.Cast<TreeNode>().ToList();
                Assert.Equal(new[] { "progress_0", "progress_1" }, nodes.Select(node => node.ImageKey));
                Assert.True(Message(nodes[0]).TransmissionDate > Message(nodes[1]).TransmissionDate);
                // Besides newest first, the start must select the newest node.
                Assert.Same(nodes[0], GuiDriver.Tree(dir).SelectedNode);
            }, false);
            Assert.False(File.Exists(SampleProgram.SettingsFolder + "Request/SalaryDeclaration_other.xml"));
        }

        [Fact]
        public void ANoArgumentStartTakesTheCurrentYear()
        {
            GuiDriver.Start(dir =>
            {
                Assert.Equal(DateTime.Today.Year, Program.ELMMain.Year);
                GuiDriver.Answer("CreateQstMsg", form => GuiDriver.Click(form, "rbnBtnCancel"));
                GuiDriver.Click(dir, "rbnBtnQstMessage");
                GuiDriver.Answer("CreateAHVEntryExit", form => GuiDriver.Click(form, "rbnBtnCancel"));
                GuiDriver.Click(dir, "rbnBtnAhvEma");
            }, true, new string[0]);
        }

        [Fact]
        public void AYearlyMessageIsComputedSavedAndSavedAs()
        {
            // A random file name keeps runs from overwriting each other's Save As file.
            string saveAs = Path.Combine(Path.GetTempPath(), "elm-saveas-" + Path.GetRandomFileName() + ".xml");
            int rows = 0;
            GuiDriver.Start(dir =>
            {
                GuiDriver.Answer("CreateYearlyMsg", form =>
                {
                    Check(form, "checkBoxAhv", "checkBoxFak", "checkBoxWageStatement");
                    GuiDriver.Click(form, "rbnBtnCalculate");
                    var grid = (DataGridView)form.Controls.Find("grid", true)[0];
                    // The rows are counted right after computing. Four are expected, as many as
                    // the Staff entries checked below.
                    rows = grid.Rows.Count;
                    // Save as takes the form as it is now, without computing first.
                    Check(form, "checkBoxUvg");
                    // The save dialog is modal too, so its answer is queued before the menu item
                    // opens it.
                    GuiDriver.AnswerSaveFileDialog(saveAs);
                    // This is why UVGLAASalary is in the file, although UVG was ticked only after
                    // computing.
                    grid.ContextMenuStrip.Items["toolStripMenuSaveAs"].PerformClick();
                    GuiDriver.Click(form, "rbnBtnSave");
                });
                GuiDriver.Click(dir, "rbnBtnYearlyMessage");

                IMessageInfos message = Message(GuiDriver.Tree(dir).Nodes.Cast<TreeNode>().Single());
                Assert.Equal(Progress.Created, message.Progress);
                Assert.Equal("Lindenhof Handels AG", message.Request.RequestContext.CompanyName.HRRCName);
                Assert.Equal(4, message.Request.SalaryDeclaration.Company.Staff.Length);
                // checkBoxWageStatement was ticked above, and the message must then carry a Tax
                // addressee.
                Assert.NotNull(message.Request.Job.Addressees.Tax);
            });
            Assert.Equal(4, rows);
            Assert.Contains("Lindenhof Handels AG", File.ReadAllText(saveAs));
            Assert.Contains("UVGLAASalary", File.ReadAllText(saveAs));
            File.Delete(saveAs);
        }

        [Fact]
        public void AQstMessageForSeptemberDeclaresTheCantonsOfThatMonth()
        {
            GuiDriver.Start(dir =>
            {
                GuiDriver.Answer("CreateQstMsg", form =>
                {
                    ((ComboBox)form.Controls.Find("comboBoxMonth", true)[0]).SelectedIndex = 8;
                    Check(form, "checkboxAllCantons");
                    // With the month and all cantons set, computing picks the cantons. The
                    // addressee IDs are sorted before the comparison, so their order in the
                    // message does not matter.
                    GuiDriver.Click(form, "rbnBtnCalculate");
                    GuiDriver.Click(form, "rbnBtnSave");
                });
                GuiDriver.Click(dir, "rbnBtnQstMessage");

                IMessageInfos message = Message(GuiDriver.Tree(dir).Nodes.Cast<TreeNode>().Single());
                Assert.Equal(new[] { "#KantonGE", "#KantonZH" }, message.Request.Job.Addressees.TaxAtSource.Select(a => a.institutionIDRef).OrderBy(id => id));
            });
        }

        [Fact]
        public void AnAhvEntryExitMessageFollowsTheTestBoxTickedAfterComputing()
        {
            GuiDriver.Start(dir =>
            {
                GuiDriver.Answer("CreateAHVEntryExit", form =>
                {
                    // The period must be set before computing, since the new period empties the
                    // grid.
                    MarchToSeptember(form);
                    // The new period empties the list, whose columns stay.
                    Assert.NotNull(GuiDriver.Field<DataGridView>(form, "grid").Columns["Pid"]);
                    GuiDriver.Click(form, "rbnBtnCalculate");
                    // The test box is ticked after computing, and the saved message must still be
                    // a test message.
                    Check(form, "checkboxTestmessage");
                    GuiDriver.Click(form, "rbnBtnOk");
                });
                GuiDriver.Click(dir, "rbnBtnAhvEma");

                IMessageInfos message = Message(GuiDriver.Tree(dir).Nodes.Cast<TreeNode>().Single());
                Assert.True(message.TestCase);
                Assert.Equal(new[] { "1002", "1003" }, message.Request.SalaryDeclaration.Company.Staff.Select(p => p.Particulars.EmployeeNumber).OrderBy(id => id));
            });
        }

        [Fact]
        public void ASubstitutionForASentMessageNamesItsPredecessorAndKeepsItsPeople()
        {
            using (new DistributorStandIn())
            {
                GuiDriver.Start(dir =>
                {
                    GuiDriver.Answer("CreateAHVEntryExit", form =>
                    {
                        MarchToSeptember(form);
                        GuiDriver.Click(form, "rbnBtnCalculate");
                        var grid = (DataGridView)form.Controls.Find("grid", true)[0];
                        // The period selects persons 1002 and 1003 (as in the test above).
                        // ClickCell on the Elm cell toggles the tick, so this unticks 1003 and
                        // leaves only 1002 in the sent message.
                        GuiDriver.ClickCell(grid, "Elm", grid.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells["Pid"].Value == "1003").Index);
                        GuiDriver.Click(form, "rbnBtnOk");
                    });
                    GuiDriver.Click(dir, "rbnBtnAhvEma");
                    Send(dir);
                    IMessageInfos sent = Message(GuiDriver.Tree(dir).SelectedNode);

                    // OK with no change to the dialog gives a substitution that keeps the sent
                    // message's single person, 1002.
                    GuiDriver.Answer("CreateAHVEntryExit", form => GuiDriver.Click(form, "rbnBtnOk"));
                    GuiDriver.Click(dir, "rbnBtnReplace");

                    // The newest node comes first, so the substitution is node 0, next to the sent
                    // message.
                    IMessageInfos substitution = Message(GuiDriver.Tree(dir).Nodes[0]);
                    Assert.Equal(2, GuiDriver.Tree(dir).Nodes.Count);
                    Assert.Equal(sent.RequestID, substitution.Request.Substitution.PredecessorDeclarationIDWithAcceptedState);
                    Assert.Equal("1002", substitution.Request.SalaryDeclaration.Company.Staff.Single().Particulars.EmployeeNumber);
                });
            }
        }

        [Fact]
        public void DeletingAMessageRemovesItsFilesAndItsNode()
        {
            GuiDriver.Start(dir =>
            {
                NewYearlyMessage(dir, "checkBoxAhv", "checkBoxFak");
                NewYearlyMessage(dir, "checkBoxUvg");
                // After the second creation the newest node is selected, so this is node 0's ID.
                string deleted = Message(GuiDriver.Tree(dir).SelectedNode).RequestID;
                // A right click on empty space of the tree leaves nothing to delete.
                TreeView tree = GuiDriver.Tree(dir);
                // OnMouseClick is protected, so reflection raises it. The point (5, Height - 5)
                // lies near the bottom left, below both nodes.
                typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, tree.Height - 5, 0) });
                Assert.False(GuiDriver.Field<RibbonButton>(dir, "rbnBtnDelete").Enabled);
                // Selecting node 0 again makes the node recorded in deleted the one that is
                // removed.
                tree.SelectedNode = tree.Nodes[0];

                GuiDriver.Click(dir, "rbnBtnDelete");

                Assert.NotEqual(deleted, Message(GuiDriver.Tree(dir).Nodes.Cast<TreeNode>().Single()).RequestID);
                // Every file whose name contains the ID, in any subfolder of the settings folder,
                // must be gone.
                Assert.Empty(Directory.GetFiles(SampleProgram.SettingsFolder, "*" + deleted + "*", SearchOption.AllDirectories));
            });
        }

        [Fact]
        public void NoDialogSavesAMessageWhileNobodyIsSelected()
        {
            GuiDriver.Start(dir =>
            {
                // Each dialog is computed and then emptied of people. Refused checks that its save
                // button leaves it open.
                Refused(dir, "CreateYearlyMsg", "rbnBtnYearlyMessage", "rbnBtnSave", form =>
                {
                    Check(form, "checkBoxAhv", "checkBoxFak");
                    GuiDriver.Click(form, "rbnBtnCalculate");
                    Nobody(form);
                });
                Refused(dir, "CreateQstMsg", "rbnBtnQstMessage", "rbnBtnSave", form =>
                {
                    ((ComboBox)form.Controls.Find("comboBoxMonth", true)[0]).SelectedIndex = 8;
                    Check(form, "checkboxAllCantons");
                    GuiDriver.Click(form, "rbnBtnCalculate");
                    Nobody(form);
                });
                Refused(dir, "CreateAHVEntryExit", "rbnBtnAhvEma", "rbnBtnOk", form =>
                {
                    MarchToSeptember(form);
                    GuiDriver.Click(form, "rbnBtnCalculate");
                    Nobody(form);
                });
                Assert.Empty(GuiDriver.Tree(dir).Nodes);
            });
        }

        [Fact]
        public void ACalculationThatFailsIsReportedAndNoDialogSavesIt()
        {
            var texts = new List<string>();
            GuiDriver.Start(dir =>
            {
                // A workplace without its municipality number.
                DataTable workplaces = Program.ELMMain.DB.Tbl("Bur");
                // The column normally refuses null, so AllowDBNull is lifted first to store DBNull
                // in MunId.
                workplaces.Columns["MunId"].AllowDBNull = true;
                workplaces.Rows[0]["MunId"] = DBNull.Value;
                // Computing and then saving each report the workplace.
                Action<Form> compute = form =>
                {
                    // Both boxes are queued before the click, one for computing and one for the
                    // save that Refused clicks next.
                    GuiDriver.AnswerMessageBox(texts);
                    GuiDriver.AnswerMessageBox(texts);
                    GuiDriver.Click(form, "rbnBtnCalculate");
                };
                Refused(dir, "CreateYearlyMsg", "rbnBtnYearlyMessage", "rbnBtnSave", form =>
                {
                    Check(form, "checkBoxAhv", "checkBoxFak");
                    compute(form);
                });
                // The QST and AHV dialogs are computed without any box ticked.
                Refused(dir, "CreateQstMsg", "rbnBtnQstMessage", "rbnBtnSave", compute);
                Refused(dir, "CreateAHVEntryExit", "rbnBtnAhvEma", "rbnBtnOk", compute);
                Assert.Empty(GuiDriver.Tree(dir).Nodes);
            });
            // Three dialogs with two message boxes each give six texts, and every one must contain
            // this text.
            Assert.Equal(6, texts.Count(text => text.Contains("Hauptsitz Z")));
        }

        /// <summary>
        /// Opens the dialog, prepares it and clicks its save button: the dialog stays open, and is
        /// then cancelled.
        /// </summary>
        private static void Refused(ELMDir dir, string dialog, string open, string save, Action<Form> prepare)
        {
            // Refused relies on the button staying open after save: Cancel then closes the dialog,
            // so Click(dir, open) returns.
            GuiDriver.Answer(dialog, form =>
            {
                prepare(form);
                GuiDriver.Click(form, save);
                Assert.True(form.Visible);
                GuiDriver.Click(form, "rbnBtnCancel");
            });
            GuiDriver.Click(dir, open);
        }

        /// <summary>Unticks every selected person of the dialog's grid.</summary>
        private static void Nobody(Form form)
        {
            var grid = (DataGridView)form.Controls.Find("grid", true)[0];
            // ToList takes a fixed list before clicking changes the cells. Convert.ToBoolean turns
            // a null cell value into false, so empty cells count as not ticked.
            foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(row => Convert.ToBoolean(row.Cells["Elm"].Value)).ToList())
            {
                GuiDriver.ClickCell(grid, "Elm", row.Index);
            }
        }

        /// <summary>A new yearly message for the given domains, computed and saved by OK.</summary>
        private static void NewYearlyMessage(ELMDir dir, params string[] domains)
        {
            // No compute click comes before save here.
            GuiDriver.Answer("CreateYearlyMsg", form =>
            {
                Check(form, domains);
                GuiDriver.Click(form, "rbnBtnSave");
            });
            GuiDriver.Click(dir, "rbnBtnYearlyMessage");
        }

        /// <summary>Sends the selected message (to the distributor stand-in) and confirms the report.</summary>
        private static void Send(ELMDir dir)
        {
            // The report box is modal, so its answer is queued before the send click.
            GuiDriver.AnswerMessageBox(DialogResult.OK);
            GuiDriver.Click(dir, "rbnBtnSend");
        }

        /// <summary>Sets the period of the AHV entry/exit dialog to March to September 2024.</summary>
        private static void MarchToSeptember(Form form)
        {
            GuiDriver.Field<DateTimePicker>(form, "dateTimePickerFromDateAhv").Value = new DateTime(2024, 3, 1);
            GuiDriver.Field<DateTimePicker>(form, "dateTimePickerToDateAhv").Value = new DateTime(2024, 9, 30);
        }

        /// <summary>
        /// The cast throws if a node's Tag is not an IMessageInfos.
        /// </summary>
        private static IMessageInfos Message(TreeNode node) => (IMessageInfos)node.Tag;

        private static void Check(Form form, params string[] boxes)
        {
            // Controls.Find searches nested controls, and [0] throws when the form has no box of
            // that name.
            foreach (string box in boxes)
            {
                ((CheckBox)form.Controls.Find(box, true)[0]).Checked = true;
            }
        }
    }
}
