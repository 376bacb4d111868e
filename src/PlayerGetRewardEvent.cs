/// <summary>
/// Value-type event payload holding a single reward configuration.
/// </summary>
public struct PlayerGetRewardEvent
{
    public RewardConfig rewardConfig;
}
