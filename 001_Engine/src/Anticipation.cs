/*
 * Decides whether a spin should show anticipation for a target symbol that needs Count hits. The
 * scatter check walks the reels left to right and uses the reel layouts to see which later reels
 * could still produce the symbol. The line check tests only the leading positions of one payline.
 */
namespace Engine
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Symbol is the target and Count is how many hits complete it; both subclasses read these two
    /// values.
    /// </summary>
    public class Anticipation
    {
        public Symbol Symbol { get; set; }
        public int Count { get; set; }
    }

    public class ScatterAnticipation : Anticipation
    {
        /// <summary>
        /// Example with Count 3 and the symbol on layout reels 0, 2 and 4: hits on reels 0 and 2
        /// leave one needed with reel 4 still ahead, so the result locks true and reel 4 is added
        /// to pos.
        /// </summary>
        public bool IsAnticipated(MachineSymbols symbols, SlotConfig config, out List<int> pos, out List<Vector2> anticipatingSymbols)
        {
            bool result = false;
            var locked = false;
            pos = new List<int>();
            anticipatingSymbols = new List<Vector2>();
            int found = 0;
            List<int> scatters = new List<int>();
            // Only reels whose layout can hold the symbol count as places a later hit can come
            // from.
            for (int i = 0; i < config.Layout.Count; i++)
            {
                var layout = config.Layout[i];
                if (layout.Find(s => s.Symbol == Symbol) != null)
                {
                    scatters.Add(i);
                }
            }

            for (int reel = 0; reel < symbols.Count; reel++)
            {
                if (locked)
                {
                    if (scatters.Contains(reel))
                        pos.Add(reel);
                }

                if (symbols[reel].Find(s => s == Symbol) != null)
                {
                    found++;
                    int remaining = Count - found;
                    int remainingAfter = 0;
                    foreach (int scatterReel in scatters)
                    {
                        if (scatterReel > reel)
                            remainingAfter++;
                    }
                    // A hit is marked as anticipating only while enough layout reels remain to
                    // reach Count.
                    if (remaining <= remainingAfter)
                    {
                        anticipatingSymbols.Add(new Vector2(reel, symbols[reel].FindIndex(s => s == Symbol)));
                    }
                }
                // Checked on every reel, not only on hits, so the lock is re-tested on later
                // reels; result is never set back to false.
                if (found == Count - 1)
                {
                    int remaining = Count - found;
                    int remainingAfter = 0;
                    foreach (int scatterReel in scatters)
                    {
                        if (scatterReel > reel)
                            remainingAfter++;
                    }
                    if (remaining <= remainingAfter)
                    {
                        locked = true;
                        result = true;
                    }
                }
                else
                {
                    // Reaching the full Count stops the scan, so pos holds only reels visited
                    // while locked.
                    if (found == Count)
                    {
                        locked = false;
                        break;
                    }
                }
            }
            return result;
        }
    }

    public class LineAnticipation : Anticipation
    {
        public bool IsAnticipated(PaylineSymbols line, out int pos, out List<Vector2> anticipatingSymbols)
        {
            anticipatingSymbols = new List<Vector2>();
            // Each of the first Count-1 positions must be the symbol or a wild; with Count of 1 or
            // less the loop is skipped and true is returned, with pos set to Count-1.
            for (int i = 0; i < Count - 1; i++)
            {
                if (Symbol != line[i].Symbol && !line[i].Symbol.IsWild())
                {
                    pos = -1;
                    return false;
                }
            }

            pos = Count - 1;
            return true;
        }
    }
}
