// Stands in for ViewgenDocument of the Swissdec Viewgen renderer: a loaded declaration or reply file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Swissdec.Elm.Viewgen.Shared
{
    public class ViewgenDocument
    {
        private readonly string filename;

        public ViewgenDocument(string filename)
        {
            this.filename = filename;
            using (FileStream stream = File.OpenRead(filename))
            {
                Document.Load(stream);
            }
        }

        internal XmlDocument Document { get; } = new XmlDocument();

        public string GetFilename()
        {
            return filename;
        }

        /// <summary>
        /// The persons of the declaration in document order (Person elements with Particulars/EmployeeNumber).
        /// </summary>
        public XmlNodeList GetPersons()
        {
            return Document.SelectNodes("//*[local-name()='Person'][*[local-name()='Particulars']/*[local-name()='EmployeeNumber']]");
        }

        /// <summary>
        /// All elements below the scope of that local name (hyphens not counted: "AHVAVSTotals" finds
        /// "AHV-AVS-Totals" too), in document order.
        /// </summary>
        internal IEnumerable<XmlElement> Elements(string localName, XmlNode scope = null)
        {
            return (scope ?? Document).SelectNodes(".//*[translate(local-name(),'-','')='" + localName + "']").Cast<XmlElement>();
        }

        internal XmlElement Element(string localName, XmlNode scope = null)
        {
            return Elements(localName, scope).FirstOrDefault();
        }

        internal string Value(string localName, XmlNode scope = null)
        {
            return Element(localName, scope)?.InnerText;
        }
    }
}
