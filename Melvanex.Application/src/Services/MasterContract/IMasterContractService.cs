/*
 * Declares master contract lookup, date updates, archiving and statistics, plus attachment
 * handling: listing, downloading, uploading and deleting documents and reading localized
 * attachment types. Document members take the master contract id first and the attachment id
 * second.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.AttachmentTypeAgg;
using Melvanex.Application.DTO.GlobalStatsAgg;
using Melvanex.Application.DTO.MasterContractAgg;
using Melvanex.DataAccess.ServiceAgents.File;

namespace Melvanex.Application.Services.MasterContract
{
    public interface IMasterContractService
    {
        Task<MasterContractDTO> GetAsync(int contractId);
        Task<IEnumerable<MasterContractAttachmentDTO>> GetAttachments(int masterContractId);
        Task<DocumentFile> GetDocument(int masterContractId, int attachmentId);
        Task<MasterContractAttachmentDTO> UploadDocument(int masterContractId, int documentTypeId, DocumentFile attachmentFile);
        Task DeleteDocument(int masterContractId, int attachmentId);
        Task<IEnumerable<AttachmentTypeDTO>> GetAttachmentTypeLocalizations();
        Task<AttachmentTypeDTO> GetAttachmentTypeLocalization(int attachmentTypeId, int localeId);
        Task<MasterContractDTO> UpdateDatesAsync(UpdateMasterContractDatesRequest request);
        Task<MasterContractDTO> Archive(int id);
        Task<MasterContractDTO> UnArchive(int id);
        /// <summary>
        /// Takes GlobalStatsCriteria, not the contract search criteria used by other services.
        /// </summary>
        Task<TenantsGlobalStatsDTO> GetGlobalStatsAsync(GlobalStatsCriteria searchCriteria);
    }
}
