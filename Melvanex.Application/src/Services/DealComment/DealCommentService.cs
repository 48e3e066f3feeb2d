/*
 * Creates and lists comments on a deal. Both methods first load the deal, throw NotFoundException
 * when it is missing, and call the security service with the matching DealAgg activity before any
 * comment is read or written. Creating inserts the comment inside a repository context and
 * publishes DealCommentCreatedEvent for the deal. It then reads the row back as a search item, so
 * the returned DTO has the same shape as one from the listing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Events.DealComment;
using Melvanex.Infrastructure.Logging;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.DealComment
{
    using Deal = Melvanex.Domain.Aggregates.DealAgg.Deal;

    public class DealCommentService : IDealCommentService
    {
        private readonly IDealCommentRepository _commentRepository;
        private readonly IDealRepository _dealRepository;
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public DealCommentService(IDealCommentRepository commentRepository, IDealRepository dealRepository, ISecurityService securityService,
            IUserContext<int> userContext, ITypeAdapter typeAdapter, IEventBus eventBus)
        {
            _commentRepository = commentRepository;
            _dealRepository = dealRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
        }

        public async Task<DealCommentDTO> CreateAsync(DealCommentRequest request)
        {
            Logger.Debug($"DealCommentService: Creating new comment async "
                                 + $", dealId = {request.DealId}, body={request.Body}.");
            Deal deal = await _dealRepository.FindByIdAsync(request.DealId);
            if (deal == null)
            {
                throw new NotFoundException($"Unable to find deal Id {request.DealId}");
            }
            _securityService.CanDo(DealAgg.AddComment, deal);
            // The author comes from the user context, not the request, and the time is UTC. The
            // body is HTML-encoded before storage, so a request body of <b>hi</b> is saved as
            // &lt;b&gt;hi&lt;/b&gt;, and later reads return that encoded text.
            var comment = new Domain.Aggregates.DealAgg.DealComment
            {
                CreatedAt = DateTime.UtcNow,
                UserId = _userContext.UserId,
                DealId = deal.Id,
                Body = WebUtility.HtmlEncode(request.Body)
            };
            using (IDbContext context = _commentRepository.CreateContext())
            {
                // InsertAsync returns the new comment id. It is set on the entity before the log
                // line, the read-back and the result use it.
                comment.Id = await _commentRepository.InsertAsync(comment, context);
                Logger.LogInfo("DealCommentService: New comment created " + comment);
                // The event carries only the deal id and is published only after InsertAsync has
                // returned an id.
                _eventBus.Publish(new DealCommentCreatedEvent(deal.Id));
                DealCommentSearchItem searchItem = await _commentRepository.FindByCommentIdAsync(comment.Id);
                // Id and UserId are then set from the entity, so the result holds them whatever
                // the mapping fills in.
                DealCommentDTO result = _typeAdapter.Create<DealCommentSearchItem, DealCommentDTO>(searchItem);
                result.Id = comment.Id;
                result.UserId = comment.UserId;
                return result;
            }
        }

        public async Task<IEnumerable<DealCommentDTO>> FindByDealIdAsync(int dealId, int offset, int count)
        {
            Logger.Debug($"DealCommentService: getting comments for deal id {dealId} async.");            
            Deal deal = await _dealRepository.FindByIdAsync(dealId);
            if (deal == null)
            {
                throw new NotFoundException($"Unable to find deal Id {dealId}");
            }
            _securityService.CanDo(DealAgg.ListComments, deal);
            // Offset and count go unchanged to the repository, which returns one page of the
            // deal's comments. The type adapter then maps each search item to a DTO.
            IEnumerable<DealCommentSearchItem> items = await _commentRepository.FindByDealIdAsync(dealId, offset, count);
            return _typeAdapter.Create<IEnumerable<DealCommentSearchItem>, IEnumerable<DealCommentDTO>>(items);
        }
    }
}
