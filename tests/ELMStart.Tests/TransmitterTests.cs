/*
 * Runs a yearly AHV message through the administration calls as an unattended run would: send,
 * status, completion and result against DistributorStandIn, re-reading the archive after each step
 * because a message object does not follow later file changes. A second test points
 * ELM_DISTRIBUTOR_URL at a distributor that is already stopped and expects the message to stay
 * unsent.
 */
using System.IO;
using System.Linq;
using ELMStart.Model.Messages;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// Send, status, completion and result of a saved yearly message against the distributor
    /// stand-in (stubs/Distributor), reached through ELM_DISTRIBUTOR_URL.
    /// </summary>
    public class TransmitterTests
    {
        /// <summary>
        /// Runs before each test, so every test starts from a freshly reset settings folder.
        /// </summary>
        public TransmitterTests()
        {
            // As the unattended run: no message boxes, the persons named on the command line.
            var main = SampleProgram.Start();
            main.WithGui = false;
            main.ParamPersonList.AddRange(new[] { "1001", "1002", "1003", "1004" });
        }

        [Fact]
        public void AYearlyMessageGoesThroughSendStatusCompletionAndResult()
        {
            // Disposing stops the distributor at the end of the block.
            using (new DistributorStandIn())
            {
                IMessageInfos message = SampleProgram.SaveYearlyMessage(f => f.Do_AHV = true);
                Assert.Equal(Progress.Created, message.Progress);

                // SendMessage returns a value when the send went through; the unreachable case
                // below gets null.
                Assert.NotNull(Program.ELMMain.Admin.SendMessage(message));
                message = Program.ELMMain.Admin.ReadArchivedMessages().Single();
                Assert.Equal(Progress.Sent, message.Progress);

                Assert.True(Program.ELMMain.Admin.RequestMessageStatus(message).JobFinished);
                message = Program.ELMMain.Admin.ReadArchivedMessages().Single();
                Assert.Equal(Progress.Status, message.Progress);

                var institution = message.Domains.Single().Institutions.Single();
                // The distributor holds the result back until the completion is released, so this
                // must come before the result request.
                DistributorStandIn.Release(institution.Completion);
                Program.ELMMain.Admin.RequestMessageResult(message, institution);
                message = Program.ELMMain.Admin.ReadArchivedMessages().Single();
                Assert.Equal(Progress.Result, message.Progress);
                decimal total = message.Request.SalaryDeclaration.Company.SalaryTotals.AHVAVSTotals.Single().TotalAHVAVSIncomes;
                // The declared AHV income total, written with two decimals, must appear in the
                // result text.
                Assert.Contains(message.Domains.Single().Institutions.Single().ResultText(), line => line["message"].Contains(total.ToString("0.00")));
            }
        }

        [Fact]
        public void AnUnreachableDistributorLeavesTheMessageUnsent()
        {
            IMessageInfos message = SampleProgram.SaveYearlyMessage(f => f.Do_AHV = true);
            var stopped = new DistributorStandIn();
            stopped.Dispose();
            // The address of a distributor that has just been stopped, so nothing answers there.
            System.Environment.SetEnvironmentVariable("ELM_DISTRIBUTOR_URL", stopped.Url);

            Assert.Null(Program.ELMMain.Admin.SendMessage(message));
            // A failed send leaves the request file where it was.
            Assert.True(File.Exists(message.Filename));
            Assert.Equal(Progress.Created, Program.ELMMain.Admin.ReadArchivedMessages().Single().Progress);
            // Cleared so the variable does not carry over into later tests.
            System.Environment.SetEnvironmentVariable("ELM_DISTRIBUTOR_URL", null);
        }
    }
}
