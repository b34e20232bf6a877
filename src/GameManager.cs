using UnityEngine;

/// <summary>
/// The game's start: the first scene's only object. It keeps itself across scenes, makes the
/// model, view, UI and sound, starts the music and enters the menu.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public Model model;
    public View view;
    public UIManager uiManager;
    public AudioSourceManager audioSourceMagager;

    private static readonly string[] factoryPaths = { "Prefabs/UIPanel/", "Prefabs/UI/", "Prefabs/Game/" };

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        model = new Model();
        view = new View();
        uiManager = new UIManager();
        audioSourceMagager = new AudioSourceManager();
        audioSourceMagager.OpenBGMusic();
        uiManager.mUIFacade.ChangeSceneState(new ManuSceneState(uiManager.mUIFacade));
    }

    public GameObject GetGameObjectResource(FactoryType factoryType, string resourcePath)
    {
        return Instantiate(Resources.Load<GameObject>(factoryPaths[(int)factoryType] + resourcePath));
    }
}
