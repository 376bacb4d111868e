/*
 * Asset holding one reward's ratio, score and icon sprite.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SO/RewardConfig")]
public class RewardConfig:ScriptableObject
{
    public int ratio;
    public int score;
    public Sprite icon;
}
