/*
 * Runs the main game screen and its turn-based auto battle, keeping its progress on the shared
 * gameManager.model. On entry it loads the model when the PlayerPrefs key "Data" exists, or resets
 * it and asks for a name. It then shows the player's stats, skills, floor and monsters. A fight
 * starts from OnXiuLianButtonDown, IntoBossFight or IntoJuqingFight, all of which go through
 * RandomAttack. After that, PlayerAttack and EnemyAttack coroutines take turns through ChoseAttack
 * until isBattle is cleared or a death ends the chain. battlemodle and the enemys array (either
 * baseEnemys or a one-element array holding boss) decide how a kill is handled, and player.SetUp
 * must run after any model change before PlayerShow redraws the numbers.
 */
using DG.Tweening.Plugins.Options;
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine;

public class GamePanel : BasePanel
{
    /// <summary>
    /// Boss index chosen in the last IntoBossFight. OutBossFight compares it with whichFuben + 20
    /// to decide whether the win grants a reward.
    /// </summary>
    public int whichboosbutton;
    /// <summary>
    /// Starts true, which matches kaiguan[0]. Only OnMusicButtonDown flips it.
    /// </summary>
    bool isMusic = true;
    /// <summary>
    /// Read once when the component is created, so GameManager.Instance must already exist by then.
    /// </summary>
    GameManager gameManager = GameManager.Instance;
    public Text  PnameText;
    public GameObject namepanel;
    public InputField nameinputField;
    public GameObject WinPanel;
    public Sprite[] kaiguan;
    public Text tuijianText;

    /// <summary>
    /// Copies the typed name into the model and into both name labels, then hides the prompt. An
    /// empty name is stored as is.
    /// </summary>
    public void OnOkButtonDown()
    {
        gameManager.model.playerName = nameinputField.text;
        namepanel.SetActive(false);
        player.nameText.text = gameManager.model.playerName;
        PnameText.text = gameManager.model.playerName;
    }

    public GameObject fubenpanel;
    public GameObject[] fubenbutton;

    public Text[] zengliangText;

    /// <summary>
    /// Re-entry path. It closes the sub panels, loads or resets the model, and if a boss or story
    /// fight was under way (battlemodle not 0) puts the normal enemies and layout back before
    /// refreshing everything.
    /// </summary>
    public override void EnterPanel()
    {
        base.EnterPanel();
        // Claims view.gamePanel only when it is still empty, whereas InitPanel always overwrites
        // it.
        if (GameManager.Instance.view.gamePanel == null)
        {
            GameManager.Instance.view.gamePanel = this;
        }

        deadPanel.SetActive(false);
        fubenpanel.SetActive(false);
        comfigPanel.SetActive(false);
        // Whether the "Data" key exists decides between loading a save and a fresh start. A fresh
        // start shows namepanel, so OnOkButtonDown supplies the name.
        if (PlayerPrefs.HasKey("Data"))
        {
            gameManager.model.LoadData();
            namepanel.SetActive(false);
        }
        else
        {
            namepanel.SetActive(true);
            OrginalModel();
        }

        mapText.text = "（第" + gameManager.model.whichMap + "层）";
        // The talent panel is shown only while unspent points remain.
        if (gameManager.model.tianFuPoint > 0)
        {
            tianfuPanel.SetActive(true);
            tianfuText.text = "剩余天赋(" + gameManager.model.tianFuPoint + ")";
        }
        else
        {
            tianfuPanel.SetActive(false);
        }
        // During a boss or story fight enemys points at a one-element array holding boss. This
        // swaps the normal set back, hides the boss by scaling it to zero and returns the player
        // to normalpos.
        if (battlemodle != 0)
        {
            enemys = baseEnemys;
            boss.transform.localScale = Vector3.zero;
            player.transform.position = normalpos.position;
            enemypanel.SetActive(true);
            buttons.SetActive(true);
            isBattle = false;
            player.SetUp(gameManager.model);
            PlayerShow();
        }

        // ShowSkill, UpdateMonster and UpdatePlayer run after the model is loaded, so buttons,
        // monsters and stats all reflect the saved state.
        ShowSkill();
        UpdateMonster();
        UpdatePlayer();

        AndroidAdController.instance.InitGuanggao();
        PnameText.text = gameManager.model.playerName;
    }

    public override void ExitPanel()
    {
        base.ExitPanel();
    }

    /// <summary>
    /// First-time setup. It loads the model the same way EnterPanel does but always registers
    /// itself as view.gamePanel and leaves the sub panels and battle layout untouched.
    /// </summary>
    public override void InitPanel()
    {
        base.InitPanel();
        GameManager.Instance.view.gamePanel = this;
        if (PlayerPrefs.HasKey("Data"))
        {
            gameManager.model.LoadData();
            namepanel.SetActive(false);
        }
        else
        {
            namepanel.SetActive(true);
            OrginalModel();
        }

        mapText.text = "（第" + gameManager.model.whichMap + "层）";
        if (gameManager.model.tianFuPoint > 0)
        {
            tianfuPanel.SetActive(true);
            tianfuText.text = "剩余天赋(" + gameManager.model.tianFuPoint + ")";
        }
        
        ShowSkill();
        UpdateMonster();
        UpdatePlayer();

        AndroidAdController.instance.InitGuanggao();

        // The talent panel is hidden here, after the refresh, when no points remain.
        if(gameManager.model.tianFuPoint <= 0)
        {
            tianfuPanel.SetActive(false);
        }
        PnameText.text = gameManager.model.playerName;
    }

    public void OrginalModel()
    {
        gameManager.model.SetBack();
    }

    public override void UpdatePanel()
    {
        base.UpdatePanel();

    }

