/*
 * Keeps the parameter file swissdec.par as a SettingFile with keys 26000 to 26023, one line per
 * key, holding text values that are mostly comma-separated number lists. The base constructor adds
 * the defaults below and then overlays any values stored in the file. GetDescription maps each key
 * to a localized label from the resource strings, so callers can list every parameter with its
 * text by walking from GetMinKey to GetMaxKey.
 */
using System;

namespace ELMStart.ELM
{
    public class ElmParameter : SettingFile
    {
        private const string paramFileName = "swissdec.par";
        public const int Sat_HasPostPayment = 26000;
        public const int Sat_AhvAlv_AhvBase = 26001;
        public const int Sat_AhvAlv_AhvAllowance = 26002;
        public const int Sat_AhvAlv_AlvBase = 26003;
        public const int Sat_AhvAlv_Alv2Base = 26004;
        public const int Sat_AhvAlv_AlvAllowance = 26005;
        public const int Sat_Fak_Base = 26006;
        public const int Sat_Fak_FamilyFee = 26007;
        public const int Sat_Uvg_GrossIncome = 26008;
        public const int Sat_Uvg_Base = 26009;
        public const int Sat_Uvg_Salary = 26010;
        public const int Sat_Uvgz_GrossIncome = 26011;
        public const int Sat_Uvgz_Uvgz1Salary = 26012;
        public const int Sat_Uvgz_Uvgz2Salary = 26013;
        public const int Sat_Ktg_KtgBase = 26014;
        public const int Sat_Ktg_Ktg1Salary = 26015;
        public const int Sat_Ktg_Ktg2Salary = 26016;
        public const int Sat_Statistics_AmountHours = 26017;
        public const int Sat_Statistics_AmountLessons = 26018;
        public const int Sat_Qst_PercentDeduction = 26019;
        public const int Sat_Qst_ChfDeduction = 26020;
        public const int Sat_Qst_TaxSalary = 26021;
        public const int Sat_Qst_QstSalaryBase = 26022;
        public const int Sat_Fak_ChildAllowancePerAHV = 26023;

        /// <summary>
        /// The folder path is joined by plain concatenation, so it must end with a directory
        /// separator.
        /// </summary>
        public ElmParameter(String configFilePath) : base(configFilePath + ElmParameter.paramFileName)
        {
        }

        protected override void setDefaultValues()
        {
            // Values are kept as text, and multiple entries are comma-separated with no spaces;
            // Sat_Fak_FamilyFee, for example, holds twelve numbers.
            this.settingDictionary.Add(Sat_HasPostPayment, "500");
            this.settingDictionary.Add(Sat_AhvAlv_AhvBase, "49300");
            this.settingDictionary.Add(Sat_AhvAlv_AhvAllowance, "49200,49220");
            this.settingDictionary.Add(Sat_AhvAlv_AlvBase, "49320");
            this.settingDictionary.Add(Sat_AhvAlv_Alv2Base, "49340");
            this.settingDictionary.Add(Sat_AhvAlv_AlvAllowance, "49240");
            this.settingDictionary.Add(Sat_Fak_Base, "49300");
            this.settingDictionary.Add(Sat_Fak_FamilyFee, "30000,30100,30200,30300,31000,31100,31200,31300,32000,32100,33000,33100");
            // It is added out of key order, which does no harm because readFile and writeFile walk
            // keys numerically, not in insertion order.
            this.settingDictionary.Add(Sat_Fak_ChildAllowancePerAHV, "33135");
            this.settingDictionary.Add(Sat_Uvg_GrossIncome, "50000");
            this.settingDictionary.Add(Sat_Uvg_Base, "49040");
            this.settingDictionary.Add(Sat_Uvg_Salary, "49360");
            this.settingDictionary.Add(Sat_Uvgz_GrossIncome, "49050");
            this.settingDictionary.Add(Sat_Uvgz_Uvgz1Salary, "49380");
            this.settingDictionary.Add(Sat_Uvgz_Uvgz2Salary, "49390");
            this.settingDictionary.Add(Sat_Ktg_KtgBase, "49080");
            this.settingDictionary.Add(Sat_Ktg_Ktg1Salary, "49400");
            this.settingDictionary.Add(Sat_Ktg_Ktg2Salary, "49410");
            // Empty defaults are written as empty lines, and on reading they load back as empty
            // strings, not as missing values.
            this.settingDictionary.Add(Sat_Statistics_AmountHours, "");
            this.settingDictionary.Add(Sat_Statistics_AmountLessons, "");
            this.settingDictionary.Add(Sat_Qst_PercentDeduction, "65342,65330");
            this.settingDictionary.Add(Sat_Qst_ChfDeduction, "65345,65340");
            this.settingDictionary.Add(Sat_Qst_TaxSalary, "49460,49480");
            this.settingDictionary.Add(Sat_Qst_QstSalaryBase, "170");
        }

