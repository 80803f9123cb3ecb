using ELMStart.ELM;

namespace ELMStart.Core
{
    /// <summary>
    /// The elm.cfg keys the PDF export reads and writes.
    /// </summary>
    public enum EnumELMConfigValues
    {
        ReportPath = ElmCfg.ReportPath
    }
}
