/*
 * Holds the player's saved progress and stats, plus the monster tables. SetBack writes the
 * starting values, SaveData stores the public fields as one JSON string under PlayerPrefs "Data",
 * and LoadData parses that string and copies each field back into this same instance, so code
 * already holding this Model sees the loaded values.
 */
using LitJson;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The player's progress, saved as JSON under PlayerPrefs "Data", and the monster tables. Story
/// bosses are bossDic 0..19, and the boss of dungeon n is bossDic 20 + n.
/// </summary>
public class Model
{
    public string playerName;
    public int exp;
    public int whichMap;
    public int whichBoss;
    public int whichFuben;
    public int tianFuPoint;
    public bool[] skillbool;
    public int playerHP;
    public int playerAtk;
    public float playerDef;
    public float playerDodge;
    public float playerHPADD;
    public float playerCrit;
    public float playerCritAdd;
    public int playerTrueDaname;

    internal CharacterDefine[] enemyDic = LoadDefines("Json/Enemy");
    internal CharacterDefine[] bossDic = LoadDefines("Json/Boss");

    private static CharacterDefine[] LoadDefines(string path)
    {
        return JsonMapper.ToObject<CharacterDefine[]>(Resources.Load<TextAsset>(path).text);
    }

    public void SetBack()
    {
        playerName = "";
        exp = 0;
        whichMap = 1;
        whichBoss = 0;
        whichFuben = 1;
        tianFuPoint = 0;
        // There are 18 skill flags, and only slot 0 starts owned.
        skillbool = new bool[18];
        skillbool[0] = true;
        playerHP = 100;
        playerAtk = 10;
        playerDef = 0.05f;
        playerDodge = 0.05f;
        playerHPADD = 0.01f;
        playerCrit = 0.05f;
        playerCritAdd = 1.5f;
        playerTrueDaname = 0;
    }

    public void SaveData()
    {
        PlayerPrefs.SetString("Data", JsonMapper.ToJson(this));
    }

    public void LoadData()
    {
        Model data = JsonMapper.ToObject<Model>(PlayerPrefs.GetString("Data"));
        // GetFields without flags returns only public fields, so the internal monster tables are
        // not overwritten.
        foreach (FieldInfo field in typeof(Model).GetFields())
        {
            field.SetValue(this, field.GetValue(data));
        }
    }

    public int GetMonsterLevel()
    {
        // The monster level follows the map number: map 1 gives level-1 monsters.
        return whichMap;
    }
}
