// Stands in for the schema check of the Swissdec libraries: the schema is the one XmlSchemaExporter
// gives for the program's own declaration classes, found at run time (this library cannot reference them).
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Swissdec.Elm
{
    internal static class DeclarationSchema
    {
        // The classes whose documents are checked: requests and the replies kept beside them.
        private static readonly string[] RootTypeNames =
        {
            "ELMStart.DeclareSalaryRequest", "ELMStart.GetResultFromDeclareSalaryResponse",
            "ELMStart.GetStatusFromDeclareSalaryResponse", "ELMStart.DeclareSalaryResponse"
        };

        // A signature added to a saved document is no part of the declaration classes.
        private static readonly XNamespace XmlDsig = "http://www.w3.org/2000/09/xmldsig#";

        private static readonly Lazy<XmlSchemaSet> Schemas = new Lazy<XmlSchemaSet>(ExportSchemas);

        /// <summary>
        /// Checks the first declaration or reply element of the XML text. Throws
        /// XmlSchemaValidationException whose third line reads "Position offset : element [: EmployeeNumber : number]",
        /// offset being the character index of the faulty element in the text.
        /// </summary>
        internal static void Validate(string text)
        {
            XDocument document = XDocument.Parse(text, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
            XmlSchemaSet schemas = Schemas.Value;
            XElement declaration = document.Root.DescendantsAndSelf().FirstOrDefault(e => schemas.GlobalElements.Contains(Name(e)));
            if (declaration == null)
            {
                throw Failure("The document holds no salary declaration element.", text, document.Root);
            }
            declaration.Descendants().Where(e => e.Name.Namespace == XmlDsig).Remove();
            declaration.Validate(schemas.GlobalElements[Name(declaration)], schemas, (sender, e) =>
            {
                if (e.Severity == XmlSeverityType.Error)
                {
                    throw Failure(e.Message, text, sender as XObject);
                }
            });
        }

        private static XmlQualifiedName Name(XElement element)
        {
            return new XmlQualifiedName(element.Name.LocalName, element.Name.NamespaceName);
        }

        private static XmlSchemaValidationException Failure(string message, string text, XObject node)
        {
            XElement element = node as XElement ?? node?.Parent;
            IXmlLineInfo info = node;
            int offset = 0;
            for (int line = 1; line < info.LineNumber; line++)
            {
                offset = text.IndexOf('\n', offset) + 1;
            }
            offset += Math.Max(info.LinePosition - 1, 0);

            string where = string.Format("Position {0} : {1}", offset, element?.Name.LocalName);
            XElement person = element?.AncestorsAndSelf().FirstOrDefault(e => e.Name.LocalName == "Person");
            XElement employeeNumber = person?.Descendants().FirstOrDefault(e => e.Name.LocalName == "EmployeeNumber");
            if (employeeNumber != null)
            {
                where += " : EmployeeNumber : " + employeeNumber.Value;
            }
            return new XmlSchemaValidationException(string.Format("Schema validation failed (line {0}, position {1}).\n{2}\n{3}",
                info.LineNumber, info.LinePosition, message, where), null, info.LineNumber, info.LinePosition);
        }

        private static XmlSchemaSet ExportSchemas()
        {
            XmlSchemas exported = new XmlSchemas();
            XmlSchemaExporter exporter = new XmlSchemaExporter(exported);
            XmlReflectionImporter importer = new XmlReflectionImporter();
            foreach (string typeName in RootTypeNames)
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                    ?? Type.GetType(typeName + ", ELMStart");
                if (type != null)
                {
                    exporter.ExportTypeMapping(importer.ImportTypeMapping(type));
                }
            }
            XmlSchemaSet schemas = new XmlSchemaSet();
            foreach (XmlSchema schema in exported)
            {
                schemas.Add(schema);
            }
            schemas.Compile();
            if (schemas.GlobalElements.Count == 0)
            {
                throw new InvalidOperationException("The salary declaration classes were not found.");
            }
            return schemas;
        }
    }
}
