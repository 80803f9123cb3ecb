// Stands in for XmlValidator of the Swissdec Viewgen renderer: checks the document against its schema.
using System.IO;
using System.Xml.Linq;

namespace Swissdec.Elm.Viewgen.Shared
{
    public static class XmlValidator
    {
        /// <summary>
        /// Throws XmlSchemaValidationException when the document does not match the schema. The
        /// position in the message counts in the indented text that ValidatePretty shows of the file.
        /// </summary>
        public static void ValidateDocument(ViewgenDocument document)
        {
            string text = XDocument.Parse(File.ReadAllText(document.GetFilename()), LoadOptions.PreserveWhitespace).ToString();
            DeclarationSchema.Validate(text);
        }
    }
}
