/*
 * None is -1, so Active is 0 and is the default value.
 */
namespace TaltaTia.Remote.Types
{
    public enum SeriesAttributesOptionsStatus
    {
        None = -1,
        Active,
        Pending,
        Discontinued,
        Deleted,
        Inactive
    }
}
