/// <summary>
/// The hooks a fight calls on a monster. No monster data names a skill, so each monster has
/// this plain one, which changes nothing.
/// </summary>
public class EnemySkill
{
    public void OnIntoBattle()
    {
    }

    public float OnHurt()
    {
        return 1;
    }

    public void OnDie()
    {
    }

    public void OnCuter()
    {
    }

    public void OnHarf()
    {
    }

    public void OnBeforeAttack()
    {
    }

    public void OnAfterAttack()
    {
    }
}
