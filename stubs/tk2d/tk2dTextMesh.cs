// Stand-in for 2D Toolkit (tk2dTextMesh): keeps its text, color and scale; nothing is drawn, so
// Commit has nothing to do (the text is current as soon as it is set).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    string _text = "";
    Color _color = Color.white;
    Vector3 _scale = Vector3.one;

    public string text
    {
        set { _text = value; }
    }

    public Color color
    {
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public void Commit()
    {
    }

    internal string Text
    {
        get { return _text; }
    }
}
