// Stands in for ElmValidator of the Swissdec transmitter library: checks a declaration against its schema.
using System.Xml;
using System.Xml.Schema;

namespace Swissdec.Elm.Transmitter
{
    public static class ElmValidator
    {
        /// <summary>
        /// Throws XmlSchemaValidationException when the document does not match the schema.
        /// </summary>
        public static void Validate(XmlDocument document)
        {
            DeclarationSchema.Validate(document.OuterXml);
        }
    }
}
