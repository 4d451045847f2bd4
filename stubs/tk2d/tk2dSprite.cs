// Stand-in for 2D Toolkit (tk2dSprite): the plain sprite, and a sprite made from a texture at run time.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
    /// <summary>A new GameObject with a sprite of the texture's region, in a collection of its own.</summary>
    public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
    {
        string name = texture != null && !string.IsNullOrEmpty(texture.name) ? texture.name : "Unnamed";
        tk2dSpriteCollectionData collection = tk2dSpriteCollectionData.CreateFromTexture(texture, size, new string[] { name }, new Rect[] { region }, new Vector2[] { anchor });
        GameObject holder = new GameObject(name);
        holder.AddComponent<tk2dSprite>().SetSprite(collection, name);
        return holder;
    }
}
