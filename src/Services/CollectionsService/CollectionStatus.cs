/*
 * Collection progress states: InProgress, Full and Completed.
 */
namespace Services.CollectionsService
{
    public enum CollectionStatus
    {
        InProgress,
        Full,
        Completed
    }
}
