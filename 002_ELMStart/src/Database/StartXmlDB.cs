using System;
using System.Data;
using System.IO;

namespace ELMStart.Database
{
    /// <summary>
    /// The payroll data as an XML data set: Payroll.xml in the settings folder, read into the
    /// typed schema Payroll.xsd that ships beside the program.
    /// </summary>
    public class StartXmlDB : IDataAccess
    {
        private const string dataFileName = "Payroll.xml";
        private const string schemaFileName = "Payroll.xsd";
        private DataSet data;

        /// <summary>
        /// appDataPath must end with a directory separator, because the file name is appended
        /// directly. Without the data file there is nothing to declare, so a missing file throws
        /// FileNotFoundException with its path. Values that do not fit the schema (a missing
        /// required column, a wrong type) throw as well.
        /// </summary>
        public void Init(string appDataPath)
        {
            string fileName = appDataPath + dataFileName;
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("The payroll data file was not found: " + fileName, fileName);
            }

            this.data = new DataSet();
            this.data.ReadXmlSchema(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schemaFileName));
            this.data.ReadXml(fileName, XmlReadMode.IgnoreSchema);
        }

        public DataTable Tbl(string name)
        {
            return this.data.Tables[name];
        }
    }
}
