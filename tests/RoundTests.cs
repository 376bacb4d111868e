/*
 * Plays rounds by reaching the game's systems through the QFramework architecture and by moving
 * objects directly. It checks movement, scratching, monsters, rewards, stairs, and the win and
 * lose views. The constructor starts a round the same way the menu tests do, so each test begins
 * in GameScene with the round's objects spawned. Touch, Hit and ClearMonsters are the shared
 * moves: Touch teleports an object onto the player for one frame so its collision fires, and Hit
 * does that with the first monster. Flat measures distance on the x–z plane only.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RoundTests : PlayTest
{
    public RoundTests()
    {
        Run("click BtnStart", "frames 70");
    }

    /// <summary>
    /// These are looked up on every use rather than cached, because a new round builds new systems,
    /// as the second-round test shows.
    /// </summary>
    static IArchitecture Game => GameArchitecture.Interface;
    static ScoreSystem Score => Game.GetSystem<ScoreSystem>();
    static Transform Player => Game.GetSystem<PlayerSystem>().player.transform;
    static List<GameObject> Monsters => Game.GetSystem<MonsterSystem>().GetAllMonsters();
    static List<GameObject> Rewards => Game.GetSystem<RewardSystem>().GetAllRewards();
    static float Flat(Vector3 v) => new Vector3(v.x, 0, v.z).magnitude;

    /// <summary>Puts the object on the player for one physics step.</summary>
    static void Touch(GameObject go)
    {
        go.transform.position = Player.position;
        Run("frames 1");
    }

    static void Hit()
    {
        var monster = Monsters[0];
        Touch(monster);
        // Moving the monster 1000 units away and stepping one more frame ends the contact. That
        // way three calls in a row count as three separate hits.
        monster.transform.position = Player.position + new Vector3(1000, 0, 0);
        Run("frames 1");
    }

    static void ClearMonsters() => Game.GetSystem<MonsterSystem>().ClearAllMonsters();

    [Fact]
    public void KeysMoveAndTurnThePlayer()
    {
        var start = Player.position;
        var body = Player.GetComponent<Rigidbody>();
        var animator = Player.GetComponent<Animator>();
        // Holding D alone gives a velocity of exactly 400 along +x. The player faces right (isLeft
        // false) with the sprite turned 180 degrees about z, and the animator's isMove is set.
        Run("key D down", "frames 10");
        Assert.Equal(new Vector3(400, 0, 0), body.velocity);
        Assert.False(Player.GetComponent<PlayerController>().isLeft);
        Assert.Equal(180, Player.localEulerAngles.z, 1);
        Assert.True(animator.GetBool("isMove"));

        // With W and A held together the total speed stays 400 rather than 400 per axis, about 283
        // on each axis. D moved the player +x at 400, and this leg moves −x at about 283 for the
        // same number of frames, so the player still ends right of and above its start.
        Run("key D up", "key W down", "key A down", "frames 10");
        Assert.Equal(400, body.velocity.magnitude, 1);
        Assert.True(Player.GetComponent<PlayerController>().isLeft);
        Run("key W up", "key A up", "frames 2");
        Assert.False(animator.GetBool("isMove"));
        Assert.True(Player.position.x > start.x && Player.position.z > start.z);
    }

    [Fact]
    public void BrushScratchesTheCardUnderTheCursorWhileHeld()
    {
        ClearMonsters();
        var brush = Game.GetSystem<PlayerSystem>().brush;
        var card = GameObject.FindWithTag("Drawer").GetComponent<ScratchyCardEffect>();
        var mask = card.GetComponent<Renderer>().material.GetTexture("_MaskTex");
        var p = Player.position;
        // The cursor is sent in coordinates the test offsets by 1920 and 1080 from world x and z.
        // For a player at x 0, the brush lands at world x 150 and scratches mask column (150 +
        // 1920) / 10 = 207. Texel (0, 0), far away, stays opaque.
        Run($"mouse {p.x + 1920 + 150} {p.z + 1080}", "button down", "frames 30");
        Assert.True(brush.brushUsing && card.drawing);
        Assert.Equal(p.x + 150, brush.transform.position.x, 0);
        Assert.Equal(0.75f, brush.GetComponent<SpriteRenderer>().color.g, 1);
        Assert.Equal(0, mask.GetPixel((int)(p.x + 150 + 1920) / 10, (int)(p.z + 1080) / 10).a);
        Assert.Equal(1, mask.GetPixel(0, 0).a);
        // The stroke sound plays within the first 30 frames, is gone by frame 100, and plays again
        // by frame 160 while the button is still held.
        Assert.Contains("Paint_Stroke", Playing());
        Run("frames 70");
        Assert.DoesNotContain("Paint_Stroke", Playing());
        Run("frames 60");
        Assert.Contains("Paint_Stroke", Playing());

        // After release, the brush returns to within one flat unit of the bear root. A press 1500
        // units to the side does not start it again.
        Run("button up", "frames 100");
        Assert.False(brush.brushUsing || card.drawing);
        var bear = Player.GetComponent<PlayerController>().GetBearRoot();
        Assert.True(Flat(brush.transform.position - bear) < 1);
        Run($"mouse {p.x + 1920 + 1500} {p.z + 1080}", "button down", "frames 30");
        Assert.False(brush.brushUsing || card.drawing);
    }

    [Fact]
    public void MonstersSpawnAwayWanderDashAndHurtOnTouch()
    {
        Assert.Equal(3, Monsters.Count);
        Assert.All(Monsters, m => Assert.True(Flat(m.transform.position - Player.position) >= 500));
        var steps = new List<float>();
        // Records each monster's flat step on every frame for 300 frames. A step above 9.9 counts
        // as a dash and one between 1.5 and 4.1 as wandering, and both must occur.
        for (int frame = 0; frame < 300; frame++)
        {
            var before = Monsters.Select(m => m.transform.position).ToList();
            Run("frames 1");
            steps.AddRange(Monsters.Select((m, i) => Flat(m.transform.position - before[i])));
        }
        Assert.Contains(steps, s => s > 9.9f);
        Assert.Contains(steps, s => s > 1.5f && s < 4.1f);
        // Clamp leaves x unchanged only when x already lies in [-1920, 1920], so every monster
        // must have stayed inside those bounds.
        Assert.All(Monsters, m => Assert.True(Mathf.Clamp(m.transform.position.x, -1920, 1920) == m.transform.position.x));

        int hp = Score.GetCurrentHp();
        Hit();
        Assert.Equal(hp - 1, Score.GetCurrentHp());
        // The damage handler logs the new hp over a maximum of 3, and PlayTest collects that text
        // in logs.
        Assert.Contains($"玩家受到 1 点伤害，当前血量: {hp - 1}/3", logs);
        // Hearts are indexed from 0, so the heart just lost is child hp − 1 (child 2 when hp was
        // 3). It shows HpHurt first and HpEmpty 16 frames later.
        var heart = GameObject.Find("Hp").transform.GetChild(hp - 1);
        Assert.True(heart.Find("HpHurt").gameObject.activeSelf);
        Assert.True(Player.GetComponent<Animator>().GetBool("beHit"));
        Run("frames 16");
        Assert.True(heart.Find("HpEmpty").gameObject.activeSelf);
    }

    [Fact]
    public void LosingTheLastHeartShowsTheLoseView()
    {
        // Three hits take the starting 3 hp to zero. The fail sound plays at once, and 60 frames
        // later MainScene is active with the Lose view shown.
        Hit();
        Hit();
        Hit();
        Assert.Contains("Fail_Result", Playing());
        Run("frames 60");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(Active("Lose"));
        Assert.False(Active("Win"));
        Assert.False(Active("GamePanel(Clone)"));
        Run("click BtnBack", "frames 80");
        Assert.True(Active("MainPanel(Clone)"));
        Assert.False(Active("SettlePanel(Clone)"));
    }

    [Fact]
    public void BoxesPayTheirRewardAfterOpening()
    {
        // Monsters are cleared so no hit interrupts the reward checks.
        ClearMonsters();
        var boxes = Rewards;
        // After the first box is opened and given 60 frames, its sprite is set but the score still
        // reads 0.
        Touch(boxes[0]);
        Run("frames 60");
        Assert.NotNull(boxes[0].GetComponent<SpriteRenderer>().sprite);
        Assert.Contains("Score \"0\"", Host.Show());
        // The remaining boxes are moved onto the player together, and 100 frames later every box
        // is gone.
        foreach (var box in boxes.Skip(1)) box.transform.position = Player.position;
        Run("frames 100");

        Assert.Empty(Rewards);
        var datas = Score.rewardDatas;
        // The four boxes add up to four rewards, with at least one config drawn more than once.
        // The shown score is the sum of num times each config's score, so two 10-point and two
        // 5-point rewards would show 30.
        Assert.Equal(4, datas.Sum(d => d.num));
        Assert.Contains(datas, d => d.num > 1);
        Assert.Contains($"Score \"{datas.Sum(d => d.num * d.rewardConfig.score)}\"", Host.Show());
        var rows = GameObject.Find("Rewards").transform;
        // The settle list has one row per entry, matched by icon sprite and an x-prefixed count.
        Assert.Equal(datas.Count, rows.childCount);
        foreach (var d in datas)
            Assert.Contains(Enumerable.Range(0, rows.childCount).Select(rows.GetChild),
                row => row.Find("Icon").GetComponent<Image>().sprite == d.rewardConfig.icon
                    && row.Find("Num").GetComponent<TMPro.TextMeshProUGUI>().text == $"x{d.num}");
    }

    [Fact]
    public void DownStairBuildsANewFloorBehindTheTransition()
    {
        // A cleared texel on the card mask shows whether a new floor resets the mask; it must read
        // opaque again after the transition.
        var mask = GameObject.FindWithTag("Drawer").GetComponent<Renderer>().material.GetTexture("_MaskTex");
        mask.SetPixel(5, 5, Color.clear);
        var place = Player.position;
        var oldMonsters = Monsters;
        var oldRewards = Rewards;
        var stair = GameObject.Find("DownStair");
        // Touching the stair hides the player at once, before the 80 frames of transition run.
        Touch(stair);
        Assert.False(Player.gameObject.activeSelf);
        Run("frames 80");

        Assert.Equal(1, mask.GetPixel(5, 5).a);
        Assert.True(Player.gameObject.activeSelf);
        Assert.NotEqual(place, Player.position);
        Assert.Equal(3, Monsters.Count);
        Assert.Equal(4, Rewards.Count);
        // Destroyed Unity objects compare equal to null. So the old monsters, old rewards and the
        // touched stair must be destroyed, and a fresh pair of stairs must exist.
        Assert.All(oldMonsters.Concat(oldRewards), go => Assert.True(go == null));
        Assert.True(stair == null);
        Assert.True(Active("DownStair") && Active("UpStair"));
        Assert.False(Active("TransitionPanel(Clone)"));
    }

    [Fact]
    public void UpStairWinsWithPointsAndRewards()
    {
        ClearMonsters();
        // One reward is opened and given 75 frames to pay before the up stair is touched.
        Touch(Rewards[0]);
        Run("frames 75");
        var reward = Score.rewardDatas[0].rewardConfig;
        Touch(GameObject.Find("UpStair"));
        Run("frames 2");
        Assert.Contains("Win_Result", Playing());
        Run("frames 60");
        Assert.Contains($"Score \"Points : {reward.score}\"", Host.Show());
        Assert.True(Active("Win"));
        Assert.False(Active("Lose"));
        Assert.Same(reward.icon, GameObject.Find("Icon").GetComponent<Image>().sprite);
        Assert.Equal("x1", GameObject.Find("Num").GetComponent<TMPro.TextMeshProUGUI>().text);

        // Calling SetData again with a loss and no rewards leaves the Win view shown.
        Object.FindObjectsOfType<SettlePanel>()[0].SetData(false, 0, null);
        Assert.True(Active("Win"));

        Run("click BtnBack", "frames 5");
        // Five frames after Back, the transition image's _Tint1 red channel reads 0.9.
        var tint = GameObject.Find("Transition").GetComponent<Image>().material.GetColor("_Tint1");
        Assert.Equal(0.9f, tint.r, 2);
        Run("frames 80");
        Assert.True(Active("MainPanel(Clone)"));
    }

    [Fact]
    public void SecondRoundAfterALossStartsFresh()
    {
        // References from the first round are kept so the test can prove the second round replaces
        // them.
        var oldScore = Score;
        var oldPlayer = Player;
        Hit();
        Hit();
        Hit();
        Run("frames 60", "click BtnBack", "frames 80", "click BtnStart", "frames 70");

        // The old ScoreSystem reports Initialized false, and a different instance now serves the
        // architecture with full hp, zero score and no empty heart. Exactly one player and one
        // MonsterSystem exist afterwards.
        Assert.False(oldScore.Initialized);
        Assert.NotSame(oldScore, Score);
        Assert.Equal(3, Score.GetCurrentHp());
        Assert.Equal(0, Score.GetScore());
        Assert.DoesNotContain("HpEmpty", Host.Show());
        Assert.True(oldPlayer == null);
        Assert.Single(Object.FindObjectsOfType<PlayerController>());
        Assert.Single(Object.FindObjectsOfType<MonsterSystem>());
        Assert.Equal(3, Monsters.Count);
    }

    [Fact]
    public void WalkingPlaysTheStepSound()
    {
        // Standing still for 30 frames plays no step sound, but holding S for 25 frames does.
        Run("frames 30");
        Assert.DoesNotContain("Chara_Walk", Playing());
        Run("key S down", "frames 25");
        Assert.Contains("Chara_Walk", Playing());
    }
}
