/*
 * Holds the running UVG figures for one institution: branch totals, master total, male and female
 * person counts, and deduction code. The constructor starts everything empty or at zero, so
 * amounts can be added straight away.
 */
using System.Collections.Generic;
using ELMStart.DataProcessing.Totals.Base;
using ELMStart.Helper;

namespace ELMStart.DataProcessing.Totals
{
    public class UvgTotalType
    {
        public string InstitutionId;
        public List<UVGLAABranchTotalType> BranchList;
        public decimal MasterTotal;
        public int NumberOfMalePersons;
        public int NumberOfFemalePersons;
        public string DeductionCode;

        public UvgTotalType()
        {
            InstitutionId = string.Empty;
            BranchList = new List<UVGLAABranchTotalType>();
            MasterTotal = Tools.Cvt2DecimalForm(0);
            NumberOfMalePersons = 0;
            NumberOfFemalePersons = 0;
            DeductionCode = string.Empty;
        }
    }
}
