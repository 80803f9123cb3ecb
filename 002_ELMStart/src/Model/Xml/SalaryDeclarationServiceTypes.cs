/*
 * Maps the salary declaration service's XML replies onto objects that XmlSerializer fills. A
 * DeclareSalary reply yields only a job key. A status reply nests PlausibilityStateType,
 * PlausibleNotificationsType and JobStateType down to one working state per institution. A result
 * reply holds one SalaryResultType whose Item is the result of one institution kind. Where the
 * schema offers a choice, an object Item holds the chosen element; an ItemElementName enum records
 * its name whenever the runtime type cannot. Readers test that enum or the type of Item before
 * casting Item.
 */
using System;
using System.Xml.Serialization;

namespace ELMStart
{
    // Response side of the 20130514 salary declaration service: the replies to DeclareSalary,
    // GetStatusFromDeclareSalary and GetResultFromDeclareSalary and everything below them.
    // The choice enums name one member per element; the other spellings the code compares
    // against are aliases with the same value, so both comparisons hold for the same reply.

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class StartTransmissionResult
    {
        /// <summary>
        /// Read from the reply element of the same name. DeclareSalaryResponse inherits it, so code
        /// that needs only the key can treat any such reply as a StartTransmissionResult.
        /// </summary>
        public string JobKey { get; set; }
    }

