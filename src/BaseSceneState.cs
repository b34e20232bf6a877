using UnityEngine.SceneManagement;

/// <summary>
/// Entering a scene state loads its scene and shows its panel; leaving it closes the panel.
/// </summary>
public class BaseSceneState : IBaseSceneState
{
    private UIFacade mUIFacade;
    private string sceneName;
    private string panelName;

    public BaseSceneState(UIFacade uiFacade, string sceneName, string panelName)
    {
        mUIFacade = uiFacade;
        this.sceneName = sceneName;
        this.panelName = panelName;
    }

    public void EnterScene()
    {
        SceneManager.LoadScene(sceneName);
        mUIFacade.ShowPanel(panelName);
    }

    public void ExitScene()
    {
        mUIFacade.ClosePanel();
    }
}
