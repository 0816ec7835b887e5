/*
 * Exclusion actions from 1; AddAccess and RemoveAccess alias Exclude and RemoveExclusion.
 */
namespace SolsaTec.Shared.Enums
{
    public enum ExclusionBehaviors
    {
        Exclude = 1,
        RemoveExclusion = 2,
        AddAccess = Exclude,
        RemoveAccess = RemoveExclusion,
    }
}