    /// <summary>
    /// Adds only the root element name and namespace, so XmlSerializer can read a
    /// DeclareSalaryResponse document directly into this type.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    [XmlRoot(ElementName = "DeclareSalaryResponse", Namespace = SchemaNamespaces.ServiceTypes)]
    public class DeclareSalaryResponse : StartTransmissionResult
    {
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    [XmlRoot(ElementName = "GetStatusFromDeclareSalaryResponse", Namespace = SchemaNamespaces.ServiceTypes)]
    public class GetStatusFromDeclareSalaryResponse
    {
        /// <summary>
        /// Plain bool with no Specified flag, so a reply without the element reads as false, the
        /// same as a job that has not finished.
        /// </summary>
        public bool JobFinished { get; set; }
        /// <summary>
        /// Null when the reply has no PlausibilityState element; otherwise Item tells which of its
        /// two branches arrived.
        /// </summary>
        public PlausibilityStateType PlausibilityState { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    [XmlRoot(ElementName = "GetResultFromDeclareSalaryResponse", Namespace = SchemaNamespaces.ServiceTypes)]
    public class GetResultFromDeclareSalaryResponse
    {
        public SalaryResultType SalaryResult { get; set; }
    }

    // Status

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class PlausibilityStateType
    {
        /// <summary>
        /// Processing and PlausibleNotifications map to different types, so no choice identifier is
        /// needed. Item is an EmptyType while checks are still running, a
        /// PlausibleNotificationsType once they are done, and null if neither element came.
        /// </summary>
        [XmlElement("Processing", typeof(EmptyType))]
        [XmlElement("PlausibleNotifications", typeof(PlausibleNotificationsType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class PlausibleNotificationsType
    {
        /// <summary>
        /// XmlElement on an array means the Info and Warning elements repeat directly inside the
        /// parent, with no wrapper element around them.
        /// </summary>
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        /// <summary>
        /// The per-institution working states exist only in the notifications branch, never under
        /// Processing.
        /// </summary>
        public JobStateType JobState { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class JobStateType
    {
        /// <summary>
        /// Each array holds one WorkingStateType for each addressed institution of that kind, told
        /// apart by institutionIDRef. Statistic is a single entry, and Tax is keyed by canton
        /// instead.
        /// </summary>
        [XmlElement("AHVAVS")] public WorkingStateType[] AHVAVS { get; set; }
        [XmlElement("FAKCAF")] public WorkingStateType[] FAKCAF { get; set; }
        [XmlElement("UVGLAA")] public WorkingStateType[] UVGLAA { get; set; }
        [XmlElement("UVGZLAAC")] public WorkingStateType[] UVGZLAAC { get; set; }
        [XmlElement("KTGAMC")] public WorkingStateType[] KTGAMC { get; set; }
        [XmlElement("TaxAtSource")] public WorkingStateType[] TaxAtSource { get; set; }
        public WorkingStateType Statistic { get; set; }
        [XmlElement("Tax")] public TaxWorkingStateType[] Tax { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class WorkingStateType
    {
        /// <summary>
        /// Processing and Ignored both map to EmptyType, so the runtime type of Item cannot tell
        /// them apart. XmlChoiceIdentifier makes the serializer record the element name in
        /// ItemElementName on read and take it from there on write.
        /// </summary>
        [XmlElement("Error", typeof(ErrorResponseType))]
        [XmlElement("Processing", typeof(EmptyType))]
        [XmlElement("Success", typeof(SuccessResponseType))]
        [XmlElement("Ignored", typeof(EmptyType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        /// <summary>
        /// Test this value rather than the type of Item. For example, an Ignored element gives an
        /// EmptyType with value 3, while Processing gives the same type with value 1.
        /// </summary>
        [XmlIgnore] public ItemChoiceType2 ItemElementName { get; set; }
        /// <summary>
        /// Tells which institution of this kind the state belongs to; entries in one JobStateType
        /// array differ here.
        /// </summary>
        [XmlAttribute] public string institutionIDRef { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxWorkingStateType
    {
        /// <summary>
        /// Follows the WorkingStateType pattern with no Ignored state and a tax-specific success
        /// type; Processing is the only EmptyType element.
        /// </summary>
        [XmlElement("Error", typeof(ErrorResponseType))]
        [XmlElement("Processing", typeof(EmptyType))]
        [XmlElement("Success", typeof(TaxStateSuccessType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        /// <summary>
        /// Values 0 to 2 match Error, Processing and Success of ItemChoiceType2, so a cast by
        /// number keeps the state.
        /// </summary>
        [XmlIgnore] public ItemChoiceType3 ItemElementName { get; set; }
        /// <summary>
        /// Tax states are per canton rather than per institution. The attribute has no Specified
        /// flag, so if it is missing it reads as the first canton, AG.
        /// </summary>
        [XmlAttribute] public CantonAddressType canton { get; set; }
    }

    /// <summary>
    /// Job state per institution. The first three values equal those of ItemChoiceType3, which
    /// is converted to this type by number.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.ServiceTypes, IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        Error,
        Processing,
        Success,
        Ignored,
        /// <summary>
        /// Each alias shares the value of the member it names. ItemElementName == Rejected, ==
        /// Rejection and == Zero are all true exactly when the element was Error (0). For example,
        /// ItemChoiceType3.Error cast to this type gives 0, which equals all four names.
        /// </summary>
        Rejected = Error,
        Rejection = Error,
        Zero = Error,
        /// <summary>
        /// InProgress, Open and AwaitingCompletion all equal Processing (1), and Finished equals
        /// Success (2). Ignored (3) has no alias and no counterpart in ItemChoiceType3.
        /// </summary>
        InProgress = Processing,
        Open = Processing,
        AwaitingCompletion = Processing,
        Finished = Success,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes, IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        Error,
        Processing,
        Success,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class SuccessResponseType
    {
        public ResponseStateType ResponseState { get; set; }
        /// <summary>
        /// CompletionAndResult holds a completion Url with its ExpiryDate plus a Credentials pair,
        /// and Result holds only a Credentials pair. Either may be null.
        /// </summary>
        public CompletionAndResultType CompletionAndResult { get; set; }
        public ResultType Result { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxStateSuccessType
    {
        public ResponseStateType ResponseState { get; set; }
        /// <summary>
        /// ProcessFinished carries two uint tag counts, which can be set against
        /// NumberOfTaxSalaryTags and NumberOfTaxAnnuityTags sent in SalaryCountersType.
        /// </summary>
        public TaxQuittanceType ProcessFinished { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxQuittanceType
    {
        public uint NumberOfTaxSalaryTags { get; set; }
        public uint NumberOfTaxAnnuityTags { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class ResponseStateType
    {
        public ResponseCodeType Code { get; set; }
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public enum ResponseCodeType
    {
        /// <summary>
        /// Accepted is the first member (0), so a ResponseState without a Code element reads as
        /// Accepted.
        /// </summary>
        Accepted,
        AcceptedWithWarning,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class CompletionAndResultType
    {
        public CompletionType Completion { get; set; }
        public CredentialsType Credentials { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class CompletionType
    {
        public string Url { get; set; }
        /// <summary>
        /// No DataType is given, so this reads and writes as a full xs:dateTime including the time
        /// of day, unlike the date-only fields of the declaration.
        /// </summary>
        public DateTime ExpiryDate { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class ResultType
    {
        public CredentialsType Credentials { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class CredentialsType
    {
        /// <summary>
        /// The same Key and Password pair serves both CompletionAndResultType and ResultType.
        /// </summary>
        public string Key { get; set; }
        public string Password { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class ErrorResponseType
    {
        /// <summary>
        /// FaultInformation holds the coded fault with its notification lists. EndUserInformation
        /// and DetailInformation are free texts, and either may be null.
        /// </summary>
        public FaultInformationType FaultInformation { get; set; }
        public string EndUserInformation { get; set; }
        public string DetailInformation { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class FaultInformationType
    {
        public FaultStateType FaultState { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class FaultStateType
    {
        /// <summary>
        /// Code reads as ValidationInvalidDocument (0) if absent. This is the only notification
        /// holder with an Error list; the others carry only Info and Warning.
        /// </summary>
        public FaultCodeType Code { get; set; }
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        [XmlElement("Error")] public NotificationType1[] Error { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public enum FaultCodeType
    {
        ValidationInvalidDocument,
        ValidationIncomprehensiveData,
        FormalValidationFailed,
        Other,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class NotificationType1
    {
        /// <summary>
        /// Has the same three fields as the declaration's NotificationType but is a separate type
        /// in the service namespace, so the two are not interchangeable. QualityLevel reuses the
        /// declaration enum and reads Undefined (0) when missing.
        /// </summary>
        public QualityLevelType QualityLevel { get; set; }
        public string DescriptionCode { get; set; }
        public string Description { get; set; }
    }

    // Results

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class SalaryResultType
    {
        /// <summary>
        /// Each element maps to its own type, so after reading, the runtime type of Item names the
        /// institution kind; for example, an UVGLAA element gives an UVGLAASalaryResultType. Item
        /// is null if the reply held none.
        /// </summary>
        [XmlElement("AHVAVS", typeof(AHVAVSSalaryResultType))]
        [XmlElement("FAKCAF", typeof(FAKCAFSalaryResultType))]
        [XmlElement("UVGLAA", typeof(UVGLAASalaryResultType))]
        [XmlElement("UVGZLAAC", typeof(UVGZLAACSalaryResultType))]
        [XmlElement("KTGAMC", typeof(KTGAMCSalaryResultType))]
        [XmlElement("BVGLPP", typeof(BVGLPPSalaryResultType))]
        [XmlElement("TaxAtSource", typeof(TaxAtSourceSalaryResultType))]
        [XmlElement("Statistic", typeof(StatisticSalaryResultType))]
        public object Item { get; set; }
    }

    /// <summary>
    /// Result not yet available: the declaration still awaits its completion.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class ResultStateBaseType
    {
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AHVAVSSalaryResultType
    {
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        /// <summary>
        /// LookupResult carries a ResultStateBaseType, which the enum also calls NOCOMPLETION.
        /// Every element here has its own type, so after reading, ItemElementName and the type of
        /// Item agree.
        /// </summary>
        [XmlElement("LookupResult", typeof(ResultStateBaseType))]
        [XmlElement("ErrorResponse", typeof(ErrorResponseType))]
        [XmlElement("NotSupported", typeof(EmptyType))]
        [XmlElement("AHVAVSProcessing", typeof(AHVAVSProcessingType))]
        [XmlElement("AHVAVSSalary", typeof(AHVAVSSuccessType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore] public ItemChoiceType4 ItemElementName { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes, IncludeInSchema = false)]
    public enum ItemChoiceType4
    {
        /// <summary>
        /// In ItemChoiceType4 through ItemChoiceType8, the five states have values 0 to 4 in the
        /// same order under the same upper-case aliases: NOCOMPLETION 0, ERROR 1, NOTSUPPORTED 2,
        /// PROCESSING 3, SUCCESS 4.
        /// </summary>
        LookupResult,
        ErrorResponse,
        NotSupported,
        AHVAVSProcessing,
        AHVAVSSalary,
        NOCOMPLETION = LookupResult,
        ERROR = ErrorResponse,
        NOTSUPPORTED = NotSupported,
        PROCESSING = AHVAVSProcessing,
        SUCCESS = AHVAVSSalary,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AHVAVSProcessingType
    {
        /// <summary>
        /// Each ...ProcessingType carries only this full date-and-time at which a result is
        /// expected.
        /// </summary>
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AHVAVSSuccessType
    {
        /// <summary>
        /// Items is a sequence in which each entry's runtime type gives its element: DateTime for
        /// ChangesConsideredUpTo, AHVAVSPersonsType for Persons, AHVAVSSummaryType for Summary.
        /// Find a part by its type, since its index depends on which elements came.
        /// </summary>
        [XmlElement("ChangesConsideredUpTo", typeof(DateTime))]
        [XmlElement("Persons", typeof(AHVAVSPersonsType))]
        [XmlElement("Summary", typeof(AHVAVSSummaryType))]
        public object[] Items { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AHVAVSPersonsType
    {
        [XmlElement("Person")] public AHVAVSPersonType[] Person { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AHVAVSPersonType
    {
        public string EmployeeNumber { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        /// <summary>
        /// Reuses the declaration namespace's category type with its optional Entry and Withdrawal
        /// dates.
        /// </summary>
        public DeclarationCategoryGeneralType DeclarationCategory { get; set; }
        public ProcessType Process { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public enum ProcessType
    {
        /// <summary>
        /// Done is 0, so a person without a Process element reads as Done.
        /// </summary>
        Done,
        Partial,
        Faulty,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AHVAVSSummaryType
    {
        public uint NumberOfPersonTags { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class FAKCAFSalaryResultType
    {
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        /// <summary>
        /// Uses the same five-state pattern as AHVAVSSalaryResultType but with plain element names;
        /// PendingProcessingByThirdParty is the NOCOMPLETION state.
        /// </summary>
        [XmlElement("PendingProcessingByThirdParty", typeof(ResultStateBaseType))]
        [XmlElement("Error", typeof(ErrorResponseType))]
        [XmlElement("NotSupported", typeof(EmptyType))]
        [XmlElement("Processing", typeof(FAKCAFProcessingType))]
        [XmlElement("Success", typeof(FAKCAFSuccessType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore] public ItemChoiceType8 ItemElementName { get; set; }
    }

    /// <summary>
    /// FAK result state; ELMDir also uses it as the common result state of all institutions.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.ServiceTypes, IncludeInSchema = false)]
    public enum ItemChoiceType8
    {
        PendingProcessingByThirdParty,
        Error,
        NotSupported,
        Processing,
        Success,
        /// <summary>
        /// Because the values match, a cast by number between these result enums keeps the state.
        /// For example, ItemChoiceType5.UVGLAASuccess (4) cast to this type gives Success, and also
        /// SUCCESS.
        /// </summary>
        NOCOMPLETION = PendingProcessingByThirdParty,
        ERROR = Error,
        NOTSUPPORTED = NotSupported,
        PROCESSING = Processing,
        SUCCESS = Success,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class FAKCAFProcessingType
    {
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class FAKCAFSuccessType
    {
        /// <summary>
        /// Reuses the request's per-canton total type from FAKCAFTotalsType, one entry per canton,
        /// with no wrapper element.
        /// </summary>
        [XmlElement("FAKCAFQuittanceWithoutCompletion")] public TotalFAKCAFPerCantonType[] FAKCAFQuittanceWithoutCompletion { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGLAASalaryResultType
    {
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        /// <summary>
        /// Two processing elements exist here. UVGLAAProcessing maps to the content-free
        /// ResultStateBaseType (NOCOMPLETION), and UVGLAAProcessing1 maps to UVGLAAProcessingType
        /// with an ExpectedAvailability (PROCESSING).
        /// </summary>
        [XmlElement("UVGLAAProcessing", typeof(ResultStateBaseType))]
        [XmlElement("UVGLAAError", typeof(ErrorResponseType))]
        [XmlElement("UVGLAANotSupported", typeof(EmptyType))]
        [XmlElement("UVGLAAProcessing1", typeof(UVGLAAProcessingType))]
        [XmlElement("UVGLAASuccess", typeof(UVGLAASuccessType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore] public ItemChoiceType5 ItemElementName { get; set; }
    }

    /// <summary>
    /// UVGLAAProcessing: awaiting completion; UVGLAAProcessing1: in processing.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.ServiceTypes, IncludeInSchema = false)]
    public enum ItemChoiceType5
    {
        UVGLAAProcessing,
        UVGLAAError,
        UVGLAANotSupported,
        UVGLAAProcessing1,
        UVGLAASuccess,
        NOCOMPLETION = UVGLAAProcessing,
        ERROR = UVGLAAError,
        NOTSUPPORTED = UVGLAANotSupported,
        PROCESSING = UVGLAAProcessing1,
        SUCCESS = UVGLAASuccess,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGLAAProcessingType
    {
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGLAASuccessType
    {
        public UVGLAATotalsConsumerType UVGLAAQuittanceWithoutCompletion { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGLAATotalsConsumerType
    {
        /// <summary>
        /// The same four figures appear in the request's UVGLAATotalsType. Both sides share
        /// UVGLAABranchTotalType for the branch lines.
        /// </summary>
        public int NumberOfFemalePersons { get; set; }
        public int NumberOfMalePersons { get; set; }
        [XmlElement("UVGLAABranchTotals")] public UVGLAABranchTotalType[] UVGLAABranchTotals { get; set; }
        public decimal UVGLAAMasterTotal { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGLAABranchTotalType
    {
        /// <summary>
        /// Although declared in the service namespace, this type is also used inside the
        /// declaration's UVGLAATotalsType.
        /// </summary>
        public string BranchIdentifier { get; set; }
        public UVGLAABranchSexTotalsType FemaleTotals { get; set; }
        public UVGLAABranchSexTotalsType MaleTotals { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGLAABranchSexTotalsType
    {
        public decimal BUAPTotal { get; set; }
        public decimal NBUBUANPAPTotal { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGZLAACSalaryResultType
    {
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        [XmlElement("UVGZLAACProcessing", typeof(ResultStateBaseType))]
        [XmlElement("UVGZLAACError", typeof(ErrorResponseType))]
        [XmlElement("UVGZLAACNotSupported", typeof(EmptyType))]
        [XmlElement("UVGZLAACProcessing1", typeof(UVGZLAACProcessingType))]
        [XmlElement("UVGZLAACSuccess", typeof(UVGZLAACSuccessType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore] public ItemChoiceType6 ItemElementName { get; set; }
    }

    /// <summary>
    /// UVGZLAACProcessing: awaiting completion; UVGZLAACProcessing1: in processing.
    /// </summary>
    [XmlType(Namespace = SchemaNamespaces.ServiceTypes, IncludeInSchema = false)]
    public enum ItemChoiceType6
    {
        UVGZLAACProcessing,
        UVGZLAACError,
        UVGZLAACNotSupported,
        UVGZLAACProcessing1,
        UVGZLAACSuccess,
        NOCOMPLETION = UVGZLAACProcessing,
        ERROR = UVGZLAACError,
        NOTSUPPORTED = UVGZLAACNotSupported,
        PROCESSING = UVGZLAACProcessing1,
        SUCCESS = UVGZLAACSuccess,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGZLAACProcessingType
    {
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGZLAACSuccessType
    {
        public UVGZLAACTotalsConsumerType UVGZLAACQuittanceWithoutCompletion { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class UVGZLAACTotalsConsumerType
    {
        /// <summary>
        /// GenericCategoryTotalType comes from the declaration namespace and is shared with the
        /// KTGAMC result and with the request's totals.
        /// </summary>
        [XmlElement("UVGZLAACCategoryTotals")] public GenericCategoryTotalType[] UVGZLAACCategoryTotals { get; set; }
        public decimal UVGZLAACMasterTotal { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class KTGAMCSalaryResultType
    {
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        [XmlElement("PendingProcessingByThirdParty", typeof(ResultStateBaseType))]
        [XmlElement("Error", typeof(ErrorResponseType))]
        [XmlElement("NotSupported", typeof(EmptyType))]
        [XmlElement("Processing", typeof(KTGAMCProcessingType))]
        [XmlElement("Success", typeof(KTGAMCSuccessType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore] public ItemChoiceType7 ItemElementName { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes, IncludeInSchema = false)]
    public enum ItemChoiceType7
    {
        PendingProcessingByThirdParty,
        Error,
        NotSupported,
        Processing,
        Success,
        NOCOMPLETION = PendingProcessingByThirdParty,
        ERROR = Error,
        NOTSUPPORTED = NotSupported,
        PROCESSING = Processing,
        SUCCESS = Success,
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class KTGAMCProcessingType
    {
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class KTGAMCSuccessType
    {
        public KTGAMCTotalsConsumerType KTGAMCQuittanceWithoutCompletion { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class KTGAMCTotalsConsumerType
    {
        /// <summary>
        /// Unlike the request's KTGAMCTotalsType, this has no master total, only the category
        /// lines.
        /// </summary>
        [XmlElement("KTGAMCCategoryTotals")] public GenericCategoryTotalType[] KTGAMCCategoryTotals { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class BVGLPPSalaryResultType
    {
        /// <summary>
        /// There is no choice identifier and no NotSupported element, so the state comes from the
        /// runtime type of Item, with BVGLPPMinimalResultStateType meaning pending. This result
        /// also has no Info or Warning lists.
        /// </summary>
        [XmlElement("PendingProcessingByThirdParty", typeof(BVGLPPMinimalResultStateType))]
        [XmlElement("Error", typeof(ErrorResponseType))]
        [XmlElement("Processing", typeof(BVGLPPProcessingType))]
        [XmlElement("Success", typeof(BVGLPPSuccessType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class BVGLPPMinimalResultStateType
    {
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class BVGLPPProcessingType
    {
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class BVGLPPSuccessType
    {
        public DateTime ChangesConsideredUpTo { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class StatisticSalaryResultType
    {
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        /// <summary>
        /// Follows the BVGLPP pattern with notification lists added. StatisticSuccessType has no
        /// content, so a success carries no figures.
        /// </summary>
        [XmlElement("PendingProcessingByThirdParty", typeof(ResultStateBaseType))]
        [XmlElement("Error", typeof(ErrorResponseType))]
        [XmlElement("Processing", typeof(StatisticProcessingType))]
        [XmlElement("Success", typeof(StatisticSuccessType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class StatisticProcessingType
    {
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class StatisticSuccessType
    {
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceSalaryResultType
    {
        [XmlElement("Info")] public NotificationType1[] Info { get; set; }
        [XmlElement("Warning")] public NotificationType1[] Warning { get; set; }
        /// <summary>
        /// Follows the same four-state pattern read by the type of Item, with its own content-free
        /// pending type.
        /// </summary>
        [XmlElement("PendingProcessingByThirdParty", typeof(TaxAtSourceMinimalResultStateType))]
        [XmlElement("Error", typeof(ErrorResponseType))]
        [XmlElement("Processing", typeof(TaxAtSourceProcessingType))]
        [XmlElement("Success", typeof(TaxAtSourceResultSuccessType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceMinimalResultStateType
    {
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceProcessingType
    {
        public DateTime ExpectedAvailability { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceResultSuccessType
    {
        /// <summary>
        /// Items is a sequence picked by type, as in AHVAVSSuccessType: DateTime, totals or
        /// persons.
        /// </summary>
        [XmlElement("ChangesConsideredUpTo", typeof(DateTime))]
        [XmlElement("TaxAtSourceTotals", typeof(TaxAtSourceTotalsConsumerType))]
        [XmlElement("Persons", typeof(TaxAtSourcePersonsType))]
        public object[] Items { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceTotalsConsumerType
    {
        public TaxAtSourceTotalsMonthType TotalMonth { get; set; }
        /// <summary>
        /// Zero or more CorrectionMonth lines sit between the month and year totals, reusing the
        /// request's month and period types.
        /// </summary>
        [XmlElement("CorrectionMonth")] public TaxAtSourceTotalsCorrectionMonthType[] CorrectionMonth { get; set; }
        public TaxAtSourceTotalsPeriodType TotalYear { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourcePersonsType
    {
        [XmlElement("Person")] public TaxAtSourcePersonType[] Person { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourcePersonType
    {
        public string EmployeeNumber { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        [XmlElement("TaxAtSourceSalary")] public TaxAtSourceSalaryConsumerType[] TaxAtSourceSalaries { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceSalaryConsumerType
    {
        /// <summary>
        /// CurrentConfirmed is a presence flag: a non-null EmptyType1 means the element came.
        /// Correction lists that salary's corrections without a wrapper.
        /// </summary>
        public EmptyType1 CurrentConfirmed { get; set; }
        [XmlElement("Correction")] public CorrectionResultType[] Correction { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class CorrectionResultType
    {
        /// <summary>
        /// Reversal and AwaitCorrectionFromCompany map to different types, so the type of Item
        /// tells which one was sent.
        /// </summary>
        [XmlElement("Reversal", typeof(ReversalResultType))]
        [XmlElement("AwaitCorrectionFromCompany", typeof(AwaitCorrectionFromCompanyType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class ReversalResultType
    {
        /// <summary>
        /// Month is a plain string here, while the request's months go through gYearMonth-typed
        /// strings.
        /// </summary>
        public string Month { get; set; }
        public TaxAtSourceAmountsType Old { get; set; }
        public TaxAtSourceAmountsType New { get; set; }
        [XmlElement("Comment")] public NotificationType[] Comment { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceAmountsType
    {
        public decimal TaxableEarning { get; set; }
        public decimal TaxAtSource { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AwaitCorrectionFromCompanyType
    {
        /// <summary>
        /// ValidAsOf is text, and TaxAtSourceCategory and Comment reuse declaration types.
        /// </summary>
        public string ValidAsOf { get; set; }
        public TaxAtSourceCategoryType TaxAtSourceCategory { get; set; }
        [XmlElement("Comment")] public NotificationType[] Comment { get; set; }
    }

    // Customer identifications as shown per institution

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class AHVAVSCustomerIdentificationConsumerType
    {
        /// <summary>
        /// These identification types mirror the declaration's field for field but sit in the
        /// service namespace and carry no institutionID attribute.
        /// </summary>
        public string AKCCBranchNumber { get; set; }
        public string AKCCCustomerNumber { get; set; }
        public string AKCCSubNumber { get; set; }
        public string Comment { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class FAKCAFCustomerIdentificationConsumerType
    {
        public string FAKCAFBranchNumber { get; set; }
        public string FAKCAFCustomerNumber { get; set; }
        public string FAKCAFSubNumber { get; set; }
        public string Comment { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class BaseCustomerIdentificationMultiConsumerType
    {
        public string InsuranceID { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string CustomerIdentity { get; set; }
        public string ContractIdentity { get; set; }
    }

    [XmlType(Namespace = SchemaNamespaces.ServiceTypes)]
    public class TaxAtSourceCustomerIdentificationConsumerType
    {
        /// <summary>
        /// CantonID is a value-type enum with no flag, so a missing element reads as AG.
        /// </summary>
        public CantonAddressType CantonID { get; set; }
        public string CustomerIdentity { get; set; }
        public string PayrollUnit { get; set; }
    }
}
