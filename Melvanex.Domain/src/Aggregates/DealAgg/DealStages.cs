namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// Deal stages; the values are the stored stage ids. The pipeline runs Inquiry (1), Viewing
    /// (2), Negotiation (3), UnderOffer (6), Executed (4); the other names are aliases of these.
    /// </summary>
    public enum DealStages
    {
        Inquiry = 1,
        Viewing = 2,
        Qualified = Viewing,
        ViewingArranged = Viewing,
        Negotiation = 3,
        Negotiations = Negotiation,
        Executed = 4,
        Completion = Executed,
        Leased = Executed,
        UnderOffer = 6,
        BRLOutOfConcept = UnderOffer
    }
}
