namespace SolsaTec.Shared.Enums
{
    public enum ExclusionBehaviors
    {
        Exclude = 1,
        RemoveExclusion = 2,
        // Names the user-access dialog uses: the user is moved into (AddAccess) or out of (RemoveAccess) the excluded list.
        AddAccess = Exclude,
        RemoveAccess = RemoveExclusion,
    }
}
