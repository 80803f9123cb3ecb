/*
 * Runs the main window's service jobs as a user would. Each test starts the sample program and
 * brings an archived message forward with Saved. It then opens the window through GuiDriver.Start
 * and clicks ribbon buttons, having registered answers for message boxes, save dialogs and forms
 * before the click that raises them. Results are read from the tree: each node's ImageKey gives
 * its progress icon, and its Tag holds the message or domain. Settings and the window place are
 * checked in elm.cfg after the window has closed. DistributorStandIn sits in a using block so each
 * test disposes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ELMStart.ELM;
using ELMStart.Model.Messages;
using ELMStart.Model.Messages.Institutions;
using ELMStart.Properties;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// The service jobs of the main window as a user runs them: send, status, release and result
    /// against the distributor stand-in, PDFs, settings, help and close.
    /// </summary>
    public class GuiServiceJobsTests
    {
        [Fact]
        public void SendingAMessageMarksItSent()
        {
            using (new DistributorStandIn())
            {
                SampleProgram.Start();
                // As InstallCertificatesUi: ELMStart.exe installs them in its own process, then the settings are reloaded.
                CommandLineTests.MakeCerts();
                // The certificates are installed by the exe running in its own process, with exit
                // code 0 expected. The settings of this process are then reloaded so they see the
                // installed certificates.
                Assert.Equal(0, CommandLineTests.Run("mono", $"\"{CommandLineTests.Exe}\" -InstallCerts=user"));
                Program.ELMMain.Cfg.ReloadSettingsFromFile();
                // Saved(0) only saves the message, and with certificates present the saved request
                // must carry a signature element.
                Assert.Contains("<Signature", File.ReadAllText(Saved(0).Filename));
                GuiDriver.Start(dir =>
                {
                    // The answer is queued before the click because sending shows a message box.
                    GuiDriver.AnswerMessageBox(DialogResult.OK);
                    GuiDriver.Click(dir, "rbnBtnSend");

                    // The progress_1 icon and Progress.Sent both mark the first message node as
                    // sent, and after sending the status job becomes available.
                    Assert.Equal("progress_1", GuiDriver.Tree(dir).Nodes[0].ImageKey);
                    Assert.Equal(Progress.Sent, ((IMessageInfos)GuiDriver.Tree(dir).Nodes[0].Tag).Progress);
                    Assert.True(GuiDriver.Field<RibbonButton>(dir, "rbnBtnGetState").Enabled);
                }, false);
            }
        }

        [Fact]
        public void AskingTheStatusShowsTheDistributorsCheck()
        {
            using (new DistributorStandIn())
            {
                SampleProgram.Start();
                // Saved(1) sends the message without the window, so the tree opens at the sent
                // state.
                Saved(1);
                GuiDriver.Start(dir =>
                {
                    GuiDriver.AnswerMessageBox(DialogResult.OK);
                    GuiDriver.Click(dir, "rbnBtnGetState");

                    // Asking the status moves the message icon to progress_2.
                    Assert.Equal("progress_2", GuiDriver.Tree(dir).Nodes[0].ImageKey);
                    // The path goes message, then domain, then institution; selecting that
                    // institution enables the release button.
                    GuiDriver.Tree(dir).SelectedNode = GuiDriver.Tree(dir).Nodes[0].Nodes[0].Nodes[0];
                    Assert.True(GuiDriver.Field<RibbonButton>(dir, "rbnBtnCompletion").Enabled);
                }, false);
            }
        }

        [Fact]
        public void ReleasingOpensTheCompletionPageWithItsLogin()
        {
            using (new DistributorStandIn())
            {
                SampleProgram.Start();
                // Saved(2) sends the message and asks its status. The default AHV message has one
                // domain with one institution, so Single yields its completion data.
                CompletionInfo completion = Saved(2).Domains.Single().Institutions.Single().Completion;
                // The expected page is the completion URL with the access key and password
                // appended as query parameters. ExpectBrowser must be set up before the click and
                // is checked after the window closes.
                string url = $"{completion.URL}&AccessKey={completion.AccessKey}&Password={completion.Password}";
                Func<bool> opened = GuiDriver.ExpectBrowser(url);
                GuiDriver.Start(dir =>
                {
                    GuiDriver.Tree(dir).SelectedNode = GuiDriver.Tree(dir).Nodes[0].Nodes[0].Nodes[0];
                    GuiDriver.AnswerMessageBox(DialogResult.OK);
                    GuiDriver.Click(dir, "rbnBtnCompletion");
                }, false);
                Assert.True(opened());
                // What the browser does with the page.
                Assert.Contains("released", new WebClient().DownloadString(url));
            }
        }

        [Fact]
        public void ResultsAreFetchedPerInstitutionPerDomainAndPerMessageAndShown()
        {
            using (new DistributorStandIn())
            {
                SampleProgram.Start();
                // Two messages are taken through release. The first has AHV entry/exit with
                // limited validity; the second has AHV, UVG and KTG. Domain<T> reads the first
                // tree node, which here holds the second message.
                Saved(3, f =>
                {
                    f.Do_AHV_EMA = true;
                    f.ValidFrom = new DateTime(2024, 3, 1);
                    f.MessageTo = new DateTime(2024, 9, 30);
                });
                Saved(3, f => f.Do_AHV = f.Do_UVG = f.Do_KTG = true);
                GuiDriver.Start(dir =>
                {
                    // Fetching the result on one institution completes only its AHV domain, and
                    // UVG stays at progress_2.
                    GuiDriver.Tree(dir).SelectedNode = Domain<AhvYearlyInstitution>(dir).Nodes[0];
                    GuiDriver.AnswerMessageBox(DialogResult.OK);
                    GuiDriver.Click(dir, "rbnBtnGetResult");
                    Assert.Equal("progress_full", Domain<AhvYearlyInstitution>(dir).ImageKey);
                    Assert.Equal("progress_2", Domain<UvgInstitution>(dir).ImageKey);

                    // Fetching on a domain node completes that domain, and KTG stays at
                    // progress_2.
                    GuiDriver.Tree(dir).SelectedNode = Domain<UvgInstitution>(dir);
                    GuiDriver.Click(dir, "rbnBtnGetResult");
                    Assert.Equal("progress_full", Domain<UvgInstitution>(dir).ImageKey);
                    Assert.Equal("progress_2", Domain<KtgInstitution>(dir).ImageKey);

                    // Per message for the AHV entry/exit message, whose PDF waits for all results.
                    GuiDriver.Tree(dir).SelectedNode = GuiDriver.Tree(dir).Nodes[1];
                    // The PDF button stays disabled for this message until its result is in.
                    Assert.False(GuiDriver.Field<RibbonButton>(dir, "rbnBtnCreatePdf").Enabled);
                    GuiDriver.Click(dir, "rbnBtnGetResult");
                    Assert.Equal("progress_full", GuiDriver.Tree(dir).Nodes[1].ImageKey);

                    // The grid shows the quittance of the selected institution.
                    GuiDriver.Tree(dir).SelectedNode = Domain<AhvYearlyInstitution>(dir).Nodes[0];
                    // The grid lists the selected institution's quittance, so some row's message
                    // cell must mention the AHV incomes.
                    var grid = GuiDriver.Field<DataGridView>(dir, "messagesGrid");
                    Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), row => $"{row.Cells["message"].Value}".Contains("AHV/AVS incomes"));
                }, false);
            }
        }

        [Fact]
        public void PdfsOfAMessageADomainAndAnInstitutionAreWrittenWhereTheUserSaysAndASchemaErrorIsShown()
        {
            // The trailing separator lets file names be appended directly to the folder path.
            string folder = Path.Combine(Path.GetTempPath(), "elm-pdf-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            SampleProgram.Start();
            // The message is only saved, not sent, with UVG and KTG added to AHV. Its file name is
            // kept so it can be altered later.
            string request = Saved(0, f => f.Do_UVG = f.Do_KTG = true).Filename;
            string errorText = null;
            GuiDriver.Start(dir =>
            {
                // The message PDF job asks for two save paths, answered in this order.
                GuiDriver.AnswerSaveFileDialog(folder + "message1.pdf", folder + "message2.pdf");
                GuiDriver.Click(dir, "rbnBtnCreatePdf");
                GuiDriver.Tree(dir).SelectedNode = Domain<UvgInstitution>(dir);
                GuiDriver.AnswerSaveFileDialog(folder + "domain.pdf");
                GuiDriver.Click(dir, "rbnBtnCreatePdf");
                GuiDriver.Tree(dir).SelectedNode = Domain<KtgInstitution>(dir).Nodes[0];
                GuiDriver.AnswerSaveFileDialog(folder + "institution.pdf");
                // The context menu item starts the same PDF job for the selected institution.
                GuiDriver.Field<ToolStripMenuItem>(dir, "toolStripMenuItem_PdfErstellen").PerformClick();

                // ValidatePretty reads the schema text beside the exe, here the test host.
                // Its entry for the unknown element has no description.
                string schemaText = Path.Combine(Application.StartupPath, "SalaryDeclaration.txt");
                // The schema text beside the test host is a copy of the shipped one with an
                // element entry for Hobby appended before the closing schema tag.
                File.WriteAllText(schemaText, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SalaryDeclaration.txt")).Replace("</xs:schema>", "<xs:element name=\"Hobby\" />\n</xs:schema>"));
                // An element the schema does not know.
                int end = File.ReadAllText(request).IndexOf("</Particulars>");
                // The element is inserted just before the closing Particulars tag, so it lands
                // inside the person's particulars.
                File.WriteAllText(request, File.ReadAllText(request).Insert(end, "<Hobby>Chess</Hobby>"));
                // The handler captures the error text from the validation form, checks the schema
                // lookup, and closes the form so the click returns.
                GuiDriver.Answer("ValidatePretty", form =>
                {
                    errorText = form.Controls.Find("richTextBox1", true)[0].Text;
                    // Selecting a name in the declaration shows its schema entry.
                    var declaration = (RichTextBox)form.Controls.Find("richTextBox2", true)[0];
                    // This selects the five characters of the first Hobby in the declaration text.
                    declaration.Select(declaration.Text.IndexOf("Hobby"), 5);
                    // The protected selection-change handler is called through reflection so the
                    // form reacts to the selection.
                    typeof(RichTextBox).GetMethod("OnSelectionChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(declaration, new object[] { EventArgs.Empty });
                    Assert.Contains("name=\"Hobby\"", declaration.Text);
                    form.Close();
                });
                // With the request altered, this click shows the validation form answered above.
                GuiDriver.Click(dir, "rbnBtnCreatePdf");
                // The schema text is deleted so later runs start from the shipped copy.
                File.Delete(schemaText);
            }, false);
            // Every written file must begin with the PDF header.
            Assert.All(new[] { "message1", "message2", "domain", "institution" }, name => Assert.StartsWith("%PDF", File.ReadAllText(folder + name + ".pdf")));
            Assert.Contains("Hobby", errorText);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsTestTheConnectionAndOkSavesThemAndTheTitleFollows()
        {
            using (new DistributorStandIn())
            {
                SampleProgram.Start();
                // The test server is offered in dev mode only.
                File.WriteAllText(SampleProgram.SettingsFolder + "devmode.cfg", "Flexmode");
                // The trailing slash is trimmed so the path compares equal to the value saved in
                // elm.cfg.
                string pdfFolder = Path.GetTempPath().TrimEnd('/');
                // Each AnswerMessageBox(results) appends the text of the next message box to this
                // list.
                var results = new System.Collections.Generic.List<string>();
                GuiDriver.Start(dir =>
                {
                    Assert.DoesNotContain("TESTSERVER", dir.Text);
                    GuiDriver.Answer("SettingsUi", form =>
                    {
                        ((CheckBox)form.Controls.Find("checkboxTestUrl", true)[0]).Checked = true;
                        GuiDriver.AnswerMessageBox(results);
                        GuiDriver.Click(form, "RbnBtnInstallCheck");
                        GuiDriver.AnswerMessageBox(results);
                        GuiDriver.Click(form, "RbnBtnConnectionTest");
                        ((CheckBox)form.Controls.Find("checkboxProxyServer", true)[0]).Checked = true;
                        form.Controls.Find("textboxProxyHostPort", true)[0].Text = "proxy.lindenhof.ch:8080";
                        // The folder browser appears as a DialogForm. Its owner field is the
                        // FolderBrowserDialog, whose path is set before its OK button is pressed.
                        GuiDriver.Answer("DialogForm", dialog =>
                        {
                            var folders = GuiDriver.Field<FolderBrowserDialog>(dialog, "owner");
                            folders.SelectedPath = pdfFolder;
                            GuiDriver.Field<Button>(folders, "okButton").PerformClick();
                        });
                        ((Button)form.Controls.Find("btChoosePdfPath", true)[0]).PerformClick();
                        // OK saves the settings, and the title then gains the test server suffix.
                        GuiDriver.Click(form, "RbnBtnOk");
                    });
                    GuiDriver.Click(dir, "rbnBtnSettings");
                    Assert.EndsWith(" - TESTSERVER", dir.Text);
                }, false);
                // The install check shows its heading followed by the time check line, while the
                // connection test shows only the time check line.
                Assert.Equal(new[] { MessageTexts.ResultCheckInterop + ":\n" + MessageTexts.TimeDifferenceOk + "\n", MessageTexts.TimeDifferenceOk + "\n" }, results);
                string[] cfg = File.ReadAllLines(SampleProgram.SettingsFolder + "elm.cfg");
                // ElmCfg constants are one-based line numbers, hence the minus one. The proxy flag
                // and the host:port sit on consecutive lines.
                Assert.Equal(new[] { "1", "proxy.lindenhof.ch:8080" }, cfg.Skip(ElmCfg.ProxyServer - 1).Take(2));
                Assert.Equal("1", cfg[ElmCfg.TestServer - 1]);
                Assert.Equal(pdfFolder, cfg[ElmCfg.ReportPath - 1]);
            }
        }

        [Fact]
        public void HelpOpensTheGermanHelpPageAndCloseKeepsTheWindowPlaceForTheNextStart()
        {
            // The expected help URL is registered before the window opens.
            Func<bool> opened = GuiDriver.ExpectBrowser("https://onlinehelp.example/start/de-ch/default.htm#cshid=703");
            GuiDriver.Start(dir =>
            {
                GuiDriver.Click(dir, "rbnBtnHelp");
                // The bounds set here are written to elm.cfg by the close job.
                dir.SetBounds(30, 40, 700, 500);
                GuiDriver.Click(dir, "rbnBtnClose");
                Assert.True(dir.IsDisposed);
            });
            Assert.True(opened());
            // The stored place ends with the left, top, width and height set above.
            Assert.Equal("0,30,40,700,500", File.ReadAllLines(SampleProgram.SettingsFolder + "elm.cfg")[ElmCfg.ELMFilter_WinPos - 1]);
            // A second start reads that line back and restores the same desktop bounds.
            GuiDriver.Start(dir => Assert.Equal(new System.Drawing.Rectangle(30, 40, 700, 500), dir.DesktopBounds), false);
        }

        /// <summary>
        /// Saves a yearly message of the sample company (AHV when no domains are given) and takes
        /// it through as many of send, status and release as the count says, without the window.
        /// </summary>
        private static IMessageInfos Saved(int steps, Action<FilterData> domains = null)
        {
            // WithGui is true only while saving; the later steps run with it false.
            Program.ELMMain.WithGui = true;
            string id = SampleProgram.SaveYearlyMessage(domains ?? (f => f.Do_AHV = true)).RequestID;
            // Without the window the transmitter logs what it would show.
            Program.ELMMain.WithGui = false;
            // Every step rereads the archive, so each one sees the state the previous step left.
            Func<IMessageInfos> read = () => Program.ELMMain.Admin.ReadArchivedMessages().Single(m => m.RequestID == id);
            if (steps > 0)
            {
                Program.ELMMain.Admin.SendMessage(read());
            }
            if (steps > 1)
            {
                Program.ELMMain.Admin.RequestMessageStatus(read());
            }
            if (steps > 2)
            {
                // Only the first institution of each domain is released.
                read().Domains.ToList().ForEach(domain => DistributorStandIn.Release(domain.Institutions.First().Completion));
            }
            return read();
        }

        /// <summary>The node of the first message's domain whose institutions are of type T.</summary>
        private static TreeNode Domain<T>(ELMDir dir) => GuiDriver.Tree(dir).Nodes[0].Nodes.Cast<TreeNode>().Single(node => ((Domain)node.Tag).Institutions.First() is T);
    }
}
