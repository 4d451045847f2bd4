// Stand-in for 2D Toolkit: the host-facing side (not part of tk2d) - what the host and tests use to
// click UI items and read what sprites and text meshes show.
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
    }
}
