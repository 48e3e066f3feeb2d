/*
 * Creates and lists comments on a master contract. Both operations first load the contract by id,
 * throw NotFoundException when it is absent, and call the security service with that contract
 * before touching comments. Creation inserts the comment inside a repository context, publishes
 * ContractCommentCreatedEvent, then reads the stored comment back with its user information and
 * maps it to the returned DTO. Listing passes the offset and count to the repository and maps the
 * resulting page through the type adapter.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using Melvanex.Application.DTO.ContractCommentAgg;
using Melvanex.Domain.Events.ContractComment;
using Melvanex.Application.TypeAdapter;
using Melvanex.Domain.Aggregates.ContractCommentAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Application.Context;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.DataAccess.Repositories.ContractCommentAgg;
using Melvanex.DataAccess.Repositories.MasterContractAgg;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.ContractComment
{
    public class ContractCommentService : IContractCommentService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly IContractCommentRepository _commentRepository;
        private readonly IMasterContractRepository _masterContractRepository;
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        public ContractCommentService(IContractCommentRepository commentRepository, IMasterContractRepository masterContractRepository, ISecurityService securityService, IUserContext<int> userContext, ITypeAdapter typeAdapter, IEventBus eventBus)
        {
            _commentRepository = commentRepository;
            _masterContractRepository = masterContractRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
        }

        public async Task<ContractCommentDto> CreateAsync(ContractCommentRequest request)
        {
            Logger.Debug($"ContractCommentService: Creating new comment async " +
                         $", contractId = {request.MasterContractId}, " +
                         $"body={request.Body}.");
            
            // The contract is loaded first because its Id and BrokerId are copied onto the new
            // comment and it is the object handed to the security check.
            var mc = await _masterContractRepository.FindByIdAsync(request.MasterContractId);
            if (mc == null)
            {
                throw new NotFoundException($"Unable to find master contract Id {request.MasterContractId}");
            }
            // The AddComment activity is checked only after the contract is found and before the
            // comment is built or stored.
            _securityService.CanDo(Activities.ContractAgg.AddComment, mc);
            
            
            // The body is HTML-encoded once here, before storage, so what is saved and returned is
            // already encoded; encoding it again on output would double it, for example "&lt;"
            // becoming "&amp;lt;".
            var comment = new Melvanex.Domain.Aggregates.ContractCommentAgg.ContractComment()
            {                
                BrokerId = mc.BrokerId,
                MasterContractId = mc.Id,
                Body = WebUtility.HtmlEncode(request.Body),
                CreatedAt = DateTime.UtcNow,
                UserId = _userContext.UserId
            };
            

            // The insert runs inside a context from the comment repository, which the using block
            // disposes when the method returns.
            using (var ctx = _commentRepository.CreateContext())
            {
                //Store to db
                var id = await _commentRepository.InsertAsync(comment, ctx);
                // InsertAsync returns the new id; it is written back so the log line, the
                // read-back and the DTO all use it.
                comment.Id = id;
                Logger.LogInfo($"ContractCommentService: New comment created {comment}");

                //Trigger domain event ContractCommentCreatedEvent
                _eventBus.Publish(new ContractCommentCreatedEvent(mc.Id));
                // The event is published before this read-back; the comment is fetched again as a
                // ContractCommentSearchItem, the shape the adapter maps from, which carries the
                // user information.
                var commentWithUserInfo = await _commentRepository.FindByCommentIdAsync(comment.Id);

                //Map to response
                
                var dto = _typeAdapter.Create<ContractCommentSearchItem, ContractCommentDto>(
                    commentWithUserInfo);
                // Id, MasterContractId and UserId are set from the inserted entity after mapping,
                // so they hold those values whatever the adapter copied.
                dto.Id = comment.Id;
                dto.MasterContractId = comment.MasterContractId;
                dto.UserId = comment.UserId;
                
                // Returning inside the using block still disposes the context after the DTO is
                // built.
                return dto;
            }
            
        }

        /// <summary>
        /// offset and count go to the repository unchanged; this method does not check their range.
        /// </summary>
        public async Task<IEnumerable<ContractCommentSearchItemDto>> FindByContractIdAsync(int contractId,
            int offset, int count)
        {
            Logger.Debug($"ContractCommentService: getting comments for contract {contractId} async.");
            var mc = await _masterContractRepository.FindByIdAsync(contractId);
            if (mc == null)
            {
                throw new NotFoundException($"Unable to find master contract Id {contractId}");
            }
            // ListComments is checked against the loaded contract before any comments are read.
            _securityService.CanDo(Activities.ContractAgg.ListComments, mc);
            var comments  = await _commentRepository.FindByContractIdAsync(contractId, offset, count);
            // The whole page is mapped in one adapter call from the repository items to the DTO
            // sequence.
            return _typeAdapter.Create<IEnumerable<ContractCommentSearchItem>,IEnumerable<ContractCommentSearchItemDto>>(comments);
        }

    }
}
