/*
 * Defines the objects that XmlSerializer writes as a DeclareSalary request. DeclareSalaryRequest
 * bundles the service-side RequestContextType, JobType and SubstitutionType with a
 * SalaryDeclarationType in the declaration namespace, which nests company, staff, institutions,
 * totals and counters down to each person's salaries per institution kind. SchemaNamespaces
 * supplies the namespace strings for this file and for the reply types. Types derived from
 * NotifyingType raise PropertyChanged from their setters so a subscriber can set the matching
 * Specified flag, while StatisticSalaryType.Education sets its own flag. Choice elements use an
 * object Item, with an ItemElementName enum where element types repeat.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ELMStart
{
    // Request side of the 20130514 salary declaration: DeclareSalary with its request context,
    // job, substitution and the salary declaration itself, and every type below them.
    // Optional values are written only when their XSpecified flag is set.

    internal static class SchemaNamespaces
    {
        /// <summary>
        /// Every XmlType and XmlRoot here and in the reply types names one of these. An element
        /// takes its declaring type's namespace unless its XmlElement names another, as
        /// DeclareSalaryRequest.SalaryDeclaration does.
        /// </summary>
        public const string Declaration = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclaration";
        public const string ServiceTypes = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclarationServiceTypes";
        public const string Container = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclarationContainer";
    }

    /// <summary>
    /// Base of the declaration types whose setters report each assignment, so that a listener can
    /// set the matching Specified flag. The event is raised on every assignment, equal or not.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public abstract class NotifyingType : INotifyPropertyChanged
    {
        /// <summary>
        /// Set raises this after storing the field. None of these types subscribes to it, so a
        /// Specified flag changes only if outside code handles the event or sets the flag directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling property's name. For example, assigning
        /// AdditionalParticularsType.Denomination raises PropertyChanged with "Denomination", which
        /// a subscriber can map to DenominationSpecified.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // The field is written before the event fires, so a handler that reads the property
            // sees the new value.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    // Service part of the request

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    [XmlRoot(ElementName = "DeclareSalary", Namespace = SchemaNamespaces.ServiceTypes)]
    public class DeclareSalaryRequest
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the object when
        /// reading.
        /// </summary>
        public DeclareSalaryRequest()
        {
        }

        /// <summary>
        /// Stores the four parts as given, with no checks. A part left null is not written, since
        /// none of these elements is marked nullable.
        /// </summary>
        public DeclareSalaryRequest(RequestContextType requestContext, JobType job, SubstitutionType substitution, SalaryDeclarationType salaryDeclaration)
        {
            RequestContext = requestContext;
            Job = job;
            Substitution = substitution;
            SalaryDeclaration = salaryDeclaration;
        }

        public RequestContextType RequestContext { get; set; }
        public JobType Job { get; set; }
        public SubstitutionType Substitution { get; set; }
        /// <summary>
        /// SalaryDeclaration is placed in the declaration namespace while its siblings stay in the
        /// service namespace, so the declaration body keeps its own namespace inside the service
        /// request.
        /// </summary>
        [XmlElement(Namespace = SchemaNamespaces.Declaration)] public SalaryDeclarationType SalaryDeclaration { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    [XmlRoot(ElementName = "RequestContext", Namespace = SchemaNamespaces.ServiceTypes)]
    public class RequestContextType
    {
        public UserAgentType UserAgent { get; set; }
        public CompanyNameType CompanyName { get; set; }
        /// <summary>
        /// No DataType is given, so this is written as a full date-time including the time of day,
        /// not as a date only.
        /// </summary>
        public DateTime TransmissionDate { get; set; }
        public string RequestID { get; set; }
        /// <summary>
        /// A value type without a Specified flag is always written, so an unset LanguageCode goes
        /// out as de (0).
        /// </summary>
        public LanguageCodeType LanguageCode { get; set; }
        /// <summary>
        /// TestCase is a presence flag: any non-null EmptyType writes an empty TestCase element,
        /// and null leaves it out.
        /// </summary>
        public EmptyType TestCase { get; set; }
        public string MonitoringID { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UserAgentType
    {
        public string Producer { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Decimals go through XmlConvert, so the separator is a dot whatever the current culture;
        /// for example, 4.0 is written as "4.0".
        /// </summary>
        public decimal ELMSalaryStandardVersion { get; set; }
        public string Certificate { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    [XmlRoot(ElementName = "Job", Namespace = SchemaNamespaces.ServiceTypes)]
    public class JobType
    {
        public AddresseeType Addressees { get; set; }
        public UserNotificationType EndUserNotification { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AddresseeType
    {
        /// <summary>
        /// Each array holds one entry per addressed institution, named through institutionIDRef.
        /// Tax and Statistic have no institutions of their own and take a single ControlsType.
        /// </summary>
        [XmlElement("AHVAVS")] public ControlsMultiType[] AHVAVS { get; set; }
        [XmlElement("FAKCAF")] public ControlsMultiType[] FAKCAF { get; set; }
        [XmlElement("UVGLAA")] public ControlsMultiType[] UVGLAA { get; set; }
        [XmlElement("UVGZLAAC")] public ControlsMultiType[] UVGZLAAC { get; set; }
        [XmlElement("KTGAMC")] public ControlsMultiType[] KTGAMC { get; set; }
        [XmlElement("TaxAtSource")] public ControlsMultiType[] TaxAtSource { get; set; }
        public ControlsType Tax { get; set; }
        public ControlsType Statistic { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class ControlsType
    {
        /// <summary>
        /// A plain bool that is always written, false when unset.
        /// </summary>
        public bool ProcessByDistributor { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class ControlsMultiType : ControlsType
    {
        /// <summary>
        /// Only the multi-institution kinds carry this attribute. ControlsMultiType adds it to
        /// ControlsType, so Tax and Statistic stay without one.
        /// </summary>
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UserNotificationType
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    [XmlRoot(ElementName = "Substitution", Namespace = SchemaNamespaces.ServiceTypes)]
    public class SubstitutionType
    {
        /// <summary>
        /// If the SubstitutionType exists but this string is null, an empty Substitution element is
        /// written.
        /// </summary>
        public string PredecessorDeclarationIDWithAcceptedState { get; set; }
    }

    /// <summary>
    /// Empty element of the service namespace (test case, processing state).
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class EmptyType
    {
    }

    // Declaration

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    [XmlRoot(ElementName = "SalaryDeclaration", Namespace = SchemaNamespaces.Declaration)]
    public class SalaryDeclarationType
    {
        public CompanyType Company { get; set; }
        public GeneralSalaryDeclarationDescriptionType GeneralSalaryDeclarationDescription { get; set; }
        /// <summary>
        /// Written as an attribute of SalaryDeclaration. It has no flag, so an unset version is
        /// written as 0.
        /// </summary>
        [XmlAttribute] public decimal schemaVersion { get; set; }
    }

    /// <summary>
    /// Empty element of the declaration namespace (a flag that holds by its presence).
    /// </summary>
    [XmlType("EmptyType", Namespace = SchemaNamespaces.Declaration)]
    public class EmptyType1
    {
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class GeneralSalaryDeclarationDescriptionType
    {
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// The gYear DataType only labels the schema type. The string is written exactly as held,
        /// so it must already be a bare year.
        /// </summary>
        [XmlElement(DataType = "gYear")] public string AccountingPeriod { get; set; }
        public ContactPersonType ContactPerson { get; set; }
        /// <summary>
        /// Comments repeat directly under the description with no wrapper; a null or empty array
        /// writes none.
        /// </summary>
        [XmlElement("Comment")] public NotificationType[] Comment { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class ContactPersonType
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class NotificationType
    {
        public QualityLevelType QualityLevel { get; set; }
        public string DescriptionCode { get; set; }
        public string Description { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum QualityLevelType
    {
        /// <summary>
        /// Undefined is 0, so a notification whose level was never set is written as Undefined.
        /// </summary>
        Undefined,
        Info,
        Warning,
        Error,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class CompanyType
    {
        public CompanyDescriptionType CompanyDescription { get; set; }
        /// <summary>
        /// XmlArray wraps the people in one Staff element with a Person child each; a null array
        /// leaves Staff out.
        /// </summary>
        [XmlArray("Staff"), XmlArrayItem("Person", IsNullable = false)] public PersonType[] Staff { get; set; }
        /// <summary>
        /// The institutionID attributes held here are the values named by the institutionIDRef
        /// attributes on totals, salaries and addressees.
        /// </summary>
        public CustomerIdentificationType Institutions { get; set; }
        public SalaryTotalsType SalaryTotals { get; set; }
        /// <summary>
        /// Each counter in SalaryCounters can be left out on its own through its Specified flag.
        /// </summary>
        public SalaryCountersType SalaryCounters { get; set; }
        public StatisticType Statistic { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class CompanyDescriptionType
    {
        public CompanyNameType Name { get; set; }
        public AddressType Address { get; set; }
        public string UIDEHRA { get; set; }
        public string UIDBFS { get; set; }
        /// <summary>
        /// Workplaces repeat without a wrapper. Their workplaceID values are what
        /// StatisticSalaryType, TaxAtSourceCurrentType and TaxAtSourceRecapitulationType refer to.
        /// </summary>
        [XmlElement("Workplace")] public WorkplaceType[] Workplace { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class CompanyNameType
    {
        public string HRRCName { get; set; }
        /// <summary>
        /// Any number of ComplementaryLine elements follow HRRCName, with no wrapper.
        /// </summary>
        [XmlElement("ComplementaryLine")] public string[] ComplementaryLine { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class AddressType
    {
        /// <summary>
        /// String members left null are not written, so only the lines that are set appear.
        /// </summary>
        public string ComplementaryLine { get; set; }
        public string Street { get; set; }
        public string Locality { get; set; }
        public string ZIPCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class AddressExtensionType : AddressType
    {
        /// <summary>
        /// These fields are written after the inherited address lines. Canton and MunicipalityID
        /// are value types, each written only when its flag is true, so an address without them
        /// writes no AG and no 0.
        /// </summary>
        public CantonAddressType Canton { get; set; }
        [XmlIgnore] public bool CantonSpecified { get; set; }
        public int MunicipalityID { get; set; }
        [XmlIgnore] public bool MunicipalityIDSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class WorkplaceType
    {
        public string BURREENumber { get; set; }
        public AddressExtensionType AddressExtended { get; set; }
        public CompanyWorkingTimeType CompanyWorkingTime { get; set; }
        [XmlAttribute] public string workplaceID { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class CompanyWorkingTimeType
    {
        /// <summary>
        /// The only possible element is WeeklyHoursAndLessons, so Item is typed rather than object
        /// despite its name.
        /// </summary>
        [XmlElement("WeeklyHoursAndLessons")] public WeeklyHoursAndLessonsType Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class WeeklyHoursAndLessonsType
    {
        public decimal WeeklyHours { get; set; }
        /// <summary>
        /// WeeklyHours is always written, while WeeklyLessons is a string and is left out when
        /// null.
        /// </summary>
        public string WeeklyLessons { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class StatisticType
    {
        /// <summary>
        /// An enum without a flag is always written, so an unset agreement goes out as
        /// individualContract (0).
        /// </summary>
        public PayAgreementType PayAgreement { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum PayAgreementType
    {
        individualContract,
        collectiveLaborContract,
        publicLawContract,
        noContract,
    }

    // Institutions (customer identifications)

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class CustomerIdentificationType
    {
        /// <summary>
        /// Each institution kind repeats without a wrapper. UVGLAA, UVGZLAAC and KTGAMC share one
        /// identification type.
        /// </summary>
        [XmlElement("AHVAVS")] public AHVAVSCustomerIdentificationType[] AHVAVS { get; set; }
        [XmlElement("FAKCAF")] public FAKCAFCustomerIdentificationType[] FAKCAF { get; set; }
        [XmlElement("UVGLAA")] public GenericCustomerIdentificationMultiType[] UVGLAA { get; set; }
        [XmlElement("UVGZLAAC")] public GenericCustomerIdentificationMultiType[] UVGZLAAC { get; set; }
        [XmlElement("KTGAMC")] public GenericCustomerIdentificationMultiType[] KTGAMC { get; set; }
        [XmlElement("TaxAtSource")] public TaxAtSourceCustomerIdentificationType[] TaxAtSource { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class AHVAVSCustomerIdentificationType
    {
        public string AKCCBranchNumber { get; set; }
        public string AKCCCustomerNumber { get; set; }
        public string AKCCSubNumber { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Written as an attribute; this is the value other parts of the declaration refer to.
        /// </summary>
        [XmlAttribute] public string institutionID { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class FAKCAFCustomerIdentificationType
    {
        public string FAKCAFBranchNumber { get; set; }
        public string FAKCAFCustomerNumber { get; set; }
        public string FAKCAFSubNumber { get; set; }
        public string Comment { get; set; }
        [XmlAttribute] public string institutionID { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class GenericCustomerIdentificationMultiType
    {
        public string InsuranceID { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string CustomerIdentity { get; set; }
        public string ContractIdentity { get; set; }
        [XmlAttribute] public string institutionID { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceCustomerIdentificationType
    {
        /// <summary>
        /// CantonID has no Specified flag, so it is always written, as AG when unset.
        /// </summary>
        public CantonAddressType CantonID { get; set; }
        public string CustomerIdentity { get; set; }
        public string PayrollUnit { get; set; }
        [XmlAttribute] public string institutionID { get; set; }
    }

    // Totals and counters

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class SalaryTotalsType
    {
        /// <summary>
        /// Holds one totals entry per institution of the kind, each naming its institution through
        /// institutionIDRef.
        /// </summary>
        [XmlElement("AHVAVSTotals")] public AHVAVSTotalsType[] AHVAVSTotals { get; set; }
        [XmlElement("FAKCAFTotals")] public FAKCAFTotalsType[] FAKCAFTotals { get; set; }
        [XmlElement("UVGLAATotals")] public UVGLAATotalsType[] UVGLAATotals { get; set; }
        [XmlElement("UVGZLAACTotals")] public UVGZLAACTotalsType[] UVGZLAACTotals { get; set; }
        [XmlElement("KTGAMCTotals")] public KTGAMCTotalsType[] KTGAMCTotals { get; set; }
        [XmlElement("TaxAtSourceTotals")] public TaxAtSourceTotalsType[] TaxAtSourceTotals { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class AHVAVSTotalsType
    {
        /// <summary>
        /// All five sums are value types without flags, so each is written even when zero.
        /// </summary>
        public decimal TotalAHVAVSIncomes { get; set; }
        public decimal TotalAHVAVSOpen { get; set; }
        public decimal TotalALVACIncomes { get; set; }
        public decimal TotalALVACOpen { get; set; }
        public decimal TotalALVZACSIncomes { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class FAKCAFTotalsType
    {
        /// <summary>
        /// The per-canton lines repeat without a wrapper; the same type appears in the FAKCAF
        /// result of the reply.
        /// </summary>
        [XmlElement("TotalFAKCAFPerCanton")] public TotalFAKCAFPerCantonType[] TotalFAKCAFPerCanton { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TotalFAKCAFPerCantonType
    {
        public CantonAndEXType Canton { get; set; }
        public decimal TotalFAKCAFContributorySalary { get; set; }
        public decimal TotalFAKCAFFamilyIncomeSupplement { get; set; }
        /// <summary>
        /// The supplement is written only when this flag is set. A zero supplement with the flag
        /// true is written as 0; with the flag false, nothing is written.
        /// </summary>
        [XmlIgnore] public bool TotalFAKCAFFamilyIncomeSupplementSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class UVGLAATotalsType
    {
        [XmlElement("UVGLAABranchTotals")] public UVGLAABranchTotalType[] UVGLAABranchTotals { get; set; }
        /// <summary>
        /// The master total and both person counts are always written, 0 when unset.
        /// </summary>
        public decimal UVGLAAMasterTotal { get; set; }
        public int NumberOfMalePersons { get; set; }
        public int NumberOfFemalePersons { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class UVGZLAACTotalsType
    {
        [XmlElement("UVGZLAACCategoryTotals")] public GenericCategoryTotalType[] UVGZLAACCategoryTotals { get; set; }
        public decimal UVGZLAACMasterTotal { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class KTGAMCTotalsType
    {
        [XmlElement("KTGAMCCategoryTotals")] public GenericCategoryTotalType[] KTGAMCCategoryTotals { get; set; }
        public decimal KTGAMCMasterTotal { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class GenericCategoryTotalType
    {
        /// <summary>
        /// CategoryCode is text, and both totals are always written.
        /// </summary>
        public string CategoryCode { get; set; }
        public decimal MaleTotal { get; set; }
        public decimal FemaleTotal { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceTotalsType
    {
        /// <summary>
        /// Written in order: TotalMonth, any CorrectionMonth lines, then TotalYear, whose Period
        /// carries date-only bounds.
        /// </summary>
        public TaxAtSourceTotalsMonthType TotalMonth { get; set; }
        [XmlElement("CorrectionMonth")] public TaxAtSourceTotalsCorrectionMonthType[] CorrectionMonth { get; set; }
        public TaxAtSourceTotalsPeriodType TotalYear { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceTotalsMonthType
    {
        /// <summary>
        /// Held as a string with the gYearMonth schema type and written exactly as held, so it must
        /// already be year and month: four digits, a hyphen, two digits.
        /// </summary>
        [XmlElement(DataType = "gYearMonth")] public string CurrentMonth { get; set; }
        public decimal TotalTaxableEarning { get; set; }
        public decimal TotalTaxAtSource { get; set; }
        public decimal TotalCommission { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceTotalsCorrectionMonthType
    {
        [XmlElement(DataType = "gYearMonth")] public string Month { get; set; }
        public decimal TotalTaxableEarning { get; set; }
        public decimal TotalTaxAtSource { get; set; }
        public decimal TotalCommission { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceTotalsPeriodType
    {
        public TimePeriodType Period { get; set; }
        public decimal TotalTaxableEarning { get; set; }
        public decimal TotalTaxAtSource { get; set; }
        public decimal TotalCommission { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class SalaryCountersType
    {
        /// <summary>
        /// Each counter pairs with a Specified flag. With the flag false the count is left out;
        /// with it true, a count of 0 is written as 0.
        /// </summary>
        public uint NumberOfAHVAVSSalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfAHVAVSSalaryTagsSpecified { get; set; }
        public uint NumberOfFAKCAFSalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfFAKCAFSalaryTagsSpecified { get; set; }
        public uint NumberOfUVGLAASalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfUVGLAASalaryTagsSpecified { get; set; }
        public uint NumberOfUVGZLAACSalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfUVGZLAACSalaryTagsSpecified { get; set; }
        public uint NumberOfKTGAMCSalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfKTGAMCSalaryTagsSpecified { get; set; }
        public uint NumberOfTaxAtSourceSalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfTaxAtSourceSalaryTagsSpecified { get; set; }
        public uint NumberOfTaxSalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfTaxSalaryTagsSpecified { get; set; }
        public uint NumberOfTaxAnnuityTags { get; set; }
        [XmlIgnore] public bool NumberOfTaxAnnuityTagsSpecified { get; set; }
        public uint NumberOfStatisticSalaryTags { get; set; }
        [XmlIgnore] public bool NumberOfStatisticSalaryTagsSpecified { get; set; }
    }

    // Person

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class PersonType
    {
        public ParticularsType Particulars { get; set; }
        public WorkType Work { get; set; }
        /// <summary>
        /// Each salary kind has its own wrapper element with one child per salary. A null array
        /// omits the wrapper, while an empty array writes an empty wrapper.
        /// </summary>
        [XmlArray("AHVAVSSalaries"), XmlArrayItem("AHVAVSSalary", IsNullable = false)] public AHVAVSSalaryType[] AHVAVSSalaries { get; set; }
        [XmlArray("FAKCAFSalaries"), XmlArrayItem("FAKCAFSalary", IsNullable = false)] public FAKCAFSalaryType[] FAKCAFSalaries { get; set; }
        [XmlArray("UVGLAASalaries"), XmlArrayItem("UVGLAASalary", IsNullable = false)] public UVGLAASalaryType[] UVGLAASalaries { get; set; }
        [XmlArray("UVGZLAACSalaries"), XmlArrayItem("UVGZLAACSalary", IsNullable = false)] public UVGZLAACSalaryType[] UVGZLAACSalaries { get; set; }
        [XmlArray("KTGAMCSalaries"), XmlArrayItem("KTGAMCSalary", IsNullable = false)] public KTGAMCSalaryType[] KTGAMCSalaries { get; set; }
        [XmlArray("TaxAtSourceSalaries"), XmlArrayItem("TaxAtSourceSalary", IsNullable = false)] public TaxAtSourceSalaryType[] TaxAtSourceSalaries { get; set; }
        /// <summary>
        /// TaxSalaries is a class rather than an XmlArray because it holds two element lists,
        /// TaxSalary and TaxAnnuity.
        /// </summary>
        public TaxSalariesType TaxSalaries { get; set; }
        [XmlArray("StatisticSalaries"), XmlArrayItem("StatisticSalary", IsNullable = false)] public StatisticSalaryType[] StatisticSalaries { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class ParticularsType
    {
        public SocialInsuranceIdentificationType SocialInsuranceIdentification { get; set; }
        public string EmployeeNumber { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        /// <summary>
        /// Sex is free text; no enum restricts it here.
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// The date DataType writes only the day part, so any time of day held in the DateTime is
        /// dropped.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime DateOfBirth { get; set; }
        public string Nationality { get; set; }
        public LanguageCodeType LanguageCode { get; set; }
        /// <summary>
        /// Without this flag LanguageCode is left out; otherwise its unset value de (0) would be
        /// written.
        /// </summary>
        [XmlIgnore] public bool LanguageCodeSpecified { get; set; }
        public CivilStatusAndDateType CivilStatus { get; set; }
        /// <summary>
        /// SingleParent is a presence flag: a non-null value writes an empty SingleParent element.
        /// </summary>
        public EmptyType1 SingleParent { get; set; }
        public AddressType Address { get; set; }
        public CantonAndEXType ResidenceCanton { get; set; }
        public int MunicipalityID { get; set; }
        /// <summary>
        /// MunicipalityID and ResidenceCategory are each written only with their flags. Unset
        /// values would otherwise go out as 0 and shortTermL.
        /// </summary>
        [XmlIgnore] public bool MunicipalityIDSpecified { get; set; }
        public ResidenceCategoryType ResidenceCategory { get; set; }
        [XmlIgnore] public bool ResidenceCategorySpecified { get; set; }
    }

    /// <summary>
    /// Either the social insurance number or the empty element Unknown.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class SocialInsuranceIdentificationType
    {
        /// <summary>
        /// A string is written as SocialInsuranceNumber and an EmptyType1 as Unknown. The two types
        /// differ, so the type of Item alone picks the element.
        /// </summary>
        [XmlElement("SocialInsuranceNumber", typeof(string))]
        [XmlElement("Unknown", typeof(EmptyType1))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class CivilStatusAndDateType
    {
        public CivilStatusType Status { get; set; }
        [XmlElement(DataType = "date")] public DateTime ValidAsOf { get; set; }
        /// <summary>
        /// ValidAsOf is written only with its flag, while Status is always written.
        /// </summary>
        [XmlIgnore] public bool ValidAsOfSpecified { get; set; }
    }

    /// <summary>
    /// 0 unknown, 1 single, A married, B widowed, C divorced, D separated, E registered
    /// partnership, F dissolved partnership.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum CivilStatusType
    {
        /// <summary>
        /// XmlEnum supplies the written texts "0" and "1", because C# names cannot start with a
        /// digit. The letters A to F are written under their own names.
        /// </summary>
        [XmlEnum("0")] Item0,
        [XmlEnum("1")] Item1,
        A,
        B,
        C,
        D,
        E,
        F,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum LanguageCodeType
    {
        de,
        fr,
        it,
        en,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum ResidenceCategoryType
    {
        shortTermL,
        annualB,
        settledC,
        provisionallyAdmittedF,
        crossBorderG,
        asylumSeekerN,
        needForProtectionS,
        othersNotSwiss,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class WorkType
    {
        [XmlElement(DataType = "date")] public DateTime EntryDate { get; set; }
        /// <summary>
        /// WithdrawalDate is written only with WithdrawalDateSpecified. EntryDate has no flag and
        /// is always written, as DateTime.MinValue's date when unset.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime WithdrawalDate { get; set; }
        [XmlIgnore] public bool WithdrawalDateSpecified { get; set; }
        public WorkingTimeType WorkingTime { get; set; }
        /// <summary>
        /// ActivityRate and LeaveEntitlement are strings and are left out when null.
        /// </summary>
        public string ActivityRate { get; set; }
        public string LeaveEntitlement { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class WorkingTimeType
    {
        /// <summary>
        /// A decimal writes WeeklyHours and a string writes WeeklyLessons. Any other type in Item
        /// cannot be serialized.
        /// </summary>
        [XmlElement("WeeklyHours", typeof(decimal))]
        [XmlElement("WeeklyLessons", typeof(string))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TimePeriodType
    {
        /// <summary>
        /// Both bounds are date-only and always written.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime from { get; set; }
        [XmlElement(DataType = "date")] public DateTime until { get; set; }
    }

    // AHV, FAK, UVG, UVGZ, KTG salaries

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class AHVAVSSalaryType
    {
        public AHVAVSDeclarationCategoryType DeclarationCategory { get; set; }
        public TimePeriodType AccountingTime { get; set; }
        public decimal AHVAVSIncome { get; set; }
        /// <summary>
        /// AHVAVSOpen, ALVACOpen and ALVZACSIncome depend on their flags, while AHVAVSIncome and
        /// ALVACIncome are always written.
        /// </summary>
        public decimal AHVAVSOpen { get; set; }
        [XmlIgnore] public bool AHVAVSOpenSpecified { get; set; }
        public decimal ALVACIncome { get; set; }
        public decimal ALVACOpen { get; set; }
        [XmlIgnore] public bool ALVACOpenSpecified { get; set; }
        public decimal ALVZACSIncome { get; set; }
        [XmlIgnore] public bool ALVZACSIncomeSpecified { get; set; }
        /// <summary>
        /// Names the AHVAVS institution in CustomerIdentificationType that this salary belongs to.
        /// </summary>
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class DeclarationCategoryGeneralType
    {
        /// <summary>
        /// Entry and Withdrawal are each left out when null.
        /// </summary>
        public DeclarationCategoryDetailBaseType Entry { get; set; }
        public DeclarationCategoryDetailBaseType Withdrawal { get; set; }
    }

    /// <summary>
    /// Adds no members; it gives AHVAVS salaries a distinct schema type name over the general
    /// category.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class AHVAVSDeclarationCategoryType : DeclarationCategoryGeneralType
    {
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class DeclarationCategoryDetailBaseType
    {
        /// <summary>
        /// ValidAsOf is date-only and has no flag, so it is always written.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime ValidAsOf { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class FAKCAFSalaryType
    {
        public TimePeriodType FAKCAFPeriod { get; set; }
        public CantonAndEXType FAKCAFWorkplaceCanton { get; set; }
        public decimal FAKCAFContributorySalary { get; set; }
        /// <summary>
        /// FAKCAFFamilyIncomeSupplement is omitted when null; when present, its Amount is always
        /// written.
        /// </summary>
        public FAKCAFFamilyIncomeSupplementType FAKCAFFamilyIncomeSupplement { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class FAKCAFFamilyIncomeSupplementType
    {
        /// <summary>
        /// The property is named Item but is written as an Amount element.
        /// </summary>
        [XmlElement("Amount")] public decimal Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class UVGLAASalaryType
    {
        public TimePeriodType AccountingTime { get; set; }
        /// <summary>
        /// UVGLAACode is text, and the three salary figures are always written.
        /// </summary>
        public string UVGLAACode { get; set; }
        public decimal UVGLAAGrossSalary { get; set; }
        public decimal UVGLAABaseSalary { get; set; }
        public decimal UVGLAAContributorySalary { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class UVGZLAACSalaryType
    {
        public TimePeriodType AccountingTime { get; set; }
        public string UVGZLAACCode { get; set; }
        public decimal UVGZLAACBaseSalary { get; set; }
        public decimal UVGZLAACContributorySalary { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class KTGAMCSalaryType
    {
        public TimePeriodType AccountingTime { get; set; }
        public string KTGAMCCode { get; set; }
        public decimal ReferenceAHVAVSSalary { get; set; }
        public decimal KTGAMCContributorySalary { get; set; }
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum CantonAddressType
    {
        /// <summary>
        /// AG is the first member (0), so any unset canton of this type is written as AG.
        /// </summary>
        AG, AI, AR, BE, BL, BS, FR, GE, GL, GR, JU, LU, NE, NW, OW, SG, SH, SO, SZ, TG, TI, UR, VD, VS, ZG, ZH,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum CantonAndEXType
    {
        /// <summary>
        /// The cantons keep the order of CantonAddressType, so values 0 to 25 match member by
        /// member. ZH is 25 in both, and EX (26) exists only here.
        /// </summary>
        AG, AI, AR, BE, BL, BS, FR, GE, GL, GR, JU, LU, NE, NW, OW, SG, SH, SO, SZ, TG, TI, UR, VD, VS, ZG, ZH, EX,
    }

    // Wage statement (tax)

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxSalariesType
    {
        /// <summary>
        /// TaxSalary and TaxAnnuity repeat side by side inside TaxSalaries, with no further
        /// wrapper.
        /// </summary>
        [XmlElement("TaxSalary")] public TaxSalaryType[] TaxSalary { get; set; }
        [XmlElement("TaxAnnuity")] public TaxAnnuityType[] TaxAnnuity { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxSalaryType
    {
        public TimePeriodType Period { get; set; }
        /// <summary>
        /// FreeTransport and CanteenLunchCheck are presence flags: a non-null value writes the
        /// empty element.
        /// </summary>
        public EmptyType1 FreeTransport { get; set; }
        public EmptyType1 CanteenLunchCheck { get; set; }
        public decimal Income { get; set; }
        /// <summary>
        /// Income is written only with IncomeSpecified, while GrossIncome and NetIncome have no
        /// flag and are always written.
        /// </summary>
        [XmlIgnore] public bool IncomeSpecified { get; set; }
        public FringeBenefitsType FringeBenefits { get; set; }
        /// <summary>
        /// SortSumType members are omitted when null. When present, Text appears if it is non-null,
        /// and Sum always appears.
        /// </summary>
        public SortSumType SporadicBenefits { get; set; }
        public SortSumType CapitalPayment { get; set; }
        public decimal OwnershipRight { get; set; }
        [XmlIgnore] public bool OwnershipRightSpecified { get; set; }
        public decimal BoardOfDirectorsRemuneration { get; set; }
        [XmlIgnore] public bool BoardOfDirectorsRemunerationSpecified { get; set; }
        public SortSumType OtherBenefits { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal AHVALVNBUVAVSACAANPContribution { get; set; }
        [XmlIgnore] public bool AHVALVNBUVAVSACAANPContributionSpecified { get; set; }
        public TaxBVGLPPContributionType BVGLPPContribution { get; set; }
        public decimal NetIncome { get; set; }
        public decimal DeductionAtSource { get; set; }
        [XmlIgnore] public bool DeductionAtSourceSpecified { get; set; }
        /// <summary>
        /// ChargesRule, Charges and StandardRemark are omitted when null.
        /// </summary>
        public ChargesRuleType ChargesRule { get; set; }
        public ChargesType Charges { get; set; }
        public string OtherFringeBenefits { get; set; }
        public StandardRemarkType StandardRemark { get; set; }
        public string Remark { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAnnuityType
    {
        public decimal Income { get; set; }
        /// <summary>
        /// All three annuity figures are always written.
        /// </summary>
        public decimal GrossIncome { get; set; }
        public decimal NetIncome { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class FringeBenefitsType
    {
        /// <summary>
        /// FoodLodging and CompanyCar each need their flag; Other is left out when null.
        /// </summary>
        public decimal FoodLodging { get; set; }
        [XmlIgnore] public bool FoodLodgingSpecified { get; set; }
        public decimal CompanyCar { get; set; }
        [XmlIgnore] public bool CompanyCarSpecified { get; set; }
        public SortSumType Other { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class SortSumType
    {
        public string Text { get; set; }
        public decimal Sum { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class SortSumOptionalType
    {
        public string Text { get; set; }
        public decimal Sum { get; set; }
        /// <summary>
        /// Unlike SortSumType, Sum is optional here: with SumSpecified false, only Text is written.
        /// </summary>
        [XmlIgnore] public bool SumSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxBVGLPPContributionType
    {
        public decimal Regular { get; set; }
        /// <summary>
        /// Regular and Purchase are each written only with their flag. A BVGLPPContribution with
        /// neither flag set is written as an empty element.
        /// </summary>
        [XmlIgnore] public bool RegularSpecified { get; set; }
        public decimal Purchase { get; set; }
        [XmlIgnore] public bool PurchaseSpecified { get; set; }
    }

    /// <summary>
    /// Either the expense rules are followed (empty element) or a canton allowed them.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class ChargesRuleType
    {
        /// <summary>
        /// An EmptyType1 writes ChargesAllowedByRule and a GrantType writes ChargesAllowedByCanton;
        /// the type of Item picks the element.
        /// </summary>
        [XmlElement("ChargesAllowedByRule", typeof(EmptyType1))]
        [XmlElement("ChargesAllowedByCanton", typeof(GrantType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class GrantType
    {
        public CantonAndEXType Canton { get; set; }
        /// <summary>
        /// Canton is always written, and Allowed is written as a date only.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime Allowed { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class ChargesType
    {
        public EffectiveType Effective { get; set; }
        public LumpSumType LumpSum { get; set; }
        /// <summary>
        /// Education is written only with EducationSpecified; Effective and LumpSum are omitted
        /// when null.
        /// </summary>
        public decimal Education { get; set; }
        [XmlIgnore] public bool EducationSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class EffectiveType
    {
        public decimal TravelFoodAccommodation { get; set; }
        [XmlIgnore] public bool TravelFoodAccommodationSpecified { get; set; }
        /// <summary>
        /// Other uses the optional-sum variant, unlike the lump-sum side, whose Other always writes
        /// its Sum.
        /// </summary>
        public SortSumOptionalType Other { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class LumpSumType
    {
        public decimal Representation { get; set; }
        [XmlIgnore] public bool RepresentationSpecified { get; set; }
        public decimal Car { get; set; }
        [XmlIgnore] public bool CarSpecified { get; set; }
        public SortSumType Other { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class StandardRemarkType
    {
        public GrantType StaffShareMarketValue { get; set; }
        public string StaffShareWithoutTaxableIncome { get; set; }
        public string StaffShareThirdCompany { get; set; }
        /// <summary>
        /// CompanyCarClarify, MinimalEmployeeCarPartPercentage and TaxAtSourcePeriodForObjection
        /// are presence flags written as empty elements.
        /// </summary>
        public EmptyType1 CompanyCarClarify { get; set; }
        public EmptyType1 MinimalEmployeeCarPartPercentage { get; set; }
        public ChildAllowancePerAHVAVSType ChildAllowancePerAHVAVS { get; set; }
        public decimal RelocationCosts { get; set; }
        /// <summary>
        /// RelocationCosts is written only with its flag.
        /// </summary>
        [XmlIgnore] public bool RelocationCostsSpecified { get; set; }
        public EmptyType1 TaxAtSourcePeriodForObjection { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class ChildAllowancePerAHVAVSType
    {
        /// <summary>
        /// Without the flag, a ChildAllowancePerAHVAVS element is still written, but empty.
        /// </summary>
        public decimal FamilyIncome { get; set; }
        [XmlIgnore] public bool FamilyIncomeSpecified { get; set; }
    }

    // Statistics (LSE)

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class StatisticSalaryType
    {
        public TimePeriodType Period { get; set; }
        /// <summary>
        /// TotalHoursOfWork needs its flag, while TotalLessonsOfWork, a string, is written whenever
        /// it is non-null.
        /// </summary>
        public decimal TotalHoursOfWork { get; set; }
        [XmlIgnore] public bool TotalHoursOfWorkSpecified { get; set; }
        public string TotalLessonsOfWork { get; set; }
        /// <summary>
        /// Each amount from GrossEarnings through BVGLPPPurchaseContribution is written only when
        /// its own flag is set. For example, Overtime 0 with OvertimeSpecified true writes 0, and
        /// with the flag false writes nothing.
        /// </summary>
        public decimal GrossEarnings { get; set; }
        [XmlIgnore] public bool GrossEarningsSpecified { get; set; }
        public decimal SocialContributions { get; set; }
        [XmlIgnore] public bool SocialContributionsSpecified { get; set; }
        public decimal Allowances { get; set; }
        [XmlIgnore] public bool AllowancesSpecified { get; set; }
        public decimal Overtime { get; set; }
        [XmlIgnore] public bool OvertimeSpecified { get; set; }
        public decimal Earnings13th { get; set; }
        [XmlIgnore] public bool Earnings13thSpecified { get; set; }
        public decimal SporadicBenefits { get; set; }
        [XmlIgnore] public bool SporadicBenefitsSpecified { get; set; }
        public decimal PaymentsByThird { get; set; }
        [XmlIgnore] public bool PaymentsByThirdSpecified { get; set; }
        public decimal FamilyIncomeSupplement { get; set; }
        [XmlIgnore] public bool FamilyIncomeSupplementSpecified { get; set; }
        public decimal FringeBenefits { get; set; }
        [XmlIgnore] public bool FringeBenefitsSpecified { get; set; }
        public decimal CapitalPayment { get; set; }
        [XmlIgnore] public bool CapitalPaymentSpecified { get; set; }
        public decimal OtherBenefits { get; set; }
        [XmlIgnore] public bool OtherBenefitsSpecified { get; set; }
        public decimal BVGLPPRegularContribution { get; set; }
        [XmlIgnore] public bool BVGLPPRegularContributionSpecified { get; set; }
        public decimal BVGLPPPurchaseContribution { get; set; }
        [XmlIgnore] public bool BVGLPPPurchaseContributionSpecified { get; set; }
        /// <summary>
        /// October is left out when null. MonthValuesType repeats a subset of these fields, each
        /// with its own flag.
        /// </summary>
        public MonthValuesType October { get; set; }

        /// <summary>
        /// Education needs this backing field because its setter also sets EducationSpecified.
        /// </summary>
        private EducationType education;

        /// <summary>
        /// Assigning an education also marks it as specified; without one the element is left out.
        /// </summary>
        public EducationType Education { get => education; set { education = value; EducationSpecified = true; } }
        /// <summary>
        /// The Education setter sets this to true on every assignment, even for ohneSchuleAbschluss
        /// (0), the same value as an unset field. Clearing the flag after assigning drops the
        /// element again.
        /// </summary>
        [XmlIgnore] public bool EducationSpecified { get; set; }
        /// <summary>
        /// Position and Contract are enums without flags, so they are always written, as their
        /// first members when unset.
        /// </summary>
        public PositionType Position { get; set; }
        public EmploymentContractType Contract { get; set; }
        public string JobTitle { get; set; }
        /// <summary>
        /// Refers to a workplaceID from CompanyDescriptionType.Workplace; the attribute is omitted
        /// when null.
        /// </summary>
        [XmlAttribute] public string workplaceIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class MonthValuesType
    {
        /// <summary>
        /// ActivityRate and TotalLessonsOfWork are strings written whenever non-null; the amounts
        /// depend on their flags.
        /// </summary>
        public string ActivityRate { get; set; }
        public decimal TotalHoursOfWork { get; set; }
        [XmlIgnore] public bool TotalHoursOfWorkSpecified { get; set; }
        public string TotalLessonsOfWork { get; set; }
        public decimal GrossEarnings { get; set; }
        [XmlIgnore] public bool GrossEarningsSpecified { get; set; }
        public decimal SocialContributions { get; set; }
        [XmlIgnore] public bool SocialContributionsSpecified { get; set; }
        public decimal Allowances { get; set; }
        [XmlIgnore] public bool AllowancesSpecified { get; set; }
        public decimal PaymentsByThird { get; set; }
        [XmlIgnore] public bool PaymentsByThirdSpecified { get; set; }
        public decimal FamilyIncomeSupplement { get; set; }
        [XmlIgnore] public bool FamilyIncomeSupplementSpecified { get; set; }
        public decimal BVGLPPRegularContribution { get; set; }
        [XmlIgnore] public bool BVGLPPRegularContributionSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum EducationType
    {
        ohneSchuleAbschluss,
        primarschulabschlussI,
        realschulabschlussII,
        maturitaetIII,
        abgeschlosseneFachmittelschuleIV,
        ohneBerufsbildung,
        beruflicheGrundausbildungI,
        berufsvorbereitendeSchuleII,
        eidgFaehigkeitszeugnisIII,
        berufsmaturitaetIV,
        eidgBerufsattestVIII,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum PositionType
    {
        /// <summary>
        /// With no XmlEnum attributes, member names are written as the XML values exactly as
        /// spelled, including non-ASCII letters.
        /// </summary>
        FührungskraftmitunqualifiziertenMitarbeitenden,
        Spezialistenfunktion,
        anderFunktionEingesetzt,
        nichtVorgesetzterFachspezialist,
        NichtCadreEingesetzt,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum EmploymentContractType
    {
        NormalerArbeitsvertrag,
        FixterArbeitsvertrag,
        BefristeterArbeitsvertrag,
        KapitaenArbeitsvertrag,
        HausangestellterArbeitsvertrag,
        LehrvertragnachBBG,
        EinsatzII,
        arbeitnehmerEinsatz,
        Önderartigesverhältnis,
    }

    // Withholding tax (QST)

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceSalaryType
    {
        /// <summary>
        /// TaxAtSourceCanton and TaxAtSourceMunicipalityID have no flags and are always written.
        /// CurrentMonth is a string written exactly as held.
        /// </summary>
        public CantonAddressType TaxAtSourceCanton { get; set; }
        public int TaxAtSourceMunicipalityID { get; set; }
        [XmlElement(DataType = "gYearMonth")] public string CurrentMonth { get; set; }
        /// <summary>
        /// AdditionalParticulars and Current are omitted when null. Correction,
        /// CorrectionConfirmed, History and Recapitulation repeat without wrappers.
        /// </summary>
        public AdditionalParticularsType AdditionalParticulars { get; set; }
        public TaxAtSourceCurrentType Current { get; set; }
        [XmlElement("Correction")] public TaxAtSourceCorrectionType[] Correction { get; set; }
        [XmlElement("CorrectionConfirmed")] public CorrectionConfirmedType[] CorrectionConfirmed { get; set; }
        [XmlElement("History")] public TaxAtSourceHistoryType[] History { get; set; }
        [XmlElement("Recapitulation")] public TaxAtSourceRecapitulationType[] Recapitulation { get; set; }
        /// <summary>
        /// Names the TaxAtSource institution in CustomerIdentificationType.
        /// </summary>
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class AdditionalParticularsType : NotifyingType
    {
        /// <summary>
        /// These backing fields let the four enum setters go through Set and raise PropertyChanged.
        /// </summary>
        private DenominationType denomination;
        private EmploymentType employment;
        private OtherActivitiesType otherActivities;
        private ConcubinageType concubinage;

        /// <summary>
        /// Each of the four enums is written only when its Specified flag is set. The setters raise
        /// PropertyChanged with their property name but set no flag, unlike
        /// StatisticSalaryType.Education.
        /// </summary>
        public DenominationType Denomination { get => denomination; set => Set(ref denomination, value); }
        [XmlIgnore] public bool DenominationSpecified { get; set; }
        /// <summary>
        /// Annuity is a presence flag; MarriagePartner is omitted when null.
        /// </summary>
        public EmptyType1 Annuity { get; set; }
        public EmploymentType Employment { get => employment; set => Set(ref employment, value); }
        [XmlIgnore] public bool EmploymentSpecified { get; set; }
        public OtherActivitiesType OtherActivities { get => otherActivities; set => Set(ref otherActivities, value); }
        [XmlIgnore] public bool OtherActivitiesSpecified { get; set; }
        public ConcubinageType Concubinage { get => concubinage; set => Set(ref concubinage, value); }
        [XmlIgnore] public bool ConcubinageSpecified { get; set; }
        public MarriagePartnerType MarriagePartner { get; set; }
        /// <summary>
        /// Children are wrapped in a Children element with one Child each; a null array omits the
        /// wrapper.
        /// </summary>
        [XmlArray("Children"), XmlArrayItem("Child", IsNullable = false)] public ChildType[] Children { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum DenominationType
    {
        romanCatholic,
        christCatholic,
        reformedEvangelical,
        jewishCommunity,
        otherOrNone,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum EmploymentType
    {
        lessThan8HoursPerWeek,
        other,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum OtherActivitiesType
    {
        yes,
        no,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum ConcubinageType
    {
        yes,
        no,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class MarriagePartnerType
    {
        public SocialInsuranceIdentificationType SocialInsuranceIdentification { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        [XmlElement(DataType = "date")] public DateTime DateOfBirth { get; set; }
        public AddressType SeparateAddress { get; set; }
        public PartnerPaymentType Payment { get; set; }
    }

    /// <summary>
    /// A pension uses the same structure as work or compensatory income; only the element name
    /// tells them apart.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class PartnerPaymentType
    {
        /// <summary>
        /// WorkOrCompensatory and Pension both map to WorkOrCompensatoryType, so ItemElementName
        /// must name the element. An Item holding a WorkOrCompensatoryType with ItemElementName
        /// Pension writes a Pension element; NoPayment pairs with an EmptyType1.
        /// </summary>
        [XmlElement("WorkOrCompensatory", typeof(WorkOrCompensatoryType))]
        [XmlElement("Pension", typeof(WorkOrCompensatoryType))]
        [XmlElement("NoPayment", typeof(EmptyType1))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        /// <summary>
        /// This defaults to WorkOrCompensatory (0), so a pension stored without setting this value
        /// is written as WorkOrCompensatory.
        /// </summary>
        [XmlIgnore] public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration, IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        WorkOrCompensatory,
        Pension,
        NoPayment,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class WorkOrCompensatoryType : NotifyingType
    {
        /// <summary>
        /// Employment and End raise PropertyChanged through Set and need their flags. Workplace and
        /// Start are always written, Start as a date only.
        /// </summary>
        private EmploymentType employment;
        private DateTime end;

        public EmploymentType Employment { get => employment; set => Set(ref employment, value); }
        [XmlIgnore] public bool EmploymentSpecified { get; set; }
        public CantonAndEXType Workplace { get; set; }
        [XmlElement(DataType = "date")] public DateTime Start { get; set; }
        [XmlElement(DataType = "date")] public DateTime End { get => end; set => Set(ref end, value); }
        [XmlIgnore] public bool EndSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class ChildType : NotifyingType
    {
        /// <summary>
        /// DateOfBirth and End are optional and raise PropertyChanged through Set. Start has no
        /// flag and is always written as a date only.
        /// </summary>
        private DateTime dateOfBirth;
        private DateTime end;

        public string Lastname { get; set; }
        public string Firstname { get; set; }
        [XmlElement(DataType = "date")] public DateTime DateOfBirth { get => dateOfBirth; set => Set(ref dateOfBirth, value); }
        [XmlIgnore] public bool DateOfBirthSpecified { get; set; }
        [XmlElement(DataType = "date")] public DateTime Start { get; set; }
        [XmlElement(DataType = "date")] public DateTime End { get => end; set => Set(ref end, value); }
        [XmlIgnore] public bool EndSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceCurrentType
    {
        public DeclarationCategoryType DeclarationCategory { get; set; }
        public TaxAtSourceResidenceType Residence { get; set; }
        public TaxAtSourceCategoryType TaxAtSourceCategory { get; set; }
        /// <summary>
        /// TaxableEarning and TaxAtSource are always written; AscertainedTaxableEarning is written
        /// only with its flag.
        /// </summary>
        public decimal TaxableEarning { get; set; }
        public decimal AscertainedTaxableEarning { get; set; }
        [XmlIgnore] public bool AscertainedTaxableEarningSpecified { get; set; }
        public decimal TaxAtSource { get; set; }
        /// <summary>
        /// Refers to a company workplaceID and is omitted when null.
        /// </summary>
        [XmlAttribute] public string workplaceIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class DeclarationCategoryType
    {
        /// <summary>
        /// Entry and Withdrawal are single and optional, and Mutation lines repeat between them
        /// with no wrapper.
        /// </summary>
        public DeclarationCategoryDetailEntryType Entry { get; set; }
        [XmlElement("Mutation")] public DeclarationCategoryDetailMutationType[] Mutation { get; set; }
        public DeclarationCategoryDetailWithdrawalType Withdrawal { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class DeclarationCategoryDetailEntryType : DeclarationCategoryDetailBaseType
    {
        /// <summary>
        /// Each detail adds a Reason after the inherited ValidAsOf. The enum has no flag, so an
        /// unset reason is written as its first member, entryCompany here.
        /// </summary>
        public DeclarationCategoryReasonEntryType Reason { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class DeclarationCategoryDetailMutationType : DeclarationCategoryDetailBaseType
    {
        public DeclarationCategoryReasonMutationType Reason { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class DeclarationCategoryDetailWithdrawalType : DeclarationCategoryDetailBaseType
    {
        public DeclarationCategoryReasonWithdrawalType Reason { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum DeclarationCategoryReasonEntryType
    {
        entryCompany,
        entryTaxLiable,
        entryCanton,
        others,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum DeclarationCategoryReasonMutationType
    {
        civilstate,
        partnerWork,
        childrenDeduction,
        churchTax,
        residence,
        workplace,
        others,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum DeclarationCategoryReasonWithdrawalType
    {
        Departure,
        outOfCanton,
        naturalization,
        settlementPermit,
        others,
    }

    /// <summary>
    /// A residence in a canton, or a country with the kind of residence.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceResidenceType
    {
        /// <summary>
        /// Items is a sequence. A CantonAddressType writes ResidenceCanton, a string writes
        /// ResidenceCountry and a KindOfResidenceType writes KindOfResidence, each chosen by the
        /// entry's type.
        /// </summary>
        [XmlElement("ResidenceCanton", typeof(CantonAddressType))]
        [XmlElement("ResidenceCountry", typeof(string))]
        [XmlElement("KindOfResidence", typeof(KindOfResidenceType))]
        public object[] Items { get; set; }
    }

    /// <summary>
    /// Daily return home (empty element) or the weekly residence address.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class KindOfResidenceType
    {
        /// <summary>
        /// An EmptyType1 writes Daily and an AddressType writes Weekly.
        /// </summary>
        [XmlElement("Daily", typeof(EmptyType1))]
        [XmlElement("Weekly", typeof(AddressType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceCategoryType
    {
        /// <summary>
        /// Three choices are strings and two are CategoryPredefinedType, so the type of Item cannot
        /// pick the element and ItemElementName must be set. A string with ItemElementName Category
        /// writes a Category element; an unset identifier means TaxCode (0).
        /// </summary>
        [XmlElement("TaxCode", typeof(string))]
        [XmlElement("Category", typeof(string))]
        [XmlElement("SpecialCategory", typeof(string))]
        [XmlElement("PredefinedCategory", typeof(CategoryPredefinedType))]
        [XmlElement("typType", typeof(CategoryPredefinedType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore] public ItemChoiceType1 ItemElementName { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration, IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        TaxCode,
        Category,
        SpecialCategory,
        PredefinedCategory,
        typType,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public enum CategoryPredefinedType
    {
        A,
        B,
        C,
        Directors,
        MonetaryValues,
        SpecialagreementFR,
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceCorrectionType
    {
        /// <summary>
        /// Month is a gYearMonth string written exactly as held. The Old part is read and written
        /// through the property named Item.
        /// </summary>
        [XmlElement(DataType = "gYearMonth")] public string Month { get; set; }
        [XmlElement("Old")] public TaxAtSourceCorrectionOldType Item { get; set; }
        public TaxAtSourceCorrectionNewType New { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceCorrectionOldType : NotifyingType
    {
        /// <summary>
        /// These backing fields let the three amounts raise PropertyChanged. Each amount is written
        /// only with its flag, and TaxAtSourceCategory is omitted when null.
        /// </summary>
        private decimal taxableEarning;
        private decimal ascertainedTaxableEarning;
        private decimal taxAtSource;

        public TaxAtSourceCategoryType TaxAtSourceCategory { get; set; }
        public decimal TaxableEarning { get => taxableEarning; set => Set(ref taxableEarning, value); }
        [XmlIgnore] public bool TaxableEarningSpecified { get; set; }
        public decimal AscertainedTaxableEarning { get => ascertainedTaxableEarning; set => Set(ref ascertainedTaxableEarning, value); }
        [XmlIgnore] public bool AscertainedTaxableEarningSpecified { get; set; }
        public decimal TaxAtSource { get => taxAtSource; set => Set(ref taxAtSource, value); }
        [XmlIgnore] public bool TaxAtSourceSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceCorrectionNewType : NotifyingType
    {
        /// <summary>
        /// Has the same amounts and flags as the Old part, plus a DeclarationCategory that is
        /// omitted when null.
        /// </summary>
        private decimal taxableEarning;
        private decimal ascertainedTaxableEarning;
        private decimal taxAtSource;

        public DeclarationCategoryType DeclarationCategory { get; set; }
        public TaxAtSourceCategoryType TaxAtSourceCategory { get; set; }
        public decimal TaxableEarning { get => taxableEarning; set => Set(ref taxableEarning, value); }
        [XmlIgnore] public bool TaxableEarningSpecified { get; set; }
        public decimal AscertainedTaxableEarning { get => ascertainedTaxableEarning; set => Set(ref ascertainedTaxableEarning, value); }
        [XmlIgnore] public bool AscertainedTaxableEarningSpecified { get; set; }
        public decimal TaxAtSource { get => taxAtSource; set => Set(ref taxAtSource, value); }
        [XmlIgnore] public bool TaxAtSourceSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class CorrectionConfirmedType
    {
        /// <summary>
        /// TaxableEarning and TaxAtSource are each written only with their flag; Month is always
        /// written when non-null.
        /// </summary>
        [XmlElement(DataType = "gYearMonth")] public string Month { get; set; }
        public decimal TaxableEarning { get; set; }
        [XmlIgnore] public bool TaxableEarningSpecified { get; set; }
        public decimal TaxAtSource { get; set; }
        [XmlIgnore] public bool TaxAtSourceSpecified { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceHistoryType
    {
        /// <summary>
        /// Period and TaxAtSourceCategory are each omitted when null.
        /// </summary>
        public TimePeriodType Period { get; set; }
        public TaxAtSourceCategoryType TaxAtSourceCategory { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.Declaration)]
    public class TaxAtSourceRecapitulationType : NotifyingType
    {
        /// <summary>
        /// Backing fields for the eight optional cumulative amounts, which notify through Set and
        /// need their flags. TaxableEarningCumulative, TaxAtSourceCumulative and LastTax have no
        /// flags and are always written.
        /// </summary>
        private decimal churchTaxCumulative;
        private decimal terminationPayCumulative;
        private decimal sporadicBenefitsCumulative;
        private decimal ownershipRightCumulative;
        private decimal boardOfDirectorsRemunerationCumulative;
        private decimal familyIncomeCumulative;
        private decimal chargesEffectiveCumulative;
        private decimal chargesLumpSumCumulative;

        public TimePeriodType Period { get; set; }
        public decimal TaxableEarningCumulative { get; set; }
        public decimal TaxAtSourceCumulative { get; set; }
        public decimal LastTax { get; set; }
        public decimal ChurchTaxCumulative { get => churchTaxCumulative; set => Set(ref churchTaxCumulative, value); }
        [XmlIgnore] public bool ChurchTaxCumulativeSpecified { get; set; }
        public decimal TerminationPayCumulative { get => terminationPayCumulative; set => Set(ref terminationPayCumulative, value); }
        [XmlIgnore] public bool TerminationPayCumulativeSpecified { get; set; }
        public decimal SporadicBenefitsCumulative { get => sporadicBenefitsCumulative; set => Set(ref sporadicBenefitsCumulative, value); }
        [XmlIgnore] public bool SporadicBenefitsCumulativeSpecified { get; set; }
        public decimal OwnershipRightCumulative { get => ownershipRightCumulative; set => Set(ref ownershipRightCumulative, value); }
        [XmlIgnore] public bool OwnershipRightCumulativeSpecified { get; set; }
        public decimal BoardOfDirectorsRemunerationCumulative { get => boardOfDirectorsRemunerationCumulative; set => Set(ref boardOfDirectorsRemunerationCumulative, value); }
        [XmlIgnore] public bool BoardOfDirectorsRemunerationCumulativeSpecified { get; set; }
        public decimal FamilyIncomeCumulative { get => familyIncomeCumulative; set => Set(ref familyIncomeCumulative, value); }
        [XmlIgnore] public bool FamilyIncomeCumulativeSpecified { get; set; }
        public decimal ChargesEffectiveCumulative { get => chargesEffectiveCumulative; set => Set(ref chargesEffectiveCumulative, value); }
        [XmlIgnore] public bool ChargesEffectiveCumulativeSpecified { get; set; }
        public decimal ChargesLumpSumCumulative { get => chargesLumpSumCumulative; set => Set(ref chargesLumpSumCumulative, value); }
        [XmlIgnore] public bool ChargesLumpSumCumulativeSpecified { get; set; }
        /// <summary>
        /// GrantTaxAtSourceCode is a presence flag: a non-null EmptyType1 writes an empty element.
        /// </summary>
        public EmptyType1 GrantTaxAtSourceCode { get; set; }
        /// <summary>
        /// WorkDaysCumulativeCH is text, left out when null, and lastWorkplaceIDRef refers to a
        /// company workplaceID.
        /// </summary>
        public string WorkDaysCumulativeCH { get; set; }
        [XmlAttribute] public string lastWorkplaceIDRef { get; set; }
    }
}
