using ELMStart.ELM;

namespace ELMStart.Enum
{
    /// <summary>
    /// Wage-type parameter keys of the FAK and KTG declarations (swissdec.par).
    /// </summary>
    public enum ElmParamIdEnum
    {
        FAK_Lohn1SalaryTypes = ElmParameter.Sat_Fak_Base,
        FAK_Lohn2SalaryTypes = ElmParameter.Sat_Fak_FamilyFee,
        KTG_ReferenceSalarySalaryTypes = ElmParameter.Sat_Ktg_KtgBase,
        KTG_Lohn1SalaryTypes = ElmParameter.Sat_Ktg_Ktg1Salary,
        KTG_Lohn2SalaryTypes = ElmParameter.Sat_Ktg_Ktg2Salary
    }

    /// <summary>
    /// Kind of a person's deduction (Ped.Type); Fugzs deductions give no FAK period.
    /// </summary>
    public enum InstiTypeEnum
    {
        Fugzs = 1
    }

    /// <summary>
    /// A person's gender (Per.Gender).
    /// </summary>
    public enum PersonGenderEnum
    {
        MALE = 1001,
        FEMALE = 1002
    }
}
