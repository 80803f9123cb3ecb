/*
 * Declares the per-person reads a withholding tax visitor needs: cantons, residence, denomination,
 * civil status, partner, children, addresses, tax code periods and recapitulated salary and tax
 * figures. No member takes a person argument, so the person comes only from Pid. Most reads are
 * keyed by a canton, a month or both. Nullable returns (entry and withdrawal reasons, child dates,
 * other activities, concubinage) let a caller get no value.
 */
using System;
using System.Collections.Generic;
using ELMStart.Model;

namespace ELMStart.DataProcessing.Base
{
    /// <summary>
    /// The withholding tax (QST) figures of the person set in Pid, as QstVisitor reads them.
    /// </summary>
    public interface IQstCalculator
    {
        /// <summary>
        /// Setter only, so a caller sets the person before any read.
        /// </summary>
        string Pid { set; }
        List<CantonData> CantonList(DateTime qstMonth);
        int GetMunicipalityId(CantonData canton, DateTime qstMonth);
        object[] GetResidence(DateTime qstMonth);
        DenominationType GetDenomination();
        CivilStatusType GetCivilStatus();
        /// <summary>
        /// The nullable result means a caller must handle a canton and month without an entry
        /// reason.
        /// </summary>
        DeclarationCategoryReasonEntryType? GetEntryReason(CantonData canton, DateTime qstMonth);
        DateTime GetValidAsOfEntry(DateTime qstMonth);
        bool HasMutationReason(DeclarationCategoryReasonMutationType reason, DateTime qstMonth);
        DeclarationCategoryReasonWithdrawalType? GetWithdrawalReason(CantonData canton, DateTime qstMonth);
        /// <summary>
        /// Takes a from and to range rather than a single month.
        /// </summary>
        DateTime GetExitDate(DateTime from, DateTime to);
        SocialInsuranceIdentificationType GetSocialInsuranceIdentificationPartner();
        string GetLastNamePartner();
        string GetFirstNamePartner();
        DateTime GetDateOfBirthPartner();
        /// <summary>
        /// The ids in this list are the childId arguments of the child members below.
        /// </summary>
        List<int> GetChildList();
        string GetChildFirstName(int childId);
        string GetChildLastName(int childId);
        /// <summary>
        /// The child dates are nullable, unlike the partner's date of birth.
        /// </summary>
        DateTime? GetChildBirthdate(int childId);
        DateTime? GetChildStartDate(int childId);
        DateTime? GetChildEndDate(int childId);
        /// <summary>
        /// When true, the separate address members apply; both address sets split into street,
        /// complementary line, zip code, city and country.
        /// </summary>
        bool GetIsSeparateAddress();
        string GetStreetSeparateAddress();
        string GetComplementaryLineSeparateAddress();
        string GetZipCodeSeparateAddress();
        string GetCitySeparateAddress();
        string GetCountrySeparateAddress();
        string GetStreetResidenceAddress();
        string GetComplementaryLineResidenceAddress();
        string GetZipCodeResidenceAddress();
        string GetCityResidenceAddress();
        string GetCountryResidenceAddress();
        List<TaxCodePeriodItem> GetPeriodsForCanton(DateTime qstMonth, CantonData canton, bool considerTaxCodeChange);
        int GetIncomeTypePartner();
        /// <summary>
        /// Returns a string, not a number, though it counts workdays.
        /// </summary>
        string WorkdaysInCHCumulative(TimePeriodType period, CantonData canton);
        EmptyType1 GetAnnuity();
        EmploymentType GetEmployment();
        OtherActivitiesType? GetOtherActivities();
        ConcubinageType? GetConcubinage(DateTime qstMonth);
        EmploymentType GetEmploymentPartner();
        CantonAndEXType GetWorkplacePartner();
        DateTime GetStartPartner();
        DateTime GetEndPartner();
        EmptyType1 HasGrantTaxCode(DateTime qstMonth);
        string GetWorkplaceId(CantonData canton, DateTime qstMonth);
        string GetSpecialCode(DateTime qstMonth);
        decimal GetRecapFigureForCanton(TimePeriodType period, CantonData canton, int figure);
        decimal GetSalaryRecapByFigure(TimePeriodType period, CantonData canton, int taxFigure);
        string GetQstCode(DateTime qstMonth);
        decimal GetTaxableEarning(CantonData canton, DateTime qstMonth);
        decimal GetAscertainedTaxableEarning(CantonData canton, DateTime qstMonth);
        decimal GetTaxAtSource(CantonData canton, DateTime qstMonth);
        decimal GetComission(DateTime qstMonth, CantonData canton);
        /// <summary>
        /// Keyed only by an end date, with no canton.
        /// </summary>
        decimal GetLastTaxRate(DateTime until);
        CorrectionRecordGroup[] GetCorrectionRecords(DateTime keyDate, CantonData canton);
        bool HasPostpaymentSpecial(DateTime qstMonth);
        bool CheckConditionsForCurrent(CantonData canton, DateTime qstMonth);
    }
}
