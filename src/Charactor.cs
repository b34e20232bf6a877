/*
 * A fighter's stats with a name label and a health bar. SetUp copies a monster's level-1 values,
 * multiplying hp, atk and turedamege by the level, and Hurt lowers hp and redraws the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class Charactor : MonoBehaviour
{
    public Text nameText;
    public Image bloodImage;
    public int level;
    public float hp;
    public float hpmax;
    public float atk;
    public float def;
    public float dodge;
    public float crit;
    public float critadd;
    public float hpadd;
    public float turedamege;
    public EnemySkill enemySkill = new EnemySkill();

    public void SetUp(CharacterDefine characterDefine, int level)
    {
        this.level = level;
        // Example: base hp 50 at level 3 gives hpmax 150, and the fight starts at full health.
        hpmax = characterDefine.hp * level;
        hp = hpmax;
        atk = characterDefine.atk * level;
        def = characterDefine.def;
        dodge = characterDefine.dodge;
        crit = characterDefine.crit;
        critadd = characterDefine.critadd;
        turedamege = characterDefine.turedamege * level;
        nameText.text = characterDefine.name;
        bloodImage.fillAmount = 1;
    }

    /// <summary>
    /// True when the blow leaves no health.
    /// </summary>
    public bool Hurt(int hurt)
    {
        hp -= hurt;
        // Clamping at 0 keeps the bar from going negative: hp 5 hit for 8 becomes 0, fill 0, and
        // Hurt returns true.
        if (hp < 0)
        {
            hp = 0;
        }
        bloodImage.fillAmount = hp / hpmax;
        return hp <= 0;
    }
}
