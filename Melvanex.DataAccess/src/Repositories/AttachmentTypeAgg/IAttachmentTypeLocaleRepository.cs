using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AttachmentTypeAgg;

namespace Melvanex.DataAccess.Repositories.AttachmentTypeAgg
{
    /// <summary>
    /// Localized attachment type names.
    /// </summary>
    public interface IAttachmentTypeLocaleRepository : IRepository<AttachmentTypeLocale>
    {
    }
}
