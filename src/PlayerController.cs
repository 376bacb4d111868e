/*
 * Moves the player on the X–Z plane from WASD by setting rigidbody velocity each frame, and plays
 * a hit animation on PlayerTakeDamageEvent. It also keeps isLeft and facing up to date;
 * BrushController uses isLeft through GetBearRoot to pick which side the brush returns to.
 */
using QFramework;
using UnityEngine;

public class PlayerController : MonoBehaviour,IController
{

    [SerializeField]
    private Rigidbody m_rigidbody;
    [SerializeField]
    private Transform leftBearRoot;
    [SerializeField]
    private Transform rightBearRoot;
    [SerializeField]
    private float speed;
    [SerializeField] 
    private Animator anim;
    public bool isLeft;
    
    private void OnPlayerTakeDamageEvent(PlayerTakeDamageEvent e)
    {
        anim.SetTrigger("beHit");
    }
    
    public IArchitecture GetArchitecture()
    {
        return GameArchitecture.Interface;
    }

    public Vector3 GetBearRoot()
    {
        return isLeft ? leftBearRoot.position : rightBearRoot.position;
    }
    
    void Start()
    {
        // Replaces the serialized speed with the configured value, so the inspector value only
        // applies until Start.
        speed = this.GetModel<ConfigModel>().config.speed;
        //监听事件
        this.RegisterEvent<PlayerTakeDamageEvent>(OnPlayerTakeDamageEvent);
    }

    void Update()
    {
        var dir = Vector2.zero;
        if (Input.GetKey(KeyCode.W))
        {
            dir.y++;
        }
        if (Input.GetKey(KeyCode.S))
        {
            dir.y--;
        }
        if (Input.GetKey(KeyCode.A))
        {
            dir.x--;
        }
        if (Input.GetKey(KeyCode.D))
        {
            dir.x++;
        }

        // With no horizontal input, isLeft and the facing keep their last value.
        if (dir.x < 0)
        {
            isLeft = true;
        }
        else if(dir.x > 0){
            isLeft = false;
        }

        if (isLeft)
        {
            transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else
        {
            transform.localEulerAngles = new Vector3(0, 0, -180);
        }
        
        // 根据是否有移动输入修改动画参数
        if (dir.x != 0 || dir.y != 0)
        {
            anim.SetBool("isMove", true);
        }
        else
        {
            anim.SetBool("isMove", false);
        }
        
        // Normalizing keeps diagonals at the same speed: W+D gives (1,1), which becomes about
        // (0.71,0.71)·speed. Opposite keys cancel to zero.
        var velocity = dir.normalized*speed;
        // Input y drives world z. Vertical velocity is forced to zero every frame.
        m_rigidbody.velocity = new Vector3(velocity.x, 0, velocity.y);
     
       
    }
    
    
}
