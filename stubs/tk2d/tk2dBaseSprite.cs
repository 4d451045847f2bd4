// Stand-in for 2D Toolkit (tk2dBaseSprite): what every sprite keeps - the sprite shown (by name,
// through its collection), color, scale and sorting order; nothing is drawn.
// SetSprite(name) always shows that name, even when the collection has no sprite of that name (the
// art is blank, so scenes need not list every sprite); it returns whether the collection has it.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    tk2dSpriteCollectionData collection;
    string spriteName;
    Color _color = Color.white;
    Vector3 _scale = Vector3.one;
    int sortingOrder;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
    }

    /// <summary>The definition of the sprite shown (one named after it when the collection has none).</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            if (spriteName == null && collection != null && collection.spriteDefinitions.Count > 0) return collection.spriteDefinitions[0];
            tk2dSpriteDefinition definition = collection == null ? null : collection.Find(spriteName);
            return definition ?? new tk2dSpriteDefinition { name = spriteName ?? "" };
        }
    }

    /// <summary>Readable too, since HOTween tweens it by name.</summary>
    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public int SortingOrder
    {
        set { sortingOrder = value; }
    }

    public bool SetSprite(string spriteName)
    {
        this.spriteName = spriteName;
        return collection != null && collection.Find(spriteName) != null;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        return SetSprite(spriteName);
    }

    /// <summary>Local bounds around the anchor: the sprite's size times its scale.</summary>
    public Bounds GetBounds()
    {
        Vector2 size = LocalSize();
        return new Bounds(Vector3.zero, new Vector3(size.x * Mathf.Abs(_scale.x), size.y * Mathf.Abs(_scale.y), 0));
    }

    /// <summary>One texel to one pixel: with no art, a scale of 1 (each axis keeps its sign).</summary>
    public void MakePixelPerfect()
    {
        _scale = new Vector3(_scale.x < 0 ? -1 : 1, _scale.y < 0 ? -1 : 1, _scale.z < 0 ? -1 : 1);
    }

    public void ReloadTextures()
    {
        if (collection != null) collection.texturesLoaded = true;
    }

    internal virtual Vector2 LocalSize()
    {
        return CurrentSprite.size;
    }

    internal string ShownName
    {
        get { return CurrentSprite.name; }
    }
}
