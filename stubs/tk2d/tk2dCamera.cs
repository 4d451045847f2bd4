// Stand-in for 2D Toolkit (tk2dCamera): the scene's 2D camera; Instance is the live one (null when
// there is none). Its GameObject should hold a Camera, reached by the Unity 4 `camera` property.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    static tk2dCamera instance;

    public static tk2dCamera Instance
    {
        get
        {
            if (instance == null) instance = (tk2dCamera)FindObjectOfType(typeof(tk2dCamera));
            return instance;
        }
    }
}
