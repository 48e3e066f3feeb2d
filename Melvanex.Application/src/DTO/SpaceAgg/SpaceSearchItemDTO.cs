/*
 * Space row for search results, adding tower, floor, asset, location, contracts and availability
 * to SpaceDTO. Status, IsImmediateAvailable and DaysAvailable are computed on each read against
 * the local current date, so the same object can report differently on later days. The constructor
 * and initializer give empty defaults so callers can enumerate without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.SpaceAgg
{
    public class SpaceSearchItemDTO : SpaceDTO
    {
        public string TowerName { get; set; }
        public string FloorName { get; set; }

        public SpaceContractBaseDTO Contract { get; set; }
        /// <summary>
        /// Vacant with no contract; Occupied once the start date is today or earlier, time ignored;
        /// otherwise Reserved. A start of tomorrow gives Reserved, and after midnight the same
        /// contract gives Occupied.
        /// </summary>
        public SpaceSearchStatuses Status
        {
            get
            {
                if (Contract == null)
                {
                    return SpaceSearchStatuses.Vacant;
                }
                if (Contract.StartsAt.Date <= DateTime.Now.Date)
                {
                    return SpaceSearchStatuses.Occupied;
                }
                return SpaceSearchStatuses.Reserved;
            }
        }

        public string AssetName { get; set; }
        /// <summary>
        /// Defaults to an empty location, so it is non-null unless a caller assigns null.
        /// </summary>
        public LocationDTO Location { get; set; } = new LocationDTO();

        public bool IsAvailable { get; set; }
        public DateTime? AvailabilityDate { get; set; }
        public DateTime? InitialVacantSince { get; set; }
        public IEnumerable<SpaceContractDTO> IncomingContracts { get; set; }
        public IEnumerable<SpaceContractDTO> ExpiredContracts { get; set; }
        public int? DaysVacant { get; set; }


        public bool IsImmediateAvailable
        {
            get
            {
                var now = DateTime.Now.Date;
                if (!IsAvailable) return false;
                // A set availability date counts only when it is today or earlier; an available
                // space without a date counts as immediately available.
                if (AvailabilityDate.HasValue)
                {
                    return AvailabilityDate.HasValue && AvailabilityDate.Value.Date <= now;
                }
                return true;
            }
        }

        /// <summary>
        /// Days until a future availability date, or null when the space is unavailable, undated or
        /// already available. The full date value, including any time, is subtracted from today's
        /// midnight and truncated, so noon three days ahead gives 3.5, which becomes 3.
        /// </summary>
        public int? DaysAvailable
        {
            get
            {
                var now = DateTime.Now.Date;
                if (IsAvailable && AvailabilityDate.HasValue && AvailabilityDate.Value.Date > now)
                {
                    return (int)(AvailabilityDate.Value - now).TotalDays;
                }
                return null;
            }
        }

        /// <summary>
        /// Contract lists start empty; either is null only if a caller assigns null.
        /// </summary>
        public SpaceSearchItemDTO()
        {
            IncomingContracts = Enumerable.Empty<SpaceContractDTO>();
            ExpiredContracts = Enumerable.Empty<SpaceContractDTO>();
        }
    }
}
