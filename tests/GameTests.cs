/*
 * Drives the whole game headlessly through a host that starts the game, takes commands by method
 * name with an optional argument, and advances game time. The constructor is shared setup for
 * every test: it clears saved preferences, seeds the random generator, starts the game and presses
 * the menu's start button. It then caches the GamePanel and Model that the tests read and change
 * directly. All tests share static state (GameManager.Instance, PlayerPrefs and host time), which
 * is why the assembly attribute turns off parallel test runs.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as the start does: a new player, the host's prefabs, the GameManager, the
/// menu's start button. Clicks go through the host's command; game time through the player loop.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Game panel of the current run; fields such as player, enemys and the button arrays are read
    /// and overwritten directly to set up a scenario.
    /// </summary>
    GamePanel panel;
    Model model;

    public GameTests()
    {
        // Wipes any save first, so a run starts without stored data and the name prompt appears,
        // as the quit test relies on.
        PlayerPrefs.DeleteAll();
        // A fixed seed makes monster picks and random skill rolls repeat from run to run.
        UnityEngine.Random.InitState(7);
        UnityHost.StartGame();
        UnityHost.Command("OnStartButtonDown");
        // Read after the start command because the game panel exists only once the menu has been
        // left.
        panel = GameManager.Instance.view.gamePanel;
        model = GameManager.Instance.model;
    }

    static bool Shown(string name)
    {
        // Matches by object name, so a popup counts as shown whenever any object with that name is
        // found.
        return GameObject.FindObjectsOfType<GameObject>().Any(o => o.name == name);
    }

    static BasePanel ActivePanel()
    {
        // Single throws unless exactly one BasePanel is found, so each call also asserts that only
        // one panel is open.
        return GameObject.FindObjectsOfType<BasePanel>().Single();
    }

    [Fact]
    public void StartShowsTheMenuThenTheGamePanelWithTheNamePrompt()
    {
        // Restarts on top of the constructor's run so that the menu can be checked before the
        // start press.
        UnityHost.StartGame();
        Assert.IsType<ManuPanel>(ActivePanel());
        UnityHost.Command("OnStartButtonDown");
        GamePanel gamePanel = (GamePanel)ActivePanel();
        Assert.True(gamePanel.namepanel.activeSelf);
        Assert.Equal("（第1层）", gamePanel.mapText.text);
        Assert.Equal("气血:100", gamePanel.leftText[2].text);
        // Only the first skill button is expected to be visible at the start.
        Assert.True(gamePanel.buttonTransform[0].gameObject.activeSelf);
        Assert.False(gamePanel.buttonTransform[1].gameObject.activeSelf);
    }

    [Fact]
    public void NameIsStoredAndShownOnBothLabels()
    {
        UnityHost.Command("type 小明");
        UnityHost.Command("OnOkButtonDown");
        Assert.Equal("小明", model.playerName);
        Assert.Equal("小明", panel.PnameText.text);
        Assert.Equal("小明", panel.player.nameText.text);
        Assert.False(panel.namepanel.activeSelf);
    }

    [Fact]
    public void TrainingFightsForExpUntilStoppedAndRefusesPressesInItsCooldown()
    {
        UnityHost.Command("OnXiuLianButtonDown");
        // Lets a second of game time pass between the two presses; the battle is expected to be
        // running after both.
        Time.Advance(1);
        UnityHost.Command("OnXiuLianButtonDown");
        Assert.True(panel.isBattle);
        Time.Advance(30);
        Assert.True(model.exp > 0);
        Assert.Contains("你对", panel.downText.text);
        // A press after thirty seconds of fighting stops training and resets the button label.
        UnityHost.Command("OnXiuLianButtonDown");
        Assert.False(panel.isBattle);
        Assert.Equal("修炼", panel.xiulianButtonText.text);
        Time.Advance(1);
        // Forces an attack while the battle flag is already set; a tenth of a second later the
        // attack flag is expected to be cleared again.
        panel.player.skill[0] = new PlayerSkill();
        panel.isBattle = panel.isPlayerAttack = true;
        panel.StartCoroutine(panel.PlayerAttack());
        Time.Advance(0.1f);
        Assert.False(panel.isPlayerAttack);
    }

    [Fact]
    public void AnAttackGivesFiveTalentPointsOnceForAnyLevelsItCrossesAndNoExpFromLowMonsters()
    {
        // With 99 exp and six or more kills of level 50 monsters, exp must reach at least 99 + 6 *
        // 103 = 717, yet only five talent points are expected.
        model.exp = 99;
        panel.player.skill[0] = new PlayerSkill05();
        foreach (Charactor enemy in panel.enemys)
        {
            enemy.hp = 1;
            enemy.dodge = 0;
            enemy.level = 50;
        }
        panel.StartCoroutine(panel.PlayerAttack());
        Time.Advance(0.2f);
        Assert.True(model.exp >= 99 + 6 * 103);
        Assert.Equal(5, model.tianFuPoint);
        Assert.True(panel.tianfuPanel.activeSelf);

        // With exp set to 1000 and the monsters given no new level, the second attack must leave
        // exp unchanged at exactly 1000.
        model.exp = 1000;
        Time.Advance(1);
        foreach (Charactor enemy in panel.enemys)
        {
            enemy.hp = 1;
            enemy.dodge = 0;
        }
        panel.StartCoroutine(panel.PlayerAttack());
        Time.Advance(0.2f);
        Assert.Equal(1000, model.exp);
    }

    [Fact]
    public void DamageFollowsDefCritTrueDamageAndTheSkillFactors()
    {
        // Equips skills 10 and 17, and OnHarf then runs on the second slot, so both skill factors
        // enter the damage checks below.
        UnityHost.Command("SetSkill 10");
        UnityHost.Command("SetSkill 17");
        Player player = panel.player;
        player.skill[1].OnHarf();
        player.atk = 100;
        player.crit = 1;
        player.critadd = 1.5f;
        player.turedamege = 5;
        player.def = 0.2f;
        player.dodge = 0;
        player.hp = player.hpmax = 1000;
        foreach (Charactor enemy in panel.enemys)
        {
            enemy.hp = enemy.hpmax = 1000;
            enemy.atk = 100;
            enemy.def = 0.2f;
            enemy.dodge = 0;
            enemy.crit = 0;
            enemy.turedamege = 5;
        }
        panel.StartCoroutine(panel.PlayerAttack());
        Time.Advance(0.2f);
        // Expected loss traced: 100 atk * (1 - 0.2 def) = 80, * 1.5 crit bonus = 120, * 1.5 skill
        // factor = 180, + 5 true damage = 185, leaving 815 on the weakest enemy.
        Assert.Equal(1000 - (100 * 0.8f * 1.5f * 1.5f + 5), panel.enemys.Min(e => e.hp));
        panel.StartCoroutine(panel.EnemyAttack());
        Time.Advance(0.2f);
        // The enemy never crits: (80 + 5) * 0.6 = 51 after truncation, so the player keeps 949 of
        // 1000.
        Assert.Equal(1000 - (int)((100 * 0.8f + 5) * 0.6f), player.hp);
    }

    [Fact]
    public void TalentsRaiseAStatForAPointCapAtHalfAndAreRefusedInBattle()
    {
        model.tianFuPoint = 2;
        // Talent 1 raises attack by one point, from 10 to 11, on both the model and the player.
        UnityHost.Command("OnTianfuButtonDown 1");
        Assert.Equal(11, model.playerAtk);
        Assert.Equal(11, panel.player.atk);
        Assert.Equal("剩余天赋(1)", panel.tianfuText.text);
        // Dodge already sits at 0.5, so talent 3 is refused and the point is kept.
        model.playerDodge = 0.5f;
        UnityHost.Command("OnTianfuButtonDown 3");
        Assert.Equal(0.5f, model.playerDodge);
        Assert.Equal(1, model.tianFuPoint);
        Assert.True(Shown("ShanBiFull"));
        // Once training has started, talent 0 is refused and HP stays at 100.
        UnityHost.Command("OnXiuLianButtonDown");
        UnityHost.Command("OnTianfuButtonDown 0");
        Assert.Equal(100, model.playerHP);
        Assert.True(Shown("InBattle"));
    }

    [Fact]
    public void FloorsAreGatedByStoryBossesAndStayWithinOneToAHundred()
    {
        // Five forward presses reach floor 5, where a further step needs story boss progress.
        for (int i = 0; i < 5; i++)
        {
            UnityHost.Command("OnfowardButtonDown");
        }
        Assert.Equal(5, model.whichMap);
        Assert.Equal("（第5层）", panel.mapText.text);
        Assert.True(Shown("NeedJuQing"));
        model.whichBoss = 1;
        UnityHost.Command("OnfowardButtonDown");
        Assert.Equal(6, model.whichMap);
        // Going back from floor 1 keeps it at 1, the lower bound.
        model.whichMap = 1;
        UnityHost.Command("OnbackButtonDown");
        Assert.Equal(1, model.whichMap);
        // From floor 99 with enough bosses beaten, two forward presses stop at 100, the upper
        // bound.
        model.whichMap = 99;
        model.whichBoss = 19;
        UnityHost.Command("OnfowardButtonDown");
        UnityHost.Command("OnfowardButtonDown");
        Assert.Equal(100, model.whichMap);
    }

    [Fact]
    public void MonstersComeFromTheFloorsWindowOfEightAtTheFloorsLevel()
    {
        model.whichMap = 3;
        // For floor 3 the window is entries 2 through 9 of enemyDic: eight names starting at index
        // floor minus one.
        string[] window = model.enemyDic.Skip(2).Take(8).Select(d => d.name).ToArray();
        for (int i = 0; i < 20; i++)
        {
            panel.UpdateMonster();
            Assert.All(panel.enemys, e => Assert.Contains(e.nameText.text, window));
        }
        Assert.All(panel.enemys, e => Assert.Equal(3, e.level));
        // Max HP is the table's HP times the floor level; on floor 3 a base of 50 gives 150.
        Assert.All(panel.enemys, e => Assert.Equal(model.enemyDic.First(d => d.name == e.nameText.text).hp * 3, e.hpmax));
    }

    [Fact]
    public void StoryBossWinsMoveToTheNextBossUntilTheTwentiethShowsTheWinPanel()
    {
        panel.player.atk = 1000;
        UnityHost.Command("JuQingFight");
        // A second start while the first fight runs only shows the leave-battle warning.
        UnityHost.Command("JuQingFight");
        Assert.True(Shown("NeedOutBattle"));
        Time.Advance(5);
        Assert.Equal(1, model.whichBoss);
        Assert.Equal("推荐等级:10", panel.tuijianText.text);
        Assert.True(panel.enemypanel.activeSelf);
        Assert.False(panel.WinPanel.activeSelf);

        // At the last boss the counter stays at 19 and the win panel opens instead.
        model.whichBoss = 19;
        panel.player.atk = 1000;
        UnityHost.Command("JuQingFight");
        Time.Advance(5);
        Assert.Equal(19, model.whichBoss);
        Assert.True(panel.WinPanel.activeSelf);
    }

    [Fact]
    public void BeatingTheNewestDungeonUnlocksTheNextAndTeachesASkillOnce()
    {
        UnityHost.Command("OpenFuBenPanel");
        Assert.True(panel.fubenbutton[0].activeSelf);
        Assert.False(panel.fubenbutton[1].activeSelf);
        UnityHost.Command("CloseFuBenPanel");
        Assert.False(panel.fubenpanel.activeSelf);
        // Beating dungeon 21 a second time must leave the unlock counter, the learned skills and
        // the visible skill buttons at 2.
        for (int i = 0; i < 2; i++)
        {
            panel.player.atk = 1000;
            UnityHost.Command("BossFight 21");
            Time.Advance(5);
            Assert.Equal(2, model.whichFuben);
            Assert.Equal(2, model.skillbool.Count(b => b));
            Assert.Equal(2, panel.buttonTransform.Count(b => b.gameObject.activeSelf));
        }
    }

    [Fact]
    public void SetSkillFillsItsSlotAndMovesItsCheckMark()
    {
        // Moves button 13 to x = 13 so that the check mark's x position shows which button it was
        // moved to.
        panel.buttonTransform[13].position = new Vector3(13, 0, 0);
        UnityHost.Command("SetSkill 13");
        Assert.IsType<PlayerSkill13>(panel.player.skill[2]);
        Assert.Equal(13, panel.gou[2].position.x);
    }

    [Fact]
    public void SkillsHitTheirTargetsAndHealAndRaiseAsTheTableSays()
    {
        // Expected target counts: one hit for skill 00, three distinct enemies for skill 02, and
        // one hit for skill 05 against a lone boss.
        Assert.Single(new PlayerSkill00().DOSkill(panel.enemys));
        Assert.Equal(3, new PlayerSkill02().DOSkill(panel.enemys).Distinct().Count());
        Assert.Single(new PlayerSkill05().DOSkill(new[] { panel.boss }));
        PlayerSkill11 skill11 = new PlayerSkill11();
        // After OnCuter skill 11 returns 2 from BeforeAttack, and IntoBattle brings it back to 1.
        skill11.OnCuter();
        Assert.Equal(2, skill11.BeforeAttack());
        skill11.IntoBattle();
        Assert.Equal(1, skill11.BeforeAttack());
        Player player = panel.player;
        player.hp = 10;
        PlayerSkill16 skill16 = new PlayerSkill16();
        // Two OnCuter calls take the player from 10 HP to 40.
        skill16.OnCuter();
        skill16.OnCuter();
        Assert.Equal(40, player.hp, 3);
        player.hp = 99;
        // A crit heal from 99 is expected to land exactly on 100.
        new PlayerSkill07().OnCrit();
        Assert.Equal(100, player.hp);
        // One kill raises attack from the starting 10 to 10.5.
        new PlayerSkill08().OnKill();
        Assert.Equal(10.5f, player.atk, 3);
    }

    [Fact]
    public void TooltipShowsItsWordAndHides()
    {
        UnityHost.Command("ShowWord 说明");
        Assert.True(panel.showobj.activeSelf);
        Assert.Equal("说明", panel.showText.text);
        UnityHost.Command("HideWord");
        Assert.False(panel.showobj.activeSelf);
    }

    [Fact]
    public void DeathInABossFightShowsTheDeadPanelAndClosingItRestoresTraining()
    {
        UnityHost.Command("BossFight 23");
        // Thirty seconds of fighting boss 23 with the starting stats must end in death.
        Time.Advance(30);
        Assert.True(panel.deadPanel.activeSelf);
        Assert.False(panel.isBattle);
        UnityHost.Command("CloseDeadPanel");
        Assert.False(panel.deadPanel.activeSelf);
        Assert.True(panel.enemypanel.activeSelf);
        // After closing the dead panel the enemy list must be the same training list object again,
        // not a copy.
        Assert.Same(panel.baseEnemys, panel.enemys);
    }

    [Fact]
    public void MusicButtonSwitchesMusicSoundAndSprite()
    {
        UnityHost.Command("OpenConfigPanel");
        Assert.True(panel.comfigPanel.activeSelf);
        UnityHost.Command("CloseComfigPanel");
        Assert.False(panel.comfigPanel.activeSelf);
        AudioSource music = GameManager.Instance.GetComponent<AudioSource>();
        UnityHost.Command("OnMusicButtonDown");
        // The first press shows the off sprite and stops both the music and the clip player; the
        // second press restores both.
        Assert.Same(panel.kaiguan[1], panel.musicImg.sprite);
        Assert.False(music.isPlaying);
        Assert.False(GameManager.Instance.audioSourceMagager.isClipPlay);
        UnityHost.Command("OnMusicButtonDown");
        Assert.Same(panel.kaiguan[0], panel.musicImg.sprite);
        Assert.True(music.isPlaying);
        Assert.True(GameManager.Instance.audioSourceMagager.isClipPlay);
    }

    [Fact]
    public void ExitSavesAndStartingAgainLoadsTheSave()
    {
        UnityHost.Command("type 小明");
        UnityHost.Command("OnOkButtonDown");
        model.exp = 250;
        // Exit must save before returning to the menu, so the next start skips the name prompt and
        // loads the save.
        UnityHost.Command("ExitButtonDown");
        Assert.IsType<ManuPanel>(ActivePanel());
        UnityHost.Command("OnStartButtonDown");
        GamePanel again = (GamePanel)ActivePanel();
        Assert.False(again.namepanel.activeSelf);
        Assert.Equal("小明", again.PnameText.text);
        // Exp 250 is expected to display as level 3 with 50 shown in brackets.
        Assert.Equal("LV3(50)", again.leftText[1].text);
    }

    [Fact]
    public void QuitDeletesTheSaveAndStartingAgainAsksForANewName()
    {
        model.SaveData();
        // Quit must remove the Data key, so the next start has no save and asks for a name again.
        UnityHost.Command("QuitButtonDown");
        Assert.False(PlayerPrefs.HasKey("Data"));
        Assert.IsType<ManuPanel>(ActivePanel());
        UnityHost.Command("OnStartButtonDown");
        Assert.True(((GamePanel)ActivePanel()).namepanel.activeSelf);
    }

    [Fact]
    public void SaveAndLoadKeepEverySavedFieldWithSkillThirteen()
    {
        // Seed 10 makes GetSkill learn skill 13, which the skillbool[13] assertion below depends
        // on.
        UnityEngine.Random.InitState(10);
        panel.GetSkill();
        model.playerName = "小明";
        model.exp = 321;
        model.whichMap = 4;
        model.whichBoss = 3;
        model.whichFuben = 2;
        model.tianFuPoint = 7;
        model.playerHP = 120;
        model.playerAtk = 15;
        model.playerDef = 0.1f;
        model.playerDodge = 0.2f;
        model.playerHPADD = 0.03f;
        model.playerCrit = 0.3f;
        model.playerCritAdd = 2;
        model.playerTrueDaname = 4;
        model.SaveData();
        // A fresh Model filled only from PlayerPrefs, so every match below must come through the
        // save.
        Model loaded = new Model();
        loaded.LoadData();
        Assert.True(loaded.skillbool[13]);
        // GetFields returns the public instance fields, so every public field of Model must
        // round-trip unchanged.
        foreach (FieldInfo field in typeof(Model).GetFields())
        {
            Assert.Equal(field.GetValue(model), field.GetValue(loaded));
        }
    }
}
