using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hooks a fight calls on the player's skills. This plain one is an empty slot: it hits
/// no one and changes nothing.
/// </summary>
public class PlayerSkill
{
    protected Player player
    {
        get { return GameManager.Instance.view.gamePanel.player; }
    }

    public virtual void IntoBattle()
    {
    }

    public virtual List<Charactor> DOSkill(Charactor[] enemys)
    {
        return new List<Charactor>();
    }

    public virtual float BeforeAttack()
    {
        return 1;
    }

    public virtual void OnCrit()
    {
    }

    public virtual void OnKill()
    {
    }

    public virtual void AfterAttack()
    {
    }

    public virtual float OnHurt()
    {
        return 1;
    }

    public virtual void OnDodge()
    {
    }

    public virtual void OnCuter()
    {
    }

    public virtual void OnHarf()
    {
    }
}

/// <summary>
/// Slot 0: an attack hits enemyCount different random enemies, all of them where there are fewer.
/// </summary>
public class PlayerSkill00 : PlayerSkill
{
    protected int enemyCount = 1;

    public override List<Charactor> DOSkill(Charactor[] enemys)
    {
        List<Charactor> enemyList = new List<Charactor>(enemys);
        List<Charactor> targets = new List<Charactor>();
        while (targets.Count < enemyCount && enemyList.Count > 0)
        {
            int r = Random.Range(0, enemyList.Count);
            targets.Add(enemyList[r]);
            enemyList.RemoveAt(r);
        }
        return targets;
    }
}

public class PlayerSkill01 : PlayerSkill00
{
    public PlayerSkill01()
    {
        enemyCount = 2;
    }
}

public class PlayerSkill02 : PlayerSkill00
{
    public PlayerSkill02()
    {
        enemyCount = 3;
    }
}

public class PlayerSkill03 : PlayerSkill00
{
    public PlayerSkill03()
    {
        enemyCount = 4;
    }
}

public class PlayerSkill04 : PlayerSkill00
{
    public PlayerSkill04()
    {
        enemyCount = 5;
    }
}

public class PlayerSkill05 : PlayerSkill00
{
    public PlayerSkill05()
    {
        enemyCount = 6;
    }
}

public class PlayerSkill06 : PlayerSkill
{
    public override float BeforeAttack()
    {
        return 1.2f;
    }
}

public class PlayerSkill07 : PlayerSkill
{
    public override void OnCrit()
    {
        player.Heal(0.1f);
    }
}

/// <summary>
/// Each kill adds 5% to atk for the fight.
/// </summary>
public class PlayerSkill08 : PlayerSkill
{
    public override void OnKill()
    {
        player.atk *= 1.05f;
    }
}

/// <summary>
/// Each attack adds 0.01 to crit for the fight.
/// </summary>
public class PlayerSkill09 : PlayerSkill
{
    public override void AfterAttack()
    {
        player.crit += 0.01f;
    }
}

/// <summary>
/// Once the player has been below half health, attacks deal 1.5 times until the next battle.
/// </summary>
public class PlayerSkill10 : PlayerSkill
{
    private bool isHarf;

    public override void IntoBattle()
    {
        isHarf = false;
    }

    public override void OnHarf()
    {
        isHarf = true;
    }

    public override float BeforeAttack()
    {
        return isHarf ? 1.5f : 1;
    }
}

/// <summary>
/// Once the player has been below a quarter of health, attacks deal double until the next battle.
/// </summary>
public class PlayerSkill11 : PlayerSkill
{
    private bool isCuter;

    public override void IntoBattle()
    {
        isCuter = false;
    }

    public override void OnCuter()
    {
        isCuter = true;
    }

    public override float BeforeAttack()
    {
        return isCuter ? 2 : 1;
    }
}

public class PlayerSkill12 : PlayerSkill
{
    public override float OnHurt()
    {
        return 0.9f;
    }
}

public class PlayerSkill13 : PlayerSkill
{
    public override void OnDodge()
    {
        player.Heal(0.05f);
    }
}

public class PlayerSkill14 : PlayerSkill
{
    public override void OnHarf()
    {
        player.Heal(0.1f);
    }
}

public class PlayerSkill15 : PlayerSkill
{
    public override float OnHurt()
    {
        return 0.8f;
    }
}

/// <summary>
/// Below a quarter of health, heals 30% of hpmax once until the next battle.
/// </summary>
public class PlayerSkill16 : PlayerSkill
{
    private bool isUsed;

    public override void IntoBattle()
    {
        isUsed = false;
    }

    public override void OnCuter()
    {
        if (!isUsed)
        {
            isUsed = true;
            player.Heal(0.3f);
        }
    }
}

public class PlayerSkill17 : PlayerSkill
{
    public override float OnHurt()
    {
        return 0.6f;
    }
}
