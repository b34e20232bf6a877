/// <summary>
/// Holds the game panel that PlayerSkill reads the player from.
/// </summary>
public class View
{
    public GamePanel gamePanel;
}
