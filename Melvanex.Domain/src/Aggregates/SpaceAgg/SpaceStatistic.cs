namespace Melvanex.Domain.Aggregates.SpaceAgg
{
    /// <summary>
    /// Area figures, asking rent and vacancy days over the spaces of the selected assets.
    /// </summary>
    public class SpaceStatistic
    {
        public decimal TotalRentableArea { get; set; }

        public decimal Vacancy { get; set; }

        public decimal Availability { get; set; }

        public decimal Occupancy { get; set; }

        public decimal AskingRent { get; set; }

        public int AssetNumber { get; set; }

        public int SpaceNumber { get; set; }

        public int? DaysVacancy { get; set; }

        public int? DaysAvailable { get; set; }
    }
}
