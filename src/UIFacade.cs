/*
 * Tracks the current scene state and panel. A change first exits the old state, which closes its
 * panel, and then the new state loads its scene and shows a fresh panel built from
 * Prefabs/UIPanel.
 */
using UnityEngine;

public class UIFacade
{
    private IBaseSceneState currentSceneState;
    private BasePanel currentPanel;

    public void ChangeSceneState(IBaseSceneState baseSceneState)
    {
        // The first change has no earlier state to exit.
        if (currentSceneState != null)
        {
            currentSceneState.ExitScene();
        }
        currentSceneState = baseSceneState;
        currentSceneState.EnterScene();
    }

    public GameObject CreatUI(string uiName)
    {
        return GameManager.Instance.GetGameObjectResource(FactoryType.UIFactory, uiName);
    }

    public GameObject CreatUIAndSetUIPosition(string uiName)
    {
        GameObject ui = CreatUI(uiName);
        ui.transform.position = Vector3.zero;
        return ui;
    }

    public void ShowPanel(string panelName)
    {
        // InitPanel runs before EnterPanel, once the new instance's Awake has set its facade.
        currentPanel = GameManager.Instance.GetGameObjectResource(FactoryType.UIPanelFactory, panelName).GetComponent<BasePanel>();
        currentPanel.InitPanel();
        currentPanel.EnterPanel();
    }

    public void ClosePanel()
    {
        currentPanel.ExitPanel();
    }
}
