/*
 * Gives generic repository access to the localized attachment type names in the
 * AttachmentTypeLocales table.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AttachmentTypeAgg;

namespace Melvanex.DataAccess.Repositories.AttachmentTypeAgg
{
    /// <summary>
    /// Localized attachment type names, table "attachmenttypelocales".
    /// </summary>
    public class AttachmentTypeLocaleRepository : Repository<AttachmentTypeLocale>, IAttachmentTypeLocaleRepository
    {
        /// <summary>
        /// Passes only the table name and the connection name, DefaultConnectionName by default, to
        /// the base.
        /// </summary>
        public AttachmentTypeLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("AttachmentTypeLocales", connectionStringName)
        {
        }
    }
}