        /// <summary>
        /// Unlike GetValue, an unknown key returns an empty string instead of throwing, and no
        /// label lookup happens.
        /// </summary>
        public string GetDescription(int Key)
        {
            switch (Key)
            {
                case Sat_HasPostPayment:
                    return ELMStart.Properties.Strings.paramHasPostpayment;
                case Sat_AhvAlv_AhvBase:
                    return ELMStart.Properties.Strings.paramAhvBase;
                case Sat_AhvAlv_AhvAllowance:
                    return ELMStart.Properties.Strings.paramAhvAllowance;
                case Sat_AhvAlv_AlvBase:
                    return ELMStart.Properties.Strings.paramAlvBase;
                case Sat_AhvAlv_Alv2Base:
                    return ELMStart.Properties.Strings.paramAlv2Base;
                case Sat_AhvAlv_AlvAllowance:
                    return ELMStart.Properties.Strings.paramAlvAllowance;
                case Sat_Fak_Base:
                    return ELMStart.Properties.Strings.paramFakBase;
                case Sat_Fak_FamilyFee:
                    return ELMStart.Properties.Strings.paramFakFamilyFee;
                case Sat_Uvg_GrossIncome:
                    return ELMStart.Properties.Strings.paramUvgGrossIncome;
                case Sat_Uvg_Base:
                    return ELMStart.Properties.Strings.paramUvgBase;
                case Sat_Uvg_Salary:
                    return ELMStart.Properties.Strings.paramUvgSalary;
                case Sat_Uvgz_GrossIncome:
                    return ELMStart.Properties.Strings.paramUvgzGrossIncome;
                case Sat_Uvgz_Uvgz1Salary:
                    return ELMStart.Properties.Strings.paramUvgz1Salary;
                case Sat_Uvgz_Uvgz2Salary:
                    return ELMStart.Properties.Strings.paramUvgz2Salary;
                case Sat_Ktg_KtgBase:
                    return ELMStart.Properties.Strings.paramKtgBase;
                case Sat_Ktg_Ktg1Salary:
                    return ELMStart.Properties.Strings.paramKtg1Salary;
                case Sat_Ktg_Ktg2Salary:
                    return ELMStart.Properties.Strings.paramKtg2Salary;
                case Sat_Statistics_AmountHours:
                    return ELMStart.Properties.Strings.paramAmountHours;
                case Sat_Statistics_AmountLessons:
                    // The resource name is used as it stands in the Strings resources.
                    return ELMStart.Properties.Strings.paramAmountLessions;
                case Sat_Qst_PercentDeduction:
                    return ELMStart.Properties.Strings.paramQstPercentDeduction;
                case Sat_Qst_ChfDeduction:
                    return ELMStart.Properties.Strings.paramQstChfDeduction;
                case Sat_Qst_TaxSalary:
                    return ELMStart.Properties.Strings.paramQstSalary;
                case Sat_Qst_QstSalaryBase:
                    return ELMStart.Properties.Strings.paramQstBase;
                case Sat_Fak_ChildAllowancePerAHV:
                    return ELMStart.Properties.Strings.paramChildAllowanceByAHV;
                default: return String.Empty;
            }
        }

    }
}