    /// <summary>
    /// Fills every normal enemy slot with a random define taken from an 8-entry window of enemyDic
    /// that ends just below whichMap + 7. For example, whichMap 1 gives max 8, so indices 0 to 7.
    /// whichMap 10 gives max 17, so indices 9 to 16. With 20 defines and whichMap 30, max is
    /// clamped to 20, so indices 12 to 19.
    /// </summary>
    public void UpdateMonster()
    {
        int max = gameManager.model.whichMap + 7;
        if (max > gameManager.model.enemyDic.Length)
        {
            max = gameManager.model.enemyDic.Length;
        }
        else if(max < 8)
        {
            max = 8;
        }

        for (int i = 0; i < enemys.Length; i++)
        {
            // The integer Range excludes its upper bound, so max itself is never picked.
            int r = UnityEngine.Random.Range(max-8, max);
            CharacterDefine characterDefine = gameManager.model.enemyDic[r];
            // Every enemy gets the same level from GetMonsterLevel, and OnIntoBattle is called on
            // its skill immediately after SetUp.
            enemys[i].SetUp(characterDefine,
                gameManager.model.GetMonsterLevel());
            enemys[i].enemySkill.OnIntoBattle();
        }
    }

    public void UpdatePlayer()
    {
        player.SetUp(gameManager.model);
        player.nameText.text = gameManager.model.playerName;
        PlayerShow();
    }


    public void PlayerShow()
    {

        // Ratio stats are shown as truncated percentages, so def 0.125 displays as 12%.
        leftText[2].text = "气血:" + (int)player.hp;
        leftText[3].text = "伤害:" + (int)player.atk;
        leftText[4].text = "免伤:" + (int)(player.def*100) + "%";
        leftText[5].text = "闪避:" + (int)(player.dodge * 100) + "%";
        leftText[6].text = "回复:" + (int)(player.hpadd * 100) + "%";
        leftText[7].text = "暴率:" + (int)(player.crit * 100) + "%";
        leftText[8].text = "暴伤:" + (int)(player.critadd * 100) + "%";
        leftText[9].text = "真伤:" + (int)player.turedamege;

        // Each level is 100 exp. For example, exp 250 shows level 3 with 50 toward the next level.
        int playerlevel = gameManager.model.exp / 100 + 1;
        int playerexp = gameManager.model.exp % 100;
        player.levelText.text = "(Lv" + playerlevel + ")";
        leftText[1].text = "LV" + playerlevel + "(" + playerexp + ")";

        // Product of every stat, so a zero def, dodge or crit makes the whole value 0. Division
        // binds before addition, so the second-to-last factor is turedamege + 1 while atk is not
        // zero. Example: hpmax 100, atk 10, def 0.1, dodge 0.1, crit 0.1, critadd 1.5, hpadd 0.05,
        // turedamege 0 gives 1.575 × 100 = 157.
        double battlepower =
            player.hpmax
            * player.atk
            * player.def
            * player.dodge
            * player.crit
            * player.critadd
            * (1 + player.hpadd)
            * (player.turedamege+ player.atk / player.atk)
            * 100;
        player.powerText.text = "战斗力:\n" + (int)battlepower;
        leftText[10].text = "战斗力:" + (int)battlepower;
        // Health bar fill is the current-to-maximum ratio, so it should be refreshed after any
        // change to hp.
        player.bloodImage.fillAmount = player.hp / player.hpmax;


        // Each line shows how far the player's current stat is above the base value stored on the
        // model. Unlike the left panel, the ratio lines here are not truncated to whole numbers.
        zengliangText[0].text = "气血增量:" + ((int)(player.hpmax-gameManager.model.playerHP));
        zengliangText[1].text = "伤害增量:" + ((int)(player.atk - gameManager.model.playerAtk));
        zengliangText[2].text = "免伤增量:" + ((player.def - gameManager.model.playerDef) * 100) + "%";
        zengliangText[3].text = "闪避增量:" + ((player.dodge - gameManager.model.playerDodge) * 100) + "%";
        zengliangText[4].text = "回复增量:" + ((player.hpadd - gameManager.model.playerHPADD) * 100) + "%";
        zengliangText[5].text = "暴率增量:" + ((player.crit - gameManager.model.playerCrit) * 100) + "%";
        zengliangText[6].text = "暴伤增量:" + ((player.critadd - gameManager.model.playerCritAdd) * 100) + "%";
        zengliangText[7].text = "真伤增量:" + ((int)(player.turedamege - gameManager.model.playerTrueDaname));



    }

    public Player player;
    public Charactor[] enemys;
    public Charactor[] baseEnemys;
    public Charactor boss;
    public Image xiuliantickImg;

    /// <summary>
    /// 0 means an ordinary fight. It is set by OnXiuLianButtonDown, IntoJuqingFight and
    /// IntoBossFight, and read on each kill to pick the exit path.
    /// </summary>
    public int battlemodle = 0; //1是剧情 2是关卡单BOSS战

    /// <summary>
    /// Gate for the turn loop. Clearing it lets the current attack coroutine finish, after which
    /// ChoseAttack starts no further turn.
    /// </summary>
    public bool isBattle = false;

    public Text xiulianButtonText;
    /// <summary>
    /// Set to 1 and tweened to 0 over three seconds after each press of the battle button. It also
    /// drives xiuliantickImg's fill.
    /// </summary>
    public float battleCoolDown;
    /// <summary>
    /// Side that struck most recently. ChoseAttack flips it to pick the next attacker.
    /// </summary>
    public bool isPlayerAttack;
    public Text tianfuText;
    public GameObject tianfuPanel;

    public Text mapText;

    public Text downText;

    public Text[] leftText;

    public GameObject showobj;
    public Text showText;
    /// <summary>
    /// One marker per skill slot. SetGou moves it onto the chosen skill button.
    /// </summary>
    public Transform[] gou;
    /// <summary>
    /// Indexed by skill id 0 to 17. A button is visible only while skillbool for that id is true.
    /// </summary>
    public Transform[] buttonTransform;

    public GameObject enemypanel;
    public GameObject buttons;
    /// <summary>
    /// Player stands at bosspos during boss and story fights and at normalpos otherwise. shakepos
    /// is shaken on some successful hits.
    /// </summary>
    public Transform bosspos;
    public Transform normalpos;
    public Transform shakepos;

