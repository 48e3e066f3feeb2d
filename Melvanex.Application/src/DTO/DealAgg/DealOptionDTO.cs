/*
 * Models deal options as a three-level tree in which an option holds objects and each object holds
 * spaces. Each child refers back to its parent by id (DealOptionId, DealOptionObjectId) in
 * addition to being nested in the parent's list.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealOptionDTO
    {
        public int Id { get; set; }
        public int DealId { get; set; }

        public List<DealOptionObjectDTO> Objects { get; set; }
    }
    public class DealOptionSpaceDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int DealOptionObjectId { get; set; }

        public int SpaceId { get; set; }

        /// <summary>
        /// The space number is kept twice, once as text and once as an int.
        /// </summary>
        public string TextNumber { get; set; }
        public int NumericNumber { get; set; }

        public decimal RentableArea { get; set; }
    }
    public class DealOptionObjectDTO
    {
        public int Id { get; set; }

        public int DealOptionId { get; set; }

        public string AssetName { get; set; }

        public int AssetId { get; set; }

        public string AssetObjectName { get; set; }

        public int AssetObjectId { get; set; }

        /// <summary>
        /// This flag is set by whoever builds the DTO; nothing here derives it from Spaces.
        /// </summary>
        public bool IsFullyAssigned { get; set; }

        public List<DealOptionSpaceDTO> Spaces { get; set; }
    }
}
