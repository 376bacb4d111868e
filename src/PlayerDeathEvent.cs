/// <summary>
/// Has no fields, so only the event's type carries meaning.
/// </summary>
public struct PlayerDeathEvent
{
}
