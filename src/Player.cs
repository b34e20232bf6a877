/*
 * The player fighter. SetUp fills its stats from the Model, and Heal restores a share of hpmax,
 * capped at hpmax. The skill array holds three slots, and the first one targets a single enemy.
 */
using UnityEngine.UI;

public class Player : Charactor
{
    public Text levelText;
    public Text powerText;
    public PlayerSkill[] skill = { new PlayerSkill00(), new PlayerSkill(), new PlayerSkill() };

    public void SetUp(Model model)
    {
        // Example: exp 250 gives 250 / 100 + 1 = level 3.
        level = model.exp / 100 + 1;
        hpmax = model.playerHP;
        hp = hpmax;
        atk = model.playerAtk;
        def = model.playerDef;
        dodge = model.playerDodge;
        hpadd = model.playerHPADD;
        crit = model.playerCrit;
        critadd = model.playerCritAdd;
        turedamege = model.playerTrueDaname;
    }

    public void Hell()
    {
        Heal(hpadd);
    }

    /// <summary>
    /// Heals a share of hpmax, never past it.
    /// </summary>
    public void Heal(float share)
    {
        hp += share * hpmax;
        if (hp > hpmax)
        {
            hp = hpmax;
        }
    }
}
