/// <summary>
/// Monster behaviour states; an unassigned value defaults to Inactive.
/// </summary>
public enum MonsterState
{
    Inactive,
    Wandering,
    Dashing,
}
