/*
 * Turns a column template and a list of objects into an in-memory .xlsx stream, filling the sheet
 * one column at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Melvanex.Infrastructure.Logging.Base;
using OfficeOpenXml;

namespace Melvanex.Infrastructure.Export
{
    /// <summary>
    /// Writes rows as an .xlsx workbook (EPPlus): one sheet, a heading row from the template's
    /// ColumnName, then one row per object with each column's PropertyName read by reflection.
    /// </summary>
    public class ExportDataEngine : IExportDataEngine
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public Task<Stream> ExportData(ExportDataTemplate template, List<object> rows)
        {
            Logger.Debug($"ExportDataEngine: export {rows.Count} rows in {template.Columns.Count} columns");

            using (var package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add("Export");
                // EPPlus cells are 1-based: column c shows template.Columns[c - 1], row 1 holds
                // the headings and data starts at row 2. With 3 rows and 2 columns, the filled
                // range is A1:B4.
                for (var c = 1; c <= template.Columns.Count; c++)
                {
                    var field = template.Columns[c - 1];
                    sheet.Cells[1, c].Value = field.ColumnName;
                    sheet.Column(c).Width = field.ColumnWidth;
                    if (field.ColumnFormat != null)
                    {
                        sheet.Column(c).Style.Numberformat.Format = field.ColumnFormat;
                    }

                    for (var r = 0; r < rows.Count; r++)
                    {
                        // Each row's type must have a public property named PropertyName;
                        // otherwise GetProperty returns null and this line throws. Rows may be of
                        // different types, because the property is looked up per row.
                        sheet.Cells[r + 2, c].Value = rows[r].GetType().GetProperty(field.PropertyName).GetValue(rows[r]);
                    }
                }

                // The bytes are taken before the package is disposed, and the returned
                // MemoryStream starts at position 0. All work is done synchronously, so the task
                // is already complete.
                return Task.FromResult<Stream>(new MemoryStream(package.GetAsByteArray()));
            }
        }
    }
}
