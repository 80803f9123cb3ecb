using System;
using System.Data;
using ELMStart.Helper;

namespace ELMStart.DataProcessing.Totals.Base
{
    /// <summary>
    /// Totals of one insurance over all persons, written into the declaration by DoTotals.
    /// </summary>
    abstract class InsuranceTotalsBase
    {
        protected SalaryDeclarationType m_SD;

        protected InsuranceTotalsBase(SalaryDeclarationType SD)
        {
            m_SD = SD;
        }

        public abstract void DoTotals();

        /// <summary>
        /// Customer identification of an institution, read through the deduction that first
        /// brought salaries to it: insurance and customer number and name from the institution,
        /// the contract from the deduction's policy.
        /// </summary>
        protected static GenericCustomerIdentificationMultiType GenericInstitution(string InstitutionId, string DeductionCode)
        {
            DataRow ded = Tools.GetDeduction(Program.ELMMain.DB, DeductionCode);
            DataRow ins = Tools.GetInstitution(Program.ELMMain.DB, Convert.ToInt32(ded["InsId"].ToString()));
            return new GenericCustomerIdentificationMultiType
            {
                institutionID = InstitutionId,
                InsuranceID = ins["VersNum"].ToString(),
                InsuranceCompanyName = ins["Name"].ToString(),
                CustomerIdentity = ins["CustomerNum"].ToString(),
                ContractIdentity = ded["Policy"].ToString()
            };
        }

        protected static ControlsMultiType Job(string InstitutionId)
        {
            return new ControlsMultiType { institutionIDRef = InstitutionId, ProcessByDistributor = true };
        }
    }
}
