/*
 * Looks up a registration by token and confirms an invitation, reporting the outcome as a bool.
 */
using System.Threading.Tasks;
using Melvanex.Application.DTO.RegistrationAgg;


namespace Melvanex.Application.Services.Registration
{
    public interface IRegistrationService
    {
        Task<RegistrationDTO> GetByToken(string token);
        Task<bool> ConfirmInvitation(ConfirmInvitationRequest request);
    }
}
