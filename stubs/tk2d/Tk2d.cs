// Stand-in for 2D Toolkit: the host-facing side (not part of tk2d) - what the host and tests use to
// click UI items, read what sprites and text meshes show, and give scenes collections and clips.
using UnityEngine;

namespace StandIns
{
    public static class Tk2d
    {
        /// <summary>Clicks the item as a tap would: Hold then Release. Returns whether it was pressed.</summary>
        public static bool Click(tk2dUIItem item)
        {
            return item.Down() && item.Up();
        }

        /// <summary>A finger goes down on the item: raises OnDown when the touch reaches it (Touchable).
        /// Returns whether it was raised.</summary>
        public static bool Hold(tk2dUIItem item)
        {
            return item.Down();
        }

        /// <summary>The finger lifts from the item: raises OnUp, then OnClick, when the item is still
        /// enabled and active. Returns whether they were raised.</summary>
        public static bool Release(tk2dUIItem item)
        {
            return item.Up();
        }

        /// <summary>Whether a touch reaches the item: it is enabled, its GameObject active in the hierarchy,
        /// and no collider lies in front of it (a modal background over the screen).</summary>
        public static bool Touchable(tk2dUIItem item)
        {
            return item.Touchable();
        }

        /// <summary>The text a text mesh shows.</summary>
        public static string Text(tk2dTextMesh textMesh)
        {
            return textMesh.Text;
        }

        /// <summary>The name of the sprite a sprite shows ("" before any is set).</summary>
        public static string SpriteName(tk2dBaseSprite sprite)
        {
            return sprite.ShownName;
        }

        /// <summary>The width of the part a clipped sprite shows (0..1), e.g. how full a bar is.</summary>
        public static float ClipWidth(tk2dClippedSprite sprite)
        {
            return sprite.Clip.width;
        }

        /// <summary>Adds a sprite of that name and size (local units) to a collection.</summary>
        public static void AddSprite(tk2dSpriteCollectionData collection, string name, float width, float height)
        {
            collection.spriteDefinitions.Add(new tk2dSpriteDefinition { name = name, size = new Vector2(width, height) });
        }

        /// <summary>Adds a clip to a library: the sprite name of each frame (none: a blank clip of
        /// frameCount frames), its frames per second, and whether it loops (else it plays once).</summary>
        public static tk2dSpriteAnimationClip AddClip(tk2dSpriteAnimation library, string name, float fps, bool loop, int frameCount, params string[] frames)
        {
            tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = name, fps = fps, loop = loop, frames = frames ?? new string[0] };
            clip.frameCount = clip.frames.Length > 0 ? clip.frames.Length : frameCount;
            library.clips.Add(clip);
            return clip;
        }

        /// <summary>Gives an animator its library and the index of its default clip there (PlayFrom plays it).</summary>
        public static void SetLibrary(tk2dSpriteAnimator animator, tk2dSpriteAnimation library, int defaultClipId)
        {
            animator.SetLibrary(library);
            animator.defaultClipId = defaultClipId;
        }

        /// <summary>The clip an animator is playing, or null when it is not playing.</summary>
        public static tk2dSpriteAnimationClip Playing(tk2dSpriteAnimator animator)
        {
            return animator.Playing;
        }
    }
}
