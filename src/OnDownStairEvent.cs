/// <summary>
/// Sent by Stair when the player touches a down stair; it carries no data.
/// </summary>
public struct OnDownStairEvent
{
}
