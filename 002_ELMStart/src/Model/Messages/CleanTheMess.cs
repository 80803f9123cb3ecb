/*
 * Removes leftover files that do not belong to the current company, and Cleanup runs its steps in
 * a fixed order. It reads the company name from the first Prm row, then reads each report's
 * request context to sort reports into kept request IDs or files to delete. It then lists the
 * response XML files and drops those matching a kept ID. The remaining responses, the request
 * *.log files and ELM_TreeView.xml are queued, and every queued file is deleted with errors
 * ignored.
 */
using ELMStart.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace ELMStart.Model.Messages
{
    public class CleanTheMess
    {
        private IEnumerable<string> reports;
        private List<string> responseFiles;
        private List<string> requestIds;
        private List<string> filesToDelete;
        private string companyName;

        /// <summary>
        /// The report paths are only stored here and are enumerated when Cleanup runs.
        /// </summary>
        public CleanTheMess(IEnumerable<string> reportList)
        {
            this.reports = reportList;
            this.responseFiles = new List<string>();
            this.requestIds = new List<string>();
            this.filesToDelete = new List<string>();
        }

        public void Cleanup()
        {
            FindCompanyname();
            FilterRequestIdsForCompany();

            responseFiles.AddRange(Directory.GetFiles(Program.ELMMain.Transm.ResponseXmlPath, "*.xml", SearchOption.TopDirectoryOnly));
            CollectFilenamesToDelete();

            DeleteFiles();
        }

        private void FindCompanyname()
        {
            var q = from DataRow parameter
                    in Program.ELMMain.DB.Tbl("Prm").AsEnumerable()
                    select parameter;

            // Only the first row is read, and the name is trimmed before it is compared with each
            // report's company name.
            companyName = q.First().Field<string>("Name").Trim();
        }

        private void FilterRequestIdsForCompany()
        {
            foreach (var report in reports)
            {
                var context = GetContextTag(report);
                string reportCompanyName = context?.CompanyName.HRRCName;
                // A report without a readable context gives a null name, which never equals the
                // trimmed company name, so that report is queued for deletion.
                if (companyName == reportCompanyName)
                {
                    requestIds.Add(context.RequestID);
                }
                else
                {
                    // delete the files of the other companies
                    filesToDelete.Add(report);
                }
            }
        }

        private void CollectFilenamesToDelete()
        {
			// *.log in the request xml directory
			var logFiles = Directory.GetFiles(Program.ELMMain.Transm.RequestXmlPath, "*.log", SearchOption.TopDirectoryOnly);
            filesToDelete.AddRange(logFiles);

            // A response is kept when its path contains any kept request ID as a substring;
            // everything left in the list is deleted.
            responseFiles.RemoveAll(file =>
            {
                foreach (string requestId in requestIds)
                {
                    if (file.Contains(requestId)) return true;
                }
                return false;
            });
            filesToDelete.AddRange(responseFiles.ToArray());

			string elmTreeView = Directory.GetFiles(Program.ELMMain.ApplicationDataPath, "ELM_TreeView.xml", SearchOption.TopDirectoryOnly).FirstOrDefault();
			if (!String.IsNullOrEmpty(elmTreeView))
			{
				filesToDelete.Add(elmTreeView);
			}
		}

        /// <summary>
        /// Finds the first element, anywhere in the file, that carries the name and namespace from
        /// RequestContextType's XmlRoot attribute, and deserializes only that fragment. Returns
        /// null when the type does not carry exactly one such attribute or no element matches. A
        /// load or deserialize exception is not caught here.
        /// </summary>
        private RequestContextType GetContextTag(string fileName)
        {
            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();

            xDoc.Load(fileName);

            object[] rootAttributes = typeof(RequestContextType).GetCustomAttributes(typeof(System.Xml.Serialization.XmlRootAttribute), true);

            RequestContextType result;
            if (rootAttributes.Length == 1)
            {
                System.Xml.Serialization.XmlRootAttribute att = (System.Xml.Serialization.XmlRootAttribute)rootAttributes[0];
                System.Xml.XmlNodeList list = xDoc.GetElementsByTagName(att.ElementName, att.Namespace);
                if (list.Count == 0) return null;
                using (System.IO.StringReader xmlSR = new StringReader(list[0].OuterXml))
                {
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(RequestContextType));
                    result = (RequestContextType)ser.Deserialize(xmlSR);
                }
            }
            else
            {
                return null;
            }

            return result;
        }

        private void DeleteFiles()
        {
            foreach (var fileToDelete in filesToDelete)
            {
                FileInfo fileInfo = new FileInfo(fileToDelete);

                try
                {
                    fileInfo.Delete();
                }
                catch (Exception)
                {
                    // ignore any problems
                    // (e.g. if the file is locked, has a r/o attribute set or the file just doesn't exist)
                }
            }
        }
    }
}
