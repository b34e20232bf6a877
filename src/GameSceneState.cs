/// <summary>
/// Game scene state: loads GameScene and shows the GamePanel prefab.
/// </summary>
public class GameSceneState : BaseSceneState
{
    public GameSceneState(UIFacade uiFacade) : base(uiFacade, "GameScene", "GamePanel")
    {
    }
}
