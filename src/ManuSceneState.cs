/// <summary>
/// Menu scene state: loads ManuScene and shows the ManuPanel prefab.
/// </summary>
public class ManuSceneState : BaseSceneState
{
    public ManuSceneState(UIFacade uiFacade) : base(uiFacade, "ManuScene", "ManuPanel")
    {
    }
}
