/*
 * Reads, sends and queries salary declaration XML messages through the transmitter at
 * Program.ELMMain.Transm, which holds the request and response folders and the current file name.
 * ReadArchivedMessages lists the request folder, runs a cleanup over it, and yields the messages
 * that can be deserialized. The send, status and result methods each set the transmitter's file
 * name from the message before calling it, so they rely on that shared state being set first.
 */
using ELMStart.Model.Messages;
using ELMStart.Model.Messages.Institutions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;

namespace ELMStart
{
    public class ElmAdministration
    {

        /// <summary>
        /// Being an iterator, this lists no files and runs no cleanup until the caller starts
        /// enumerating.
        /// </summary>
        public IEnumerable<IMessageInfos> ReadArchivedMessages()
        {
            // The list is taken before cleanup, which is why the loop below checks that each file
            // still exists.
            var files = Directory.GetFiles(Program.ELMMain.Transm.RequestXmlPath, "*.xml", System.IO.SearchOption.TopDirectoryOnly);

            var cleanUp = new CleanTheMess(files);
            cleanUp.Cleanup();

            // The files of other companies that the cleanup removed are not read.
            foreach (string file in files.Where(File.Exists))
            {
                var deserializer = new MessageDeserializer(file);
                IMessageInfos messageInfo = null;
                try
                {
                    messageInfo = deserializer.CreateFromFile();
                }
                catch (XmlSchemaValidationException ex)
                {
                    // A file that fails schema validation is shown to the user, then deleted; a
                    // failed delete is ignored and the loop moves on.
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Validierungsfehler",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Hand);
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                    continue;
                }
                // A null result is skipped rather than yielded.
                if (messageInfo != null)
                    yield return messageInfo;
            }
        }

        public DeclareSalaryResponse SendMessage(IMessageInfos message)
        {
            Program.ELMMain.Transm.SetUserInputReqResFileName(message.Filename);
            var req = message.Request.RequestContext.RequestID;
            var response = Program.ELMMain.Transm.SendSalaryDeclaration(Program.ELMMain.Transm.RequestFilename);
            if (response != null)
            {
                // The file is removed only when a response came back; with a null response it
                // stays and is read again next time.
                File.Delete(message.Filename);
            }
            return response;
        }

        public GetStatusFromDeclareSalaryResponse RequestMessageStatus(IMessageInfos message)
        {
            Program.ELMMain.Transm.SetUserInputReqResFileName(message.Filename);
            Program.ELMMain.Transm.ChangeRequestResponseFileName(Program.ELMMain.Transm.RequestFilename, "2");
            // The ID taken from message.RequestID is written back into the request context after
            // the call.
            var req = message.RequestID;
            var resp = Program.ELMMain.Transm.ReceiveSalaryDeclarationState(message.Request, message.JobKey);
            message.Request.RequestContext.RequestID = req;
            return resp;
        }

        public SalaryResultType RequestMessageResult(IMessageInfos message, dynamic institution)
        {
            Program.ELMMain.Transm.SetUserInputReqResFileName(message.Filename);
            Program.ELMMain.Transm.ChangeRequestResponseFileName(Program.ELMMain.Transm.RequestFilename, "3");
            var req = message.Request.RequestContext.RequestID;

            SalaryResultType resp = Program.ELMMain.Transm.ReceiveSalaryDeclarationResult(message.Request, institution);

            message.Request.RequestContext.RequestID = req;

            return resp;
        }

        public void MessageCompletion(IInstitution institution)
        {
            // Logs in with the institution's completion URL, access key and password.
            Program.ELMMain.Transm.Login_WebCompletionAufrufen(
                institution.Completion.URL,
                institution.Completion.AccessKey,
                institution.Completion.Password
            );
        }

        internal void DeleteFiles(string requestID)
        {
            // The pattern matches the ID anywhere in the name, so ID "12" also removes a file such
            // as "a123.xml".
            var requestFiles = Directory.GetFiles(Program.ELMMain.Transm.RequestXmlPath, "*" + requestID + "*.xml");

            foreach (var file in requestFiles)
                File.Delete(file);

            var responseFiles = Directory.GetFiles(Program.ELMMain.Transm.ResponseXmlPath, "*" + requestID + "*.xml");

            foreach (var file in responseFiles)
                File.Delete(file);
        }
    }
}
