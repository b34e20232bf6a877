/// <summary>
/// Menu panel: its start button plays a click, then enters the game scene.
/// </summary>
public class ManuPanel : BasePanel
{
    public void OnStartButtonDown()
    {
        GameManager.Instance.audioSourceMagager.PlayEffectMusic("Button");
        mUIFacade.ChangeSceneState(new GameSceneState(mUIFacade));
    }
}
