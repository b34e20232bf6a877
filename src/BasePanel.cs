/*
 * A panel script's base: Awake takes the shared UIFacade from GameManager.Instance, which must
 * already exist; the four hooks are empty here.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{
    protected UIFacade mUIFacade;

    protected virtual void Awake()
    {
        mUIFacade = GameManager.Instance.uiManager.mUIFacade;
    }

    public virtual void InitPanel()
    {
    }

    public virtual void EnterPanel()
    {
    }

    public virtual void ExitPanel()
    {
    }

    public virtual void UpdatePanel()
    {
    }
}
