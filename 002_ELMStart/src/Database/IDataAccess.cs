using System.Data;

namespace ELMStart.Database
{
    /// <summary>
    /// Read access to the payroll data, one DataTable per payroll table.
    /// </summary>
    public interface IDataAccess
    {
        void Init(string appDataPath);

        DataTable Tbl(string name);
    }
}
