/// <summary>
/// Sent by Stair when the player touches an up stair; it carries no data.
/// </summary>
public struct OnUpStairEvent
{
}
