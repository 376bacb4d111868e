/*
 * Drives a brush that follows the mouse while the left button is held and otherwise flies back
 * beside the player. Update stores each press and release until the next FixedUpdate reads them.
 * FixedUpdate then starts, moves, ends, turns and tints the brush. StartBrush and EndBrush keep
 * the animator, brushUsing and the drawer's drawing flag together. Start must run first, because
 * FixedUpdate reads config and playerTr.
 */
using System;
using Cysharp.Threading.Tasks;
using QFramework;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;

public class BrushController : MonoBehaviour,IController
{
   
   [SerializeField] private Animator anim;
   /// <summary>
   /// Looked up through PlayerSystem on every access rather than stored.
   /// </summary>
   PlayerController player => this.GetSystem<PlayerSystem>().player;
   public bool brushUsing;
   public LayerMask layerMask;
   
   private GlobalConfig config;

   private ScratchyCardEffect scratchyCardEffect;

   private Transform playerTr;

   private Vector3 latePos;

   [SerializeField]private Color redColor;
   
   [SerializeField] private SpriteRenderer spriteRenderer;
   void Start()
   {
      config = this.GetModel<ConfigModel>().config;
      // Start fails unless an object tagged "Drawer" with a ScratchyCardEffect exists.
      scratchyCardEffect = GameObject.FindWithTag("Drawer").GetComponent<ScratchyCardEffect>();
      playerTr = player.transform;
      // Seeded with the starting position so the first facing check sees no movement.
      latePos = transform.position;
   }

   private bool mouseDown, mouseUp;

   /// <summary>
   /// A press or release is seen only in its own frame, and a frame may run no physics step, so
   /// each is kept until the next step reads it.
   /// </summary>
   private void Update()
   {
      mouseDown |= Input.GetMouseButtonDown(0);
      mouseUp |= Input.GetMouseButtonUp(0);
   }

   private void FixedUpdate()
   {
      if(!brushUsing)
      {
         if (mouseDown) //按下左击
         {
            // A stroke starts only when the press ray hits a collider on layerMask; a press
            // elsewhere is dropped.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out _, float.MaxValue,
                   layerMask))
            {
               StartBrush();
            }
         }
         else
         {
            //返回玩家位置
            FlyToPlayer();
         }
      }
      

      if (brushUsing)
      {
         var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
         var pos = new Vector3(point.x, playerTr.position.y, point.z);
         // The distance is measured before this step's move, so a brush past the limit ends here
         // but still moves once more this step.
         if (Vector3.Magnitude(playerTr.position - transform.position) > config.mouseMaxDistance)
         {
            EndBrush();
         }
         // mouseSpeed is the fraction of the gap closed per fixed step; with 0.2, a 10-unit gap
         // shrinks to 8.
         transform.position = Vector3.Lerp(transform.position,pos,config.mouseSpeed);
         if (mouseUp)
         {
            EndBrush();
         }
      }
      

      // Facing follows x movement since the last step; zero x keeps the current rotation.
      var dir=transform.position - latePos;
      if (dir.x < 0)
      {
         transform.localEulerAngles = new Vector3(0, 0, 0);
      }
      else if(dir.x > 0){
         transform.localEulerAngles = new Vector3(0, 0, -180);
      }
      latePos = transform.position;
      // Cleared here so each stored press or release is acted on once.
      mouseDown = mouseUp = false;
      SetBearColor();

      PlayBrushAudio().Forget();
   }

   private bool soundLock;
   private async UniTaskVoid PlayBrushAudio()
   {
      // soundLock lets the stroke sound start at most once per 3000 ms while the brush is in use;
      // destroying the object cancels the wait.
      if (!soundLock && brushUsing)
      {
         soundLock = true;
         this.GetSystem<AudioSystem>().PlaySoundEffect("Audio/Paint_Stroke").Forget();
         await UniTask.Delay(3000,cancellationToken:this.GetCancellationTokenOnDestroy());
         soundLock = false;
      }
   }

   void FlyToPlayer()
   {
      var pos = player.GetBearRoot();
      pos.y = transform.position.y;
      // Called from FixedUpdate, so deltaTime is the fixed step. The brush keeps its own height
      // and closes a bearFlySpeed-scaled share of the gap.
      transform.position = Vector3.Lerp(transform.position,pos,UnityEngine.Time.deltaTime*config.bearFlySpeed);
   }

   void SetBearColor()
   {
      var dis = transform.position - player.transform.position;
      // Red peaks when the distance equals mouseMaxDistance. With a max of 10: distance 0 gives 0
      // (white), 5 gives 0.5, 10 gives 1 (red), and 20 gives 0 again.
      var percentage = 1-math.clamp(math.abs(config.mouseMaxDistance - (Vector3.Magnitude(dis))) / config.mouseMaxDistance,0,1);
      spriteRenderer.color = Color.Lerp(Color.white,redColor, percentage);
   }

   /// <summary>
   /// Clears the drawer's drawing flag when the brush goes away.
   /// </summary>
   private void OnDestroy()
   {
      EndBrush();
   }

   public void StartBrush()
   {
      anim.SetBool("active",true);
      brushUsing = true;
      scratchyCardEffect.drawing = true;
   }

   public void EndBrush()
   {
      anim.SetBool("active",false);
      brushUsing = false;
      scratchyCardEffect.drawing = false;
   }

   public IArchitecture GetArchitecture()
   {
      return GameArchitecture.Interface;
   }
}