    /// <summary>
    /// Toggles between fighting and resting. Leaving clears isBattle and rebuilds the player from
    /// the model. Entering calls IntoBattle on every skill, forces an ordinary fight (battlemodle
    /// 0) and starts the turn loop. EnemyAttack also calls this on the player's death to leave the
    /// fight.
    /// </summary>
    public void OnXiuLianButtonDown()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");

        // The three-second lock outlasts the longest wait inside an attack coroutine. A pending
        // turn therefore sees isBattle false and stops before a new chain could start alongside
        // it.
        if (battleCoolDown > 0)
        {
            return;
        }

        if (isBattle)
        {
            isBattle = false;
            player.SetUp(gameManager.model);
            PlayerShow();
            xiulianButtonText.text = "修炼";
            string texts = $"----------------------\n" +
                                     $"离开战斗！\n" +
                                     $"----------------------";
            AddText(texts);
        }
        else
        {
            for (int i = 0; i < player.skill.Length; i++)
            {
                player.skill[i].IntoBattle();
            }
            battlemodle = 0;
            RandomAttack();
            xiulianButtonText.text = "休息";
        }

        // Starting at 1 makes the fill image start full. The linear tween then empties it as the
        // lock runs out.
        battleCoolDown = 1;
        DOTween.To(() => battleCoolDown,
                   x => battleCoolDown = x,
                   0,
                   3)
                   .SetEase(Ease.Linear)
                   .OnUpdate(() =>
                   {
                       xiuliantickImg.fillAmount = battleCoolDown;
                   });
    }

    /// <summary>
    /// Logs the start, sets isBattle and flips a coin for the first striker. StartCoroutine runs
    /// only up to the first yield, and neither coroutine reaches ChoseAttack before yielding, so
    /// isPlayerAttack is already set when the next turn reads it.
    /// </summary>
    public void RandomAttack()
    {
        string texts = $"----------------------\n" +
                                 $"进入战斗！\n" +
                                 $"----------------------";
        AddText(texts);

        isBattle = true;
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            StartCoroutine(PlayerAttack());
            isPlayerAttack = true;
        }
        else
        {
            StartCoroutine(EnemyAttack());  
            isPlayerAttack = false;
        }
        
    }

    /// <summary>
    /// Each attack coroutine ends here, which forms the alternating loop. Nothing happens once
    /// isBattle is false.
    /// </summary>
    public void ChoseAttack()
    {
        if (!isBattle)
        {
            return;
        }

        isPlayerAttack = !isPlayerAttack;
        if (isPlayerAttack)
        {
            StartCoroutine(PlayerAttack());
        }
        else
        {
            StartCoroutine(EnemyAttack());
        }
    }

    /// <summary>
    /// Player turn. skill[0].DOSkill chooses the targets from enemys, and the BeforeAttack results
    /// of all skills multiply into damagepc. The player lunges halfway toward the first target for
    /// 0.1 s, then one dodge roll against that target decides the hit for every target.
    /// </summary>
    public IEnumerator PlayerAttack()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Ranged");
        bool isbossdead = false;
        float costtime = 0.28f;
        List<Charactor> enemybattleList = player.skill[0].DOSkill(enemys);
        Vector2 pos = player.transform.position;
        float damagepc = 1;
        for (int i = 0; i < player.skill.Length; i++)
        {
            damagepc *= player.skill[i].BeforeAttack();
        }
        // With no targets, the turn waits one frame and hands over without attacking.
        if(enemybattleList.Count <= 0)
        {
            yield return null;
            ChoseAttack();
            yield break;
        }
        player.transform.position = new Vector2((player.transform.position.x + enemybattleList[0].transform.position.x)/2,
            (player.transform.position.y + enemybattleList[0].transform.position.y) / 2);

        yield return new WaitForSeconds(0.1f);

        player.transform.position = pos;
        // Hits when the roll exceeds the first target's dodge. With dodge 0.2, about one strike in
        // five misses.
        if (UnityEngine.Random.Range(0f, 1f) > enemybattleList[0].dodge)
        {
            float randomCrit = UnityEngine.Random.Range(0f, 1f);
            bool isCrit = false;
            // One crit roll covers the whole strike, so every target takes crit damage and every
            // skill's OnCrit fires once.
            if (randomCrit < player.crit)
            {
                isCrit = true;
                for (int i = 0; i < player.skill.Length; i++)
                {
                    player.skill[i].OnCrit();
                }
            }
            int addexp = 0;
            for (int j = 0; j < enemybattleList.Count; j++)
            {
                float hurtpc = enemybattleList[j].enemySkill.OnHurt();
                float hurtpc2 = enemybattleList[j].enemySkill.OnHurt();

                float hurt = player.atk * (1 - enemybattleList[j].def);
                GameObject hurtnum;
                if (isCrit)
                {
                    hurt *= player.critadd;
                    hurtnum = gameManager.uiManager.mUIFacade.CreatUI("CritNum");
                }
                else
                {
                    hurtnum = gameManager.uiManager.mUIFacade.CreatUI("HurtNum");
                }

                // Damage example: atk 20 against def 0.25 gives 15. With damagepc 1, turedamege 3
                // and both multipliers 1 this is 18. On a crit with critadd 1.5 it is 22.5 + 3 =
                // 25.5, truncated to 25.
                int realhurt = (int)((hurt*damagepc + player.turedamege)*hurtpc*hurtpc2);
                string texts = "";
                if (isCrit)
                {
                    texts = $"<color=red>暴击</color>！你对<color=blue>{enemybattleList[j].nameText.text}</color>造成了<color=yellow>{realhurt}</color>点伤害！";
                }
                else
                {
                    texts = $"你对<color=blue>{enemybattleList[j].nameText.text}</color>造成了<color=yellow>{realhurt}</color>点伤害！";
                }

                AddText(texts);

                hurtnum.transform.position = enemybattleList[j].transform.position;
                hurtnum.GetComponent<HurtNum>().numText.text = realhurt.ToString();
                // A boss or story death sets isbossdead, which ends the turn loop, and starts the
                // matching exit coroutine. An ordinary death respawns the enemy and fires OnKill
                // on every player skill.
                if (enemybattleList[j].Hurt(realhurt)) //when dead
                {
                    if (battlemodle == 1)
                    {
                        isbossdead = true;
                        StartCoroutine(OutJuQingFight());
                    }
                    else if (battlemodle == 2)
                    {
                        isbossdead = true;
                        StartCoroutine(OutBossFight());
                    }
                    else
                    {
                        enemybattleList[j].enemySkill.OnDie();
                        StartCoroutine(ReBoneEnemy(enemybattleList[j]));
                        for (int k = 0; k < player.skill.Length; k++)
                        {
                            player.skill[k].OnKill();
                        }
                    }

                    int playerlevel = gameManager.model.exp / 100 + 1;
                    int leveldown = enemybattleList[j].level - playerlevel;
                    // Range(5, 10) yields 5 to 9, plus 2 for each level the enemy is above the
                    // player, with a floor of 0. Example: player level 3 against enemy level 1
                    // gives 1 to 5. Against enemy level 8 it gives 15 to 19.
                    int getexp = UnityEngine.Random.Range(5, 10) + leveldown * 2; 
                    if(getexp < 0)
                    {
                        getexp = 0;
                    }
                    addexp += getexp;
                    texts = $"你击杀了<color=blue>{enemybattleList[j].nameText.text}</color>！！！";
                }
                else
                {
                    // A surviving target's skill reacts to its health band after this hit: OnCuter
                    // below 25%, OnHarf from 25% up to 50%.
                    float blood = enemybattleList[j].hp / enemybattleList[j].hpmax;
                    if(blood < 0.25f)
                    {
                        enemybattleList[j].enemySkill.OnCuter();
                    }
                    else if(blood < 0.5f)
                    {
                        enemybattleList[j].enemySkill.OnHarf();
                    }
                }
            }
            // All exp from the strike is added at once. If the level changed, 5 talent points are
            // granted a single time. For example, exp 95 plus 30 moves from level 1 to 2 and shows
            // the talent panel.
            int oldlevel = gameManager.model.exp / 100 + 1;
            gameManager.model.exp += addexp;

            int playerlevel2 = gameManager.model.exp / 100 + 1;
            int playerexp = gameManager.model.exp % 100;
            player.levelText.text = "(Lv" + playerlevel2 + ")";
            leftText[1].text = "LV" + playerlevel2 + "(" + playerexp + ")";

            if (oldlevel != playerlevel2)
            {
                string texts = $"你<color=red>升级了！！</color>";
                AddText(texts);
                gameManager.model.tianFuPoint += 5;
                tianfuPanel.SetActive(true);
                tianfuText.text = "剩余天赋(" + gameManager.model.tianFuPoint + ")";
            }

            // A landed hit holds 0.5 s before the next turn, against 0.28 s after a miss. Half of
            // landed hits also shake shakepos.
            costtime = 0.5f;
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                shakepos.DOShakePosition(0.45f, 50f, 10, 90, false, true);
            }
        }
        else
        {
            GameObject hurtnum = gameManager.uiManager.mUIFacade.CreatUI("HurtNum");
            hurtnum.transform.position = enemybattleList[0].transform.position;
            hurtnum.GetComponent<HurtNum>().numText.text = "闪避";

            string texts = $"敌方<color=green>闪避了</color>你的攻击！";
            AddText(texts);


        }

        // After a boss or story kill the chain stops here, with no AfterAttack, no player.Hell and
        // no next turn, and the exit coroutine takes over.
        if (!isbossdead)
        {
            yield return new WaitForSeconds(costtime);
            for (int i = 0; i < player.skill.Length; i++)
            {
                player.skill[i].AfterAttack();
            }
            player.Hell();
            ChoseAttack();

        }

    }


    /// <summary>
    /// Unlocks one random skill id from 1 to 17 using weights out of 65. Ids 5, 11 and 17 weigh 1
    /// each. Ids 4, 10 and 16 weigh 2. Ids 3, 9 and 15 weigh 3. Ids 2, 8 and 14 weigh 4. Ids 1 and
    /// 7 weigh 5. Ids 6 and 12 weigh 10, and 13 takes the last 5. Id 0 is never drawn, and an id
    /// already owned can be drawn again.
    /// </summary>
    public void GetSkill()
    {
        int r = UnityEngine.Random.Range(0, 65);
        if(r < 1)
        {
            buttonTransform[5].gameObject.SetActive(true);
            gameManager.model.skillbool[5] = true;
        }
        else if(r < 2)
        {
            buttonTransform[11].gameObject.SetActive(true);
            gameManager.model.skillbool[11] = true;
        }
        else if (r < 3)
        {
            buttonTransform[17].gameObject.SetActive(true);
            gameManager.model.skillbool[17] = true;
        }
        else if (r < 5)
        {
            buttonTransform[4].gameObject.SetActive(true);
            gameManager.model.skillbool[4] = true;
        }
        else if (r < 7)
        {
            buttonTransform[10].gameObject.SetActive(true);
            gameManager.model.skillbool[10] = true;
        }
        else if (r < 9)
        {
            buttonTransform[16].gameObject.SetActive(true);
            gameManager.model.skillbool[16] = true;
        }
        else if (r < 12)
        {
            buttonTransform[3].gameObject.SetActive(true);
            gameManager.model.skillbool[3] = true;
        }
        else if (r < 15)
        {
            buttonTransform[9].gameObject.SetActive(true);
            gameManager.model.skillbool[9] = true;
        }
        else if (r < 18)
        {
            buttonTransform[15].gameObject.SetActive(true);
            gameManager.model.skillbool[15] = true;
        }
        else if (r < 22)
        {
            buttonTransform[2].gameObject.SetActive(true);
            gameManager.model.skillbool[2] = true;
        }
        else if (r < 26)
        {
            buttonTransform[8].gameObject.SetActive(true);
            gameManager.model.skillbool[8] = true;
        }
        else if (r < 30)
        {
            buttonTransform[14].gameObject.SetActive(true);
            gameManager.model.skillbool[14] = true;
        }
        else if (r < 35)
        {
            buttonTransform[1].gameObject.SetActive(true);
            gameManager.model.skillbool[1] = true;
        }
        else if (r < 40)
        {
            buttonTransform[7].gameObject.SetActive(true);
            gameManager.model.skillbool[7] = true;
        }
        else if (r < 50)
        {
            buttonTransform[6].gameObject.SetActive(true);
            gameManager.model.skillbool[6] = true;
        }
        else if (r < 60)
        {
            buttonTransform[12].gameObject.SetActive(true);
            gameManager.model.skillbool[12] = true;
        }
        else
        {
            buttonTransform[13].gameObject.SetActive(true);
            gameManager.model.skillbool[13] = true;
        }

        string texts = $"<color=blue>你学会了新的技能！</color>";
        AddText(texts);
    }

    /// <summary>
    /// Syncs button visibility with skillbool. buttonTransform needs at least as many entries as
    /// skillbool.
    /// </summary>
    public void ShowSkill()
    {
        for (int i = 0; i < gameManager.model.skillbool.Length; i++)
        {
            if (gameManager.model.skillbool[i])
            {
                buttonTransform[i].gameObject.SetActive(true);
            }
            else
            {
                buttonTransform[i].gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Enemy turn. A random member of enemys lunges toward the player, and the player's dodge is
    /// rolled. On a hit, the OnHurt results of all player skills multiply the damage. The log shows
    /// the truncated pre-multiplier damage while the popup shows the final number. Example: atk 30
    /// against def 0.2 gives 24; with turedamege 2 and a multiplier of 0.9 the popup shows 23.
    /// </summary>
    public IEnumerator EnemyAttack()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Melee");
        bool isdead = false;

        int r = UnityEngine.Random.Range(0,enemys.Length);
        Charactor enemy = enemys[r];
        Vector2 pos = enemy.transform.position;
        
        enemy.transform.position = new Vector2((player.transform.position.x + enemy.transform.position.x) / 2,
            (player.transform.position.y + enemy.transform.position.y) / 2);

        yield return new WaitForSeconds(0.1f);

        enemy.transform.position = pos;

        if (UnityEngine.Random.Range(0f, 1f) > player.dodge)
        {
            enemy.enemySkill.OnBeforeAttack();

            float hurtpc = 1;
            for (int i = 0; i < player.skill.Length; i++)
            {
                hurtpc *= player.skill[i].OnHurt();
            }

            bool isCrit = false;
            float randomCrit = UnityEngine.Random.Range(0f, 1f);
            float hurt = enemy.atk * (1- player.def);
            if (randomCrit < enemy.crit)
            {
                isCrit = true;
            }
            string texts = "";
            GameObject hurtnum;
            if (isCrit)
            {
                hurt *= enemy.critadd;
                hurtnum = gameManager.uiManager.mUIFacade.CreatUI("CritNum");
                texts = $"<color=red>暴击</color>！<color=blue>{enemy.nameText.text}</color>的攻击对你造成了<color=yellow>{(int)hurt}</color>点伤害！";
            }
            else
            {
                hurtnum = gameManager.uiManager.mUIFacade.CreatUI("HurtNum");
                texts = $"<color=blue>{enemy.nameText.text}</color>的攻击对你造成了<color=yellow>{(int)hurt}</color>点伤害！";
            }

            AddText(texts);

            int realhurt = (int)((hurt + enemy.turedamege) * hurtpc);
            hurtnum.transform.position = player.transform.position;
            hurtnum.GetComponent<HurtNum>().numText.text = realhurt.ToString();

            isdead = player.Hurt(realhurt);
        }
        else
        {
            string texts = $"厉害！！你<color=green>躲开了</color>敌方的攻击！";
            AddText(texts);
            for (int i = 0; i < player.skill.Length; i++)
            {
                player.skill[i].OnDodge();
            }

            GameObject hurtnum = gameManager.uiManager.mUIFacade.CreatUI("HurtNum");
            hurtnum.transform.position = player.transform.position;
            hurtnum.GetComponent<HurtNum>().numText.text = "闪避";
        }

        yield return new WaitForSeconds(0.25f);

        // On death the cooldown is cleared so OnXiuLianButtonDown is not blocked. That call takes
        // its leaving branch while isBattle is still true, and no further turn is chained.
        if (isdead)
        {
            string texts = $"<color=green>你挂了！</color>";
            AddText(texts);
            if (isBattle)
            {
                battleCoolDown = 0;
            }
            OnXiuLianButtonDown();
            deadPanel.SetActive(true);
        }
        else
        {
            // The player's health band fires OnCuter (below 25%) or OnHarf (25% up to 50%) on
            // every skill before the stats are redrawn.
            float blood = player.hp / player.hpmax;
            if (blood < 0.25f)
            {
                for (int i = 0; i < player.skill.Length; i++)
                {
                    player.skill[i].OnCuter();
                }
            }
            else if (blood < 0.5f)
            {
                for (int i = 0; i < player.skill.Length; i++)
                {
                    player.skill[i].OnHarf();
                }
            }

            PlayerShow();
            enemy.enemySkill.OnAfterAttack();

            ChoseAttack();
        }

    }

    /// <summary>
    /// Respawns a killed enemy. It places a particle, hides the enemy at scale zero, waits 0.25 s,
    /// starts an overshooting scale back to 1 and re-rolls the enemy from the same enemyDic window
    /// UpdateMonster uses.
    /// </summary>
    public IEnumerator ReBoneEnemy(Charactor charactor)
    {
        GameObject partical = gameManager.GetGameObjectResource(FactoryType.GameFactory, "Deadpartical");
        Vector2 pos = Camera.main.ScreenToWorldPoint(charactor.transform.position);
        partical.transform.position = pos;
        charactor.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.25f);
        charactor.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);

        int max = gameManager.model.whichMap + 7;
        if (max > gameManager.model.enemyDic.Length)
        {
            max = gameManager.model.enemyDic.Length;
        }
        else if (max < 8)
        {
            max = 8;
        }
        int r = UnityEngine.Random.Range(max-8, max);
        CharacterDefine characterDefine = gameManager.model.enemyDic[r];
        charactor.SetUp(characterDefine, 
            gameManager.model.GetMonsterLevel());

        charactor.enemySkill.OnIntoBattle();
    }


    public GameObject deadPanel;

    /// <summary>
    /// Plays a reward video whose three callbacks all run AfterGuangGao. The coroutine below closes
    /// the panel after 0.3 s whether or not any callback fires.
    /// </summary>
    public void CloseDeadPanel()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");

        AndroidAdController.instance.ShowRewardVideoAd(new AdCallBack(() =>
        {
            AfterGuangGao();
        }),
        new AdCallBack(() =>
        {
            AfterGuangGao();
        }),
        new AdCallBack(() =>
        {
            AfterGuangGao();
        }));

        StartCoroutine(CLoseDeadPanelIE());
    }

    IEnumerator CLoseDeadPanelIE()
    {
        yield return new WaitForSeconds(0.3f);
        deadPanel.SetActive(false);
        // The same restore steps as AfterGuangGao, applied only when the death happened in a boss
        // or story fight.
        if (battlemodle != 0)
        {
            enemys = baseEnemys;
            player.transform.position = normalpos.position;
            boss.transform.localScale = Vector3.zero;
            enemypanel.SetActive(true);
            buttons.SetActive(true);
            isBattle = false;
            player.SetUp(gameManager.model);
            PlayerShow();
        }
    }

    /// <summary>
    /// Closes the death panel and, after a boss or story fight, puts back the normal enemies,
    /// layout and player stats.
    /// </summary>
    public void AfterGuangGao()
    {
        deadPanel.SetActive(false);
        if (battlemodle != 0)
        {
            enemys = baseEnemys;
            player.transform.position = normalpos.position;
            boss.transform.localScale = Vector3.zero;
            enemypanel.SetActive(true);
            buttons.SetActive(true);
            isBattle = false;
            player.SetUp(gameManager.model);
            PlayerShow();
        }

    }


    /// <summary>
    /// Deletes every PlayerPrefs key, including "Data", so the next entry starts fresh with the
    /// name prompt, then switches to the menu scene state.
    /// </summary>
    public void QuitButtonDown()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");
        PlayerPrefs.DeleteAll();
        mUIFacade.ChangeSceneState(new ManuSceneState(mUIFacade));
    }

    /// <summary>
    /// Saves the model before switching to the menu scene state, so EnterPanel or InitPanel can
    /// load it again.
    /// </summary>
    public void ExitButtonDown()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");
        gameManager.model.SaveData();
        mUIFacade.ChangeSceneState(new ManuSceneState(mUIFacade));
    }

    /// <summary>
    /// Takes a bossDic index. Unlike JuQingFight it does not check isBattle itself; OpenFuBenPanel
    /// already refuses to open during a fight.
    /// </summary>
    public void BossFight(int whichBoss)
    {
        StartCoroutine(IntoBossFight(whichBoss));
    }


    /// <summary>
    /// Refuses during a fight by showing the "NeedOutBattle" UI. Otherwise it starts the story boss
    /// fight.
    /// </summary>
    public void JuQingFight()
    {
        if(isBattle)
        {
            gameManager.uiManager.mUIFacade.CreatUIAndSetUIPosition("NeedOutBattle");
        }
        else
        {
            StartCoroutine(IntoJuqingFight());
        }
        
    }

    /// <summary>
    /// Swaps enemys for a one-element array holding boss and moves into the boss layout. The boss
    /// scales in after 0.5 s and the turn loop starts 0.5 s later. isBattle is set right away, so
    /// talent and other battle-gated buttons refuse during the intro.
    /// </summary>
    public IEnumerator IntoBossFight(int whichBoss)
    {
        fubenpanel.SetActive(false);
        whichboosbutton = whichBoss;
        isBattle = true;
        battlemodle = 2;
        enemys = new Charactor[1];
        enemys[0] = boss;
        player.transform.position = bosspos.position;
        enemypanel.SetActive(false);
        buttons.SetActive(false);
        boss.gameObject.SetActive(true);
        boss.transform.localScale = Vector3.zero;
        CharacterDefine characterDefine = gameManager.model.bossDic[whichBoss];
        boss.SetUp(characterDefine, gameManager.model.GetMonsterLevel());
        yield return new WaitForSeconds(0.5f);
        boss.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
        boss.enemySkill.OnIntoBattle();

        yield return new WaitForSeconds(0.5f);
        RandomAttack();

    }

    public IEnumerator IntoJuqingFight()
    {


        isBattle = true;
        battlemodle = 1;
        enemys = new Charactor[1];
        enemys[0] = boss;
        player.transform.position = bosspos.position;
        enemypanel.SetActive(false);
        buttons.SetActive(false);
        boss.gameObject.SetActive(true);
        boss.transform.localScale = Vector3.zero;
        // Story fights use bossDic indices 0 to 19, so a larger whichBoss is held at 19.
        int whichBoss = gameManager.model.whichBoss;
        if (whichBoss >= 20)
        {
            whichBoss = 19;
        }
        CharacterDefine characterDefine = gameManager.model.bossDic[whichBoss];
        boss.SetUp(characterDefine, gameManager.model.GetMonsterLevel());
        yield return new WaitForSeconds(0.5f);
        boss.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
        boss.enemySkill.OnIntoBattle();

        yield return new WaitForSeconds(0.5f);
        RandomAttack();

    }


    /// <summary>
    /// Restores the normal layout after a boss kill. The reward applies only when whichboosbutton
    /// is at least whichFuben + 20; for example, with whichFuben 2 it takes boss index 22. The
    /// reward raises whichFuben, which reveals one more button in OpenFuBenPanel, and unlocks a
    /// random skill.
    /// </summary>
    public IEnumerator OutBossFight()
    {
        enemys = baseEnemys;
        GameObject partical = gameManager.GetGameObjectResource(FactoryType.GameFactory, "Deadpartical");
        Vector2 pos = Camera.main.ScreenToWorldPoint(boss.transform.position);
        partical.transform.position = pos;
        boss.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.5f);
        player.transform.position = normalpos.position;
        enemypanel.SetActive(true);
        buttons.SetActive(true);
        isBattle = false;
        player.SetUp(gameManager.model);
        PlayerShow();

        if((gameManager.model.whichFuben+20) <= whichboosbutton)
        {
            gameManager.model.whichFuben++;
            GetSkill();
        }
    }

    /// <summary>
    /// Restores the normal layout and advances the story boss. Reaching 20 holds it at 19 and opens
    /// WinPanel. The recommended level is whichBoss × 5 + 5, so whichBoss 3 shows 20.
    /// </summary>
    public IEnumerator OutJuQingFight()
    {
        enemys = baseEnemys;
        GameObject partical = gameManager.GetGameObjectResource(FactoryType.GameFactory, "Deadpartical");
        Vector2 pos = Camera.main.ScreenToWorldPoint(boss.transform.position);
        partical.transform.position = pos;
        boss.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.5f);
        player.transform.position = normalpos.position;
        enemypanel.SetActive(true);
        buttons.SetActive(true);
        isBattle = false;
        player.SetUp(gameManager.model);
        PlayerShow();

        string texts = $"☆☆☆☆☆☆☆\n" +
                                 $"击败了BOSS,获得了进入下一层的资格！\n" +
                                 $"☆☆☆☆☆☆☆";
        AddText(texts);
        gameManager.model.whichBoss++;
        if(gameManager.model.whichBoss >= 20)
        {
            gameManager.model.whichBoss = 19;
            WinPanel.SetActive(true);
        }

        tuijianText.text = "推荐等级:" + (gameManager.model.whichBoss * 5 + 5);

    }


    /// <summary>
    /// Spends one talent point on stat 0 to 7 and refuses during a fight. def and dodge are capped
    /// at 0.5. A press that would pass the cap clamps the stat, spends nothing and shows
    /// "ShanBiFull"; for example, dodge 0.5 becomes 0.505 and is set back to 0.5. An unknown index
    /// also ends in that message.
    /// </summary>
    public void OnTianfuButtonDown(int whichOne)
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");
        if (isBattle)
        {
            gameManager.uiManager.mUIFacade.CreatUIAndSetUIPosition("InBattle");
            return;
        }

        bool canuse = false;
        switch (whichOne)
        {
            case 0:
                gameManager.model.playerHP += 5;
                canuse = true;
                break;
            case 1:
                gameManager.model.playerAtk += 1;
                canuse = true;
                break;
            case 2:
                gameManager.model.playerDef += 0.005f;
                if (gameManager.model.playerDef > 0.5f)
                {
                    gameManager.model.playerDef = 0.5f;
                }
                else
                {
                    canuse = true;
                }
                break;
            case 3:
                gameManager.model.playerDodge += 0.005f;
                if (gameManager.model.playerDodge > 0.5f)
                {
                    gameManager.model.playerDodge = 0.5f;
                }
                else
                {
                    canuse = true;
                }
                break;
            case 4:
                gameManager.model.playerHPADD += 0.005f;
                canuse = true;
                break;
            case 5:
                gameManager.model.playerCrit += 0.01f;
                canuse = true;
                break;
            case 6:
                gameManager.model.playerCritAdd += 0.15f;
                canuse = true;
                break;
            case 7:
                gameManager.model.playerTrueDaname += 1;
                canuse = true;
                break;
        }

        if (canuse)
        {
            // player.SetUp runs before PlayerShow so the shown numbers include the new point.
            gameManager.model.tianFuPoint--;

            player.SetUp(gameManager.model);
            PlayerShow();
            tianfuText.text = "剩余天赋(" + gameManager.model.tianFuPoint + ")";
            
            if (gameManager.model.tianFuPoint <= 0)
            {
                tianfuPanel.SetActive(false);
            }
        }
        else
        {
            gameManager.uiManager.mUIFacade.CreatUIAndSetUIPosition("ShanBiFull");
        }
    }

    /// <summary>
    /// Every five floors need one story boss. whichMap / 5 must not exceed whichBoss. With
    /// whichBoss 0, floors 1 to 4 can advance to 5, but floor 5 gives 1 &gt; 0 and is blocked until
    /// the first story win. The floor is capped at 100, and each move re-rolls the monsters.
    /// </summary>
    public void OnfowardButtonDown()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");

        int bossmaplevel = gameManager.model.whichMap / 5;
        int whichbosslevel = gameManager.model.whichBoss;
        if(bossmaplevel > whichbosslevel)
        {
            gameManager.uiManager.mUIFacade.CreatUIAndSetUIPosition("NeedJuQing");
            return;
        }
        else
        {
            gameManager.model.whichMap += 1;
        }

        if (gameManager.model.whichMap > 100)
        {
            gameManager.model.whichMap = 100;
        }
        mapText.text = "（第" + gameManager.model.whichMap + "层）";
        UpdateMonster();
    }
    /// <summary>
    /// Steps down one floor, with a floor of 1, and re-rolls the monsters for the new window.
    /// </summary>
    public void OnbackButtonDown()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");
        gameManager.model.whichMap -= 1;
        if (gameManager.model.whichMap < 1)
        {
            gameManager.model.whichMap = 1;
        }
        if (gameManager.model.whichMap < 0)
        {
            gameManager.model.whichMap = 0;
        }
        mapText.text = "（第" + gameManager.model.whichMap + "层）";
        UpdateMonster();
    }


    /// <summary>
    /// Refuses during a fight. Otherwise it shows only the first whichFuben buttons, so each boss
    /// reward from OutBossFight reveals one more.
    /// </summary>
    public void OpenFuBenPanel()
    {
        if (isBattle)
        {
            gameManager.uiManager.mUIFacade.CreatUIAndSetUIPosition("NeedOutBattle");
        }
        else
        {
            fubenpanel.SetActive(true);
            for(int i = 0; i < fubenbutton.Length; i++)
            {
                if(i < gameManager.model.whichFuben)
                {
                    fubenbutton[i].SetActive(true);
                }
                else
                {
                    fubenbutton[i].SetActive(false);
                }
            }
        }
    }

    public void CloseFuBenPanel()
    {
        fubenpanel.SetActive(false);
    }

    /// <summary>
    /// Ids 0 to 5 fill slot 0, 6 to 11 fill slot 1 and 12 to 17 fill slot 2. Each call creates a
    /// new skill that replaces whatever is in the slot, then moves that slot's marker. skillbool is
    /// not checked here; ShowSkill hides locked buttons instead.
    /// </summary>
    public void SetSkill(int whichskill)
    {
        switch (whichskill)
        {
            case 0:
                player.skill[0] = new PlayerSkill00();
                SetGou(0, buttonTransform[0]);
                break;
            case 1:
                player.skill[0] = new PlayerSkill01();
                SetGou(0, buttonTransform[1]);
                break;
            case 2:
                player.skill[0] = new PlayerSkill02();
                SetGou(0, buttonTransform[2]);
                break;
            case 3:
                player.skill[0] = new PlayerSkill03();
                SetGou(0, buttonTransform[3]);
                break;
            case 4:
                player.skill[0] = new PlayerSkill04();
                SetGou(0, buttonTransform[4]);
                break;
            case 5:
                player.skill[0] = new PlayerSkill05();
                SetGou(0, buttonTransform[5]);
                break;
            case 6:
                player.skill[1] = new PlayerSkill06();
                SetGou(1, buttonTransform[6]);
                break;
            case 7:
                player.skill[1] = new PlayerSkill07();
                SetGou(1, buttonTransform[7]);
                break;
            case 8:
                player.skill[1] = new PlayerSkill08();
                SetGou(1, buttonTransform[8]);
                break;
            case 9:
                player.skill[1] = new PlayerSkill09();
                SetGou(1, buttonTransform[9]);
                break;
            case 10:
                player.skill[1] = new PlayerSkill10();
                SetGou(1, buttonTransform[10]);
                break;
            case 11:
                player.skill[1] = new PlayerSkill11();
                SetGou(1, buttonTransform[11]);
                break;
            case 12:
                player.skill[2] = new PlayerSkill12();
                SetGou(2, buttonTransform[12]);
                break;
            case 13:
                player.skill[2] = new PlayerSkill13();
                SetGou(2, buttonTransform[13]);
                break;
            case 14:
                player.skill[2] = new PlayerSkill14();
                SetGou(2, buttonTransform[14]);
                break;
            case 15:
                player.skill[2] = new PlayerSkill15();
                SetGou(2, buttonTransform[15]);
                break;
            case 16:
                player.skill[2] = new PlayerSkill16();
                SetGou(2, buttonTransform[16]);
                break;
            case 17:
                player.skill[2] = new PlayerSkill17();
                SetGou(2, buttonTransform[17]);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Any slot other than 0 or 1 moves gou[2]. The parameter named transform hides the component's
    /// own transform inside this method.
    /// </summary>
    public void SetGou(int whichgou, Transform transform)
    {
        if (whichgou == 0)
        {
            gou[0].transform.position = transform.position;
        }
        else if (whichgou == 1)
        {
            gou[1].transform.position = transform.position;
        }
        else
        {
            gou[2].transform.position = transform.position;
        }
    }

    /// <summary>
    /// Shows the tooltip object with the given text at the given position. HideWord hides it again.
    /// </summary>
    public void ShowWord(Vector3 pos, string word)
    {
        showobj.SetActive(true);
        showText.text = word;
        showobj.transform.position = pos;
    }

    public void HideWord()
    {
        showobj.SetActive(false);
    }

    /// <summary>
    /// Once the log passes 3000 characters it is wiped completely before the new entry is appended.
    /// Every entry starts with a newline, so a fresh log begins with an empty line. Callers pass
    /// rich-text color tags.
    /// </summary>
    public void AddText(string word)
    {
        if (downText.text.Length > 3000)
        {
            downText.text = "";
        }
        downText.text = downText.text +  "\n" + word;
    }


    public GameObject comfigPanel;

    /// <summary>
    /// Opens the config panel with a click sound. CloseComfigPanel closes it.
    /// </summary>
    public void OpenConfigPanel()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");
        comfigPanel.SetActive(true);
    }

    public void CloseComfigPanel()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");
        comfigPanel.SetActive(false);
    }

    public Image musicImg;

    /// <summary>
    /// Flips isMusic and keeps the switch sprite, background music and the isClipPlay flag in step:
    /// kaiguan[1] with music off, kaiguan[0] with music on.
    /// </summary>
    public void OnMusicButtonDown()
    {
        gameManager.audioSourceMagager.PlayEffectMusic("Button");
        if (isMusic)
        {
            isMusic = false;
            musicImg.sprite = kaiguan[1];
            gameManager.audioSourceMagager.CloseBGMusic();
            gameManager.audioSourceMagager.isClipPlay = false;
        }
        else
        {
            isMusic = true;
            musicImg.sprite = kaiguan[0];
            gameManager.audioSourceMagager.OpenBGMusic();
            gameManager.audioSourceMagager.isClipPlay = true;
        }
    }

}
