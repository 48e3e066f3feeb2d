using System.Collections.Generic;

namespace Melvanex.Infrastructure.Export
{
    /// <summary>
    /// The columns of one exported list, in the order they are added.
    /// </summary>
    public class ExportDataTemplate
    {
        public List<ExportDataTemplateField> Columns { get; } = new List<ExportDataTemplateField>();
    }

    /// <summary>
    /// One column: its heading, the row property it shows, its width and an optional format.
    /// </summary>
    public class ExportDataTemplateField
    {
        public string ColumnName { get; set; }
        public string PropertyName { get; set; }
        public int ColumnWidth { get; set; }
        public string ColumnFormat { get; set; }
    }
}
