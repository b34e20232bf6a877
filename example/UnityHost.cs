// The start: a console program that does the Unity host's part and no more. It builds the prefabs
// that the Unity editor would hold, creates the first scene's GameManager, clicks the buttons that
// are typed, lets game time pass and prints what changed on the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class UnityHost
{
    private static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int>
    {
        { "enemys", 6 }, { "fubenbutton", 3 }, { "buttonTransform", 18 }, { "gou", 3 },
        { "leftText", 11 }, { "zengliangText", 8 }, { "kaiguan", 2 }
    };
    private static readonly string[] hiddenInPrefab =
    {
        "namepanel", "WinPanel", "fubenpanel", "fubenbutton", "tianfuPanel", "showobj", "deadPanel",
        "comfigPanel", "boss", "buttonTransform"
    };
    private static Dictionary<GameObject, string[]> lastSeen = new Dictionary<GameObject, string[]>();

    public static void Main()
    {
        StartGame();
        Report();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Command(line.Trim());
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + (e.InnerException ?? e).Message);
            }
            Report();
        }
    }

    /// <summary>
    /// Registers the prefabs and creates the first scene's object, whose Awake starts the game.
    /// </summary>
    public static void StartGame()
    {
        Resources.Register("Prefabs/UIPanel/GamePanel", () =>
        {
            GamePanel gamePanel = Build(typeof(GamePanel), "GamePanel").GetComponent<GamePanel>();
            gamePanel.baseEnemys = gamePanel.enemys;
            for (int i = 0; i < gamePanel.buttonTransform.Length; i++)
            {
                gamePanel.buttonTransform[i].position = new Vector3(i + 1, 0, 0);
            }
            gamePanel.gou[0].position = gamePanel.buttonTransform[0].position;
            return gamePanel.gameObject;
        });
        Resources.Register("Prefabs/UIPanel/ManuPanel", () => Build(typeof(ManuPanel), "ManuPanel"));
        Resources.Register("Prefabs/UI/HurtNum", () => BuildHurtNum("HurtNum"));
        Resources.Register("Prefabs/UI/CritNum", () => BuildHurtNum("CritNum"));
        new GameObject("GameManager").AddComponent<GameManager>();
    }

    /// <summary>
    /// Clicks the active panel's button: the method typed, with its argument (a pointer's place is
    /// none in a console). "type TEXT" fills the input field, "wait N" lets N seconds pass.
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', 2);
        if (words[0] == "wait")
        {
            for (int i = 0; i < float.Parse(words[1]) * 10; i++)
            {
                Time.Advance(0.1f);
                Report();
            }
            return;
        }
        if (words[0] == "type")
        {
            GameObject.FindObjectsOfType<InputField>()[0].text = words[1];
            return;
        }
        BasePanel panel = GameObject.FindObjectsOfType<BasePanel>().Last();
        MethodInfo method = panel.GetType().GetMethod(words[0]);
        if (method == null)
        {
            Console.WriteLine("? no button " + words[0] + " on " + panel.gameObject.name);
            return;
        }
        method.Invoke(panel, method.GetParameters().Select(p => p.ParameterType == typeof(Vector3) ? Vector3.zero
            : p.ParameterType == typeof(int) ? int.Parse(words[1]) : (object)words[1]).ToArray());
    }

    /// <summary>
    /// A prefab: an object with the script, whose empty public objects are objects of their own.
    /// </summary>
    private static GameObject Build(Type script, string name)
    {
        GameObject gameObject = new GameObject(name);
        Fill(gameObject.AddComponent(script), "");
        return gameObject;
    }

    private static GameObject BuildHurtNum(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.AddComponent<HurtNum>().numText = gameObject.AddComponent<Text>();
        return gameObject;
    }

    private static void Fill(Component script, string prefix)
    {
        foreach (FieldInfo field in script.GetType().GetFields().Where(f => f.GetValue(script) == null))
        {
            if (!field.FieldType.IsArray)
            {
                field.SetValue(script, Make(field.FieldType, prefix + field.Name));
            }
            else if (arrayLengths.TryGetValue(field.Name, out int length))
            {
                Array array = Array.CreateInstance(field.FieldType.GetElementType(), length);
                for (int i = 0; i < length; i++)
                {
                    array.SetValue(Make(field.FieldType.GetElementType(), prefix + field.Name + "[" + i + "]"), i);
                }
                field.SetValue(script, array);
            }
        }
    }

    private static object Make(Type type, string name)
    {
        if (type == typeof(Sprite))
        {
            return new Sprite { name = name };
        }
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
        {
            return null;
        }
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(!hiddenInPrefab.Contains(name.Split('[')[0]));
        object made = gameObject;
        if (type == typeof(Transform))
        {
            made = gameObject.transform;
        }
        else if (type != typeof(GameObject))
        {
            Component component = gameObject.AddComponent(type);
            if (component is MonoBehaviour)
            {
                Fill(component, name + ".");
            }
            made = component;
        }
        lastSeen[gameObject] = State(gameObject);
        return made;
    }

    /// <summary>
    /// What the screen shows of an object: shown or hidden, its text, and its sprite, music or the
    /// skill button it sits on (a check mark).
    /// </summary>
    private static string[] State(GameObject gameObject)
    {
        AudioSource music = gameObject.GetComponent<AudioSource>();
        Transform button = GameManager.Instance?.view.gamePanel?.buttonTransform
            .FirstOrDefault(b => b.gameObject != gameObject && b.position.x == gameObject.transform.position.x);
        return new[]
        {
            gameObject.activeSelf ? "shown" : "hidden",
            gameObject.GetComponent<Text>()?.text ?? gameObject.GetComponent<InputField>()?.text ?? "",
            gameObject.GetComponent<Image>()?.sprite?.name ?? (music != null ? (music.isPlaying ? "music on" : "music off")
                : button != null ? "on " + button.gameObject.name : "")
        };
    }

    /// <summary>
    /// Prints what changed since the last report: each object created, shown or hidden, each text
    /// (of a growing text only its new lines, colour tags left out), sprite and music.
    /// </summary>
    public static void Report()
    {
        foreach (GameObject gameObject in GameObject.FindObjectsOfType<GameObject>(true))
        {
            if (!lastSeen.TryGetValue(gameObject, out string[] before))
            {
                Console.WriteLine("+ " + gameObject.name);
                before = new[] { "shown", "", "" };
            }
            string[] now = State(gameObject);
            lastSeen[gameObject] = now;
            if (now[0] != before[0])
            {
                Console.WriteLine(gameObject.name + " " + now[0]);
            }
            if (now[1] != before[1])
            {
                bool grows = now[1].StartsWith(before[1] + "\n");
                string text = Regex.Replace(grows ? now[1].Substring(before[1].Length) : now[1].Replace('\n', ' '), "<[^>]*>", "");
                foreach (string line in text.Split('\n', StringSplitOptions.RemoveEmptyEntries))
                {
                    Console.WriteLine(gameObject.name + ": " + line);
                }
            }
            if (now[2] != before[2])
            {
                Console.WriteLine(gameObject.name + ": " + now[2]);
            }
        }
    }
}
