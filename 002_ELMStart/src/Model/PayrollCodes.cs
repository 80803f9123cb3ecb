namespace ELMStart.Model
{
    /// <summary>
    /// Kind of a withholding tax history row (Qhi.RecordType).
    /// </summary>
    public enum RecordType
    {
        Salary = 1,
        Calculated = 2,
        Correction = 3
    }

    /// <summary>
    /// State of a correction row (Qhi.State); only synchronized corrections are declared.
    /// </summary>
    public enum CorrectionState
    {
        Synchronized = 1
    }

    /// <summary>
    /// Residence type of a withholding tax history row (Qhi.PermRetType).
    /// </summary>
    public enum PermRetType
    {
        Income = 1
    }

    /// <summary>
    /// Sign with which a result row's salary enters a sum (Res.SatEffect).
    /// </summary>
    public enum SalEffect
    {
        plus = 1,
        minus = 2
    }
}
