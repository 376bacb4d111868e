using QFramework;
using UnityEngine;

/// <summary>
/// A stair on the floor: the player touching it goes up (the round is won) or down (a new floor).
/// </summary>
public class Stair : MonoBehaviour, IController
{
    [SerializeField] private StairType stairType;

    public void Initialize(StairType type)
    {
        stairType = type;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        if (stairType == StairType.UpStair)
        {
            this.SendEvent<OnUpStairEvent>();
        }
        else
        {
            this.SendEvent<OnDownStairEvent>();
        }
    }

    public IArchitecture GetArchitecture()
    {
        return GameArchitecture.Interface;
    }
}
