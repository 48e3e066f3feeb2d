namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// What a journal row records. The change tracker, the history texts and the history switch
    /// name the same change differently; each alias has the value of the change it stands for.
    /// The history switch shows New, contacts, options and dead changes as their plain text under
    /// the four names that close the list.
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
        EventModified = New,
        StageRevert = DealMarkedDead,
        CommentAdded = UpdateDealContact,
        CommentRemoved = UpdateDealObject
    }
}
