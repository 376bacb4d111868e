/// <summary>
/// Value-type event payload holding a whole-number damage amount.
/// </summary>
public struct PlayerTakeDamageEvent
{
    public int damage;
}
