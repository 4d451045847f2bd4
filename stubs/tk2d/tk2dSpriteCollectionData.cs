// Stand-in for 2D Toolkit (tk2dSpriteCollectionData): a collection of named sprite definitions (art
// is blank), whose textures are marked loaded or unloaded.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    internal List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();
    internal bool texturesLoaded = true;

    /// <summary>A new collection (on a new GameObject) with one sprite per name, each the size of its region.</summary>
    public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
    {
        GameObject holder = new GameObject("SpriteFromTexture");
        tk2dSpriteCollectionData collection = holder.AddComponent<tk2dSpriteCollectionData>();
        for (int i = 0; i < names.Length; i++)
        {
            collection.spriteDefinitions.Add(new tk2dSpriteDefinition { name = names[i], size = new Vector2(regions[i].width, regions[i].height) });
        }
        return collection;
    }

    public void UnloadTextures()
    {
        texturesLoaded = false;
    }

    internal tk2dSpriteDefinition Find(string spriteName)
    {
        foreach (tk2dSpriteDefinition definition in spriteDefinitions)
        {
            if (definition.name == spriteName) return definition;
        }
        return null;
    }
}
