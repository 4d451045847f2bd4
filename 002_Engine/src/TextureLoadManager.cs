using UnityEngine;

public class TextureLoadManager : MonoBehaviour {
    /// <summary>
    /// Each listed sprite's collection is reloaded on start and unloaded on destroy.
    /// </summary>
    public tk2dSprite[] ManagedSprites; // Only assign sprites contained in this scene. Their tk2dSpriteCollections will be deallocated when this scene unloads

    private void Start() {
        foreach (tk2dSprite sprite in ManagedSprites) {
            sprite.ReloadTextures();
        }
    }

    private void OnDestroy() {
        foreach (tk2dSprite sprite in ManagedSprites) {
            sprite.Collection.UnloadTextures();
        }
    }
}
