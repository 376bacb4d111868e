using QFramework;
using UnityEngine;

/// <summary>
/// A monster: inactive until given its config, then it wanders and now and then dashes at the
/// player, kept inside the map. Touching the player costs one heart.
/// </summary>
public class MonsterController : MonoBehaviour, IController
{
    [SerializeField] private MonsterState state = MonsterState.Inactive;

    private MonsterConfig config;
    private GlobalConfig globalConfig;
    private float speed;
    private Vector3 direction = Vector3.forward;
    private float wanderTimer;
    private float dashTimer;

    public void Initialize(MonsterConfig monsterConfig)
    {
        config = monsterConfig;
        globalConfig = this.GetModel<ConfigModel>().config;
        speed = Random.Range(config.monsterMinSpeed, config.monsterMaxSpeed);
        direction = Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward;
        StartWandering();
    }

    private void Update()
    {
        if (state == MonsterState.Inactive)
        {
            return;
        }

        wanderTimer -= Time.deltaTime;
        dashTimer -= Time.deltaTime;
        if (state == MonsterState.Wandering)
        {
            if (dashTimer <= 0)
            {
                StartDash();
            }
            else if (wanderTimer <= 0)
            {
                ChooseWanderDirection();
            }
        }
        else if (dashTimer <= 0)
        {
            StartWandering();
        }

        float currentSpeed = state == MonsterState.Dashing ? config.dashSpeed : speed;
        var pos = transform.position + direction * currentSpeed * Time.deltaTime;
        // At the map's edge the monster turns back along that axis.
        if (pos.x < globalConfig.mapMinX || pos.x > globalConfig.mapMaxX)
        {
            direction.x = -direction.x;
        }
        if (pos.z < globalConfig.mapMinZ || pos.z > globalConfig.mapMaxZ)
        {
            direction.z = -direction.z;
        }
        pos.x = Mathf.Clamp(pos.x, globalConfig.mapMinX, globalConfig.mapMaxX);
        pos.z = Mathf.Clamp(pos.z, globalConfig.mapMinZ, globalConfig.mapMaxZ);
        transform.position = pos;
    }

    private void StartWandering()
    {
        state = MonsterState.Wandering;
        dashTimer = Random.Range(config.dashIntervalMin, config.dashIntervalMax);
        ChooseWanderDirection();
    }

    /// <summary>
    /// Turns toward a point wanderRadius away, up to 90 degrees either side of the way ahead.
    /// </summary>
    private void ChooseWanderDirection()
    {
        wanderTimer = config.wanderDirectionChangeInterval;
        var target = transform.position + Quaternion.Euler(0, Random.Range(-90f, 90f), 0) * direction * config.wanderRadius;
        var dir = target - transform.position;
        dir.y = 0;
        direction = dir.normalized;
    }

    /// <summary>
    /// Dashes toward the player, off by up to dashDirectionMaxOffset degrees.
    /// </summary>
    private void StartDash()
    {
        state = MonsterState.Dashing;
        dashTimer = Random.Range(config.dashDurationMin, config.dashDurationMax);
        var toPlayer = this.GetSystem<PlayerSystem>().player.transform.position - transform.position;
        toPlayer.y = 0;
        float offset = Random.Range(-config.dashDirectionMaxOffset, config.dashDirectionMaxOffset);
        direction = Quaternion.Euler(0, offset, 0) * toPlayer.normalized;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (state != MonsterState.Inactive && other.CompareTag("Player"))
        {
            this.SendEvent(new PlayerTakeDamageEvent { damage = 1 });
        }
    }

    public IArchitecture GetArchitecture()
    {
        return GameArchitecture.Interface;
    }
}
