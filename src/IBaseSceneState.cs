/// <summary>
/// UIFacade.ChangeSceneState calls ExitScene on the old state, then EnterScene on the new one.
/// </summary>
public interface IBaseSceneState
{
    void EnterScene();
    void ExitScene();
}
