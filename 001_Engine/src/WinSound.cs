/*
 * Describes one win-sound band: a range of win-to-bet ratios, inclusive at the bottom and
 * exclusive at the top, plus sound names picked at random.
 */
using System;

namespace Engine
{
    public class WinSound
    {
        /// <summary>
        /// This one generator is shared by every band, for all random picks.
        /// </summary>
        public static Random rand = new Random();

        public double MinWin;
        public double MaxWin;
        public String[] SoundNames;

        public bool WithinRange(double win, double betAmount)
        {
            double thisWin = win/betAmount;
            return thisWin >= MinWin && thisWin < MaxWin;
        }

        public string SoundName
        {
            get
            {
                if( SoundNames.Length == 0 )
                    return null;

                int soundIndex = rand.Next(SoundNames.Length);
                return SoundNames[soundIndex];
            }
        }
    }
}
