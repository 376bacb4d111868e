/*
 * Pairs a reward configuration with an integer count; a default instance has count zero.
 */
using UnityEngine;

public struct RewardData
{
    public RewardConfig rewardConfig;
    public int num;
}
