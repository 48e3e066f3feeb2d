namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// What a journal row records. The change tracker, the history texts and the history switch
    /// name the same change differently; each alias has the value of the change it stands for.
    /// </summary>
    public enum ChangeType
    {
        New = 1,
        Create = New,
        Update = 2,
        PropertyModified = Update,
        UpdateDealContact = 3,
        UpdateContact = UpdateDealContact,
        UpdateDealObject = 4,
        UpdateOption = UpdateDealObject,
        AddAttachment = 5,
        AttachmentAdded = AddAttachment,
        RemoveAttachment = 6,
        AttachmentRemoved = RemoveAttachment,
        DealStageChanged = 7,
        UpdateStage = DealStageChanged,
        StageModified = DealStageChanged,
        DealMarkedDead = 8,
        UpdateDead = DealMarkedDead,
        EventModified = 9,
        StageRevert = 10,
        CommentAdded = 11,
        CommentRemoved = 12
    }
}
