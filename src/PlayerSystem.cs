/*
 * Creates the player and brush objects from prefabs on init and places them at a random spot. It
 * toggles both objects active to hide or show them, and repeats the placement on each down-stair
 * event.
 */
using QFramework;
using UnityEngine;

public class PlayerSystem : AbstractSystem
{

    public PlayerController player;
    public BrushController brush;
    protected override void OnInit()
    {
        var playerGo = Loader.Instantiate("Prefab/Player");
        var brushGo = Loader.Instantiate("Prefab/Brush");
        player = playerGo.GetComponent<PlayerController>();
        brush = brushGo.GetComponent<BrushController>();
        ResetPlayerPos();
    }

    public void LockPlayer()
    {
        player.gameObject.SetActive(false);
        brush.gameObject.SetActive(false);
        // The brush stroke is ended after the brush is deactivated, so a lock also stops any
        // stroke in progress.
        brush.EndBrush();
    }
    
    public void UnLockPlayer()
    {
        player.gameObject.SetActive(true);
        brush.gameObject.SetActive(true);
    }
    
    private void ResetPlayerPos()
    {
        var config = this.GetModel<ConfigModel>().config;
        // The int overload of Random.Range excludes the maximum, so with a range of 10 x is drawn
        // from -10 to 9.
        int x = Random.Range(-config.playerRespawnRangeX, config.playerRespawnRangeX);
        int z = Random.Range(-config.playerRespawnRangeY, config.playerRespawnRangeY);
        // The player keeps its current height, and only X and Z are randomized.
        var y = player.transform.position.y;
        player.transform.position = new Vector3(x, y, z);
        // The brush is moved over the player's bear root but keeps its own height.
        var pos = player.GetBearRoot();
        pos.y = brush.transform.position.y;
        brush.transform.position = pos;

    }

    public void OnDownStair(OnDownStairEvent e)
    {
        ResetPlayerPos();
    }
}
