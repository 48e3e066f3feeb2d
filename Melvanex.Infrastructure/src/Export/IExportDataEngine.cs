using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Melvanex.Infrastructure.Export
{
    /// <summary>
    /// Writes rows as a spreadsheet with the template's columns.
    /// </summary>
    public interface IExportDataEngine
    {
        Task<Stream> ExportData(ExportDataTemplate template, List<object> rows);
    }
}
