using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating damage number; it removes itself after a second.
/// </summary>
public class HurtNum : MonoBehaviour
{
    public Text numText;

    void Start()
    {
        Destroy(gameObject, 1);
    }
}
