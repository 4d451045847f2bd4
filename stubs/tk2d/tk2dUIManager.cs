// Stand-in for 2D Toolkit (tk2dUIManager): the UI manager singleton; Instance is the live one, made
// on a new GameObject when the scene has none. It keeps the camera UI touches go through.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
    static tk2dUIManager instance;
    Camera uiCamera;

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null) instance = (tk2dUIManager)FindObjectOfType(typeof(tk2dUIManager));
            if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            return instance;
        }
    }

    public Camera UICamera
    {
        set { uiCamera = value; }
    }
}
