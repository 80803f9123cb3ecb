using System;
using System.Xml.Serialization;

namespace ELMStart.ELM
{
    /// <summary>
    /// Body of the status call: the call's own request context and the job key of the reply to
    /// the declaration.
    /// </summary>
    [XmlRoot("GetStatusFromDeclareSalary", Namespace = SchemaNamespaces.ServiceTypes)]
    public class GetStatusFromDeclareSalaryRequest
    {
        public RequestContextType RequestContext { get; set; }

        public string JobKey { get; set; }
    }

    /// <summary>
    /// Body of the result call for one institution of a job.
    /// </summary>
    [XmlRoot("GetResultFromDeclareSalary", Namespace = SchemaNamespaces.ServiceTypes)]
    public class GetResultFromDeclareSalaryRequest
    {
        public RequestContextType RequestContext { get; set; }

        public string JobKey { get; set; }

        public string InstitutionIDRef { get; set; }
    }

    /// <summary>
    /// Connection test of the settings: the distributor echoes the umlaut string, sends its own,
    /// adds and subtracts the operands and gives its clock.
    /// </summary>
    [XmlRoot("CheckInteroperability", Namespace = SchemaNamespaces.ServiceTypes)]
    public class CheckInteroperabilityRequest
    {
        public const string Umlauts = "äöüÄÖÜàéèçâêîôû";

        public string MonitoringID { get; set; }

        public DateTime TimeStamp { get; set; }

        public string UmlautString { get; set; }

        public decimal FirstOperand { get; set; }

        public decimal SecondOperand { get; set; }
    }

    [XmlRoot("CheckInteroperabilityResponse", Namespace = SchemaNamespaces.ServiceTypes)]
    public class CheckInteroperabilityResponse
    {
        public DateTime TimeStamp { get; set; }

        public string ReceivedUmlautString { get; set; }

        public string UmlautString { get; set; }

        public decimal FirstOperand { get; set; }

        public decimal Addition { get; set; }

        public decimal Subtraction { get; set; }
    }
}
