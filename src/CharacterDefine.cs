/// <summary>
/// A monster's level-1 values; hp, atk and turedamege grow with its level.
/// </summary>
public class CharacterDefine
{
    public string name;
    public float hp;
    public float atk;
    public float def;
    public float dodge;
    public float crit;
    public float critadd;
    public float turedamege;
}
