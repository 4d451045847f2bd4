/*
 * Keeps its GameObject alive across scene loads by calling DontDestroyOnLoad in both Awake and
 * Start.
 */
using UnityEngine;

public class PersistObject : MonoBehaviour
{
    public PersistObject()
    {
    }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void Update()
    {

    }
}
