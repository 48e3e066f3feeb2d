namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// Stage ids that end the pipeline: an executed deal has a master contract (4); a dead deal
    /// has stage 5.
    /// </summary>
    public enum DealStageType
    {
        MasterContract = 4,
        Dead = 5
    }
}
