using ELMStart.Model;

namespace ELMStart.DataProcessing.Totals.Base
{
    /// <summary>
    /// Sums the withholding tax (QST) figures per canton over all persons and turns them into the
    /// declaration's totals, counters, institutions and jobs.
    /// </summary>
    public interface IQstTotalizer
    {
        void AddTotalsCurrentMonth(QstSalaryTotals totalsCurrent, CantonData canton);
        void AddCorrections(QstSalaryTotals correction, CantonData canton);
        void AddTotalsYear(QstSalaryTotals totals, CantonData canton);
        void IncrementTaxAtSourceSalaryCounter();
        TaxAtSourceTotalsType[] DoTotals();
        uint DoSalaryCounters();
        ControlsMultiType[] DoJob();
        TaxAtSourceCustomerIdentificationType[] DoInstitutions();
    }
}
