using System;

namespace Melvanex.Domain.Aggregates.SpaceAgg
{
    /// <summary>
    /// A lettable unit on a floor of a building. Its number is either numeric (NumericNumber) or,
    /// when it is not a plain number, text (TextNumber).
    /// </summary>
    public class Space : IBrokerSpecific
    {
        public int Id { get; set; }

        public int AssetId { get; set; }

        public int AssetObjectId { get; set; }

        public int FloorId { get; set; }

        public int BrokerId { get; set; }

        public string TextNumber { get; set; }

        public int? NumericNumber { get; set; }

        /// <summary>
        /// Space type id.
        /// </summary>
        public int Type { get; set; }

        public decimal RentableArea { get; set; }

        public string MarketingDescription { get; set; }

        public string Notes { get; set; }

        public decimal? MinAskingPrice { get; set; }

        public decimal? MaxAskingPrice { get; set; }

        public bool IsAvailable { get; set; }

        public DateTime? AvailabilityDate { get; set; }

        public DateTime? InitialVacantSince { get; set; }

        public bool IsArchived { get; set; }

        /// <summary>
        /// The number as shown; not a column of its own.
        /// </summary>
        public string Number => GetNumber();

        public string GetNumber()
        {
            return NumericNumber.HasValue ? NumericNumber.Value.ToString() : TextNumber;
        }
    }
}
