/*
 * Simulates a walk around a wheel. GetResults draws by weight how many moves the round has, then
 * calls FindPositionWithinRange for each move, advancing 1 to SpinMax slots clockwise. Each landed
 * slot is switched off and counts as a death slot from then on. The last standard move must land
 * within reach of a death slot, and the final move lands on one and pays nothing. Each move
 * becomes a WheelResult with its step count and the slot's Reward, or zero when a search had to
 * fall back.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class WheelBonusMachine : BonusMachine
    {
        private static System.Random RandSeed = new System.Random();
        private System.Random Rand;

        private WheelConfig config;

        public WheelConfig Config
        {
            get { return config; }
        }

        public WheelBonusMachine(WheelConfig pickConfig)
        {
            config = pickConfig;
            Rand = new Random(RandSeed.Next());
        }
        
        public List<WheelPosition> GetPositions()
        {
            return Config.Positions;
        }

        public Queue<WheelResult> GetResults(double betAmount)
        {
            // Positions are rebuilt as active for every call, so one round's visits never carry
            // over to the next.
            Queue<WheelResult> results = new Queue<WheelResult>();
            List<WheelGamePosition> positions = new List<WheelGamePosition>();
            foreach (WheelPosition wp in Config.Positions)
            {
                positions.Add(new WheelGamePosition { Position = wp, Active = true });
            }

            List<WheelSteps> possibles = new List<WheelSteps>();
            foreach (WheelSteps steps in config.PossibleSteps)
            {
                possibles.Add(steps);
            }

            float weightTotal = 0;
            foreach (WheelSteps steps in possibles)
            {
                weightTotal += steps.Weight;
            }

            float randomPick = ((float)Rand.NextDouble()) * weightTotal;

            int pickedIndex = 0;
            for (int i = 0; i < possibles.Count; ++i)
            {
                if(randomPick < possibles[i].Weight)
                {
                    pickedIndex = i;
                    break;
                }
                else
                {
                    randomPick -= possibles[i].Weight;
                }
            }
            WheelSteps grouping = possibles[pickedIndex];
            
            bool early = false;
            // Starting at -1 makes the first search cover slots 0 to SpinMax-1, and a landing on
            // slot k counts k+1 steps.
            int pos = -1;
            // There are Steps-1 standard moves, then one move near a death slot, then the death
            // move itself. For example, Steps 3 gives four results when no search falls back.
            // After a fallback sets early, the remaining iterations do nothing.
            for (int i = 0; i < grouping.Steps - 1; ++i)
            {
                if (!early)
                {
                    WheelGamePosition result = FindPositionWithinRange(pos, positions, StepType.Standard, out early);
                    pos = result.Position.Position;
                    if(!early)
                    { 
                        results.Enqueue(new WheelResult { Steps = result.Steps, Winning = result.Position.Reward });
                    }
                    else
                    {
                        // A fallback landing pays nothing and ends the round, because every later
                        // block checks early.
                        results.Enqueue(new WheelResult { Steps = result.Steps, Winning = 0 });
                    }
                }
            }
          
            if (!early)
            {
                // This move only accepts slots that have an inactive slot within SpinMax after
                // them, so the following death move has somewhere to land.
                WheelGamePosition result = FindPositionWithinRange(pos, positions, StepType.WithinDeath, out early);
                pos = result.Position.Position;
                if(!early)
                { 
                    results.Enqueue(new WheelResult { Steps = result.Steps, Winning = result.Position.Reward });
                }
                else
                {
                    results.Enqueue(new WheelResult { Steps = result.Steps, Winning = 0 });
                }
            }
            
            if (!early)
            {
                WheelGamePosition result = FindPositionWithinRange(pos, positions, StepType.Death, out early);
                pos = result.Position.Position;
                results.Enqueue(new WheelResult { Steps = result.Steps, Winning = 0 });
            }

            return results;
        }

        /// <summary>
        /// Looks at the next SpinMax slots clockwise from curPos and picks one at random that fits
        /// stepType. The picked slot is switched off and gets its step count. If nothing fits,
        /// earlyDeath is set and a dead slot is searched instead. If even that finds nothing, any
        /// slot in range is taken as the death step.
        /// </summary>
        public WheelGamePosition FindPositionWithinRange(int curPos, List<WheelGamePosition> availablePositions, StepType stepType, out bool earlyDeath)
        {
            earlyDeath = false;
            List<WheelGamePosition> options = new List<WheelGamePosition>();
            for (int i = 1; i <= config.SpinMax; ++i)
            {
                // Slots are matched by their Position number modulo Positions.Count, so the search
                // wraps past the last slot, and only numbers 0 to Count-1 can be found.
                int checkPos = (curPos + i) % Config.Positions.Count;
                WheelGamePosition found = availablePositions.Find(p => p.Position.Position == checkPos);

                if(found != null)
                {
                    if(stepType == StepType.Death)
                    {
                        if(!found.Active)
                        {
                            options.Add(found);
                        }
                    }
                    else if(stepType == StepType.WithinDeath)
                    {
                        if(found.Active)
                        {
                            // An active slot qualifies only if some slot within SpinMax clockwise
                            // of it is already inactive.
                            bool include = false;
                            for (int j = 1; j <= config.SpinMax; ++j)
                            {
                                int deathCheckPos = (checkPos + j) % Config.Positions.Count;
                                WheelGamePosition deathFound = availablePositions.Find(p => p.Position.Position == deathCheckPos);
                                if(deathFound != null && !deathFound.Active)
                                {
                                    include = true;
                                    break;
                                }
                            }
                            if (include)
                            {
                                options.Add(found);
                            }
                        }
                    }
                    else
                    {
                        if (found.Active)
                        {
                            options.Add(found);
                        }
                    }
                }
            }

            if(options.Count > 0)
            {
                WheelGamePosition picked = options[Rand.Next(options.Count)];
                // The caller's list holds this same object, so switching it off here makes it a
                // death slot for every later search in the round.
                picked.Active = false;
                int steps = 0;
                // A landing past the last slot wraps around. For example, with 12 slots, moving
                // from 10 to 2 gives 12 - 10 + 2 = 4 steps, and landing on curPos itself counts a
                // full lap.
                if(picked.Position.Position > curPos)
                {
                    steps = picked.Position.Position - curPos;
                }
                else
                {
                    steps = Config.Positions.Count - curPos + picked.Position.Position;
                }
                picked.Steps = steps;
                return picked;
            }
            else
            {
                earlyDeath = true;
                bool deathEarly;
                // Both WithinDeath and Standard retry as Death, and Death retries as Standard. The
                // retry's own flag is dropped, and the caller always sees earlyDeath set.
                return FindPositionWithinRange(curPos, availablePositions, stepType == StepType.Death ? StepType.Standard : StepType.Death, out deathEarly);
            }
        }
    }

    /// <summary>
    /// One move of a wheel round: how many slots it moved and what it pays.
    /// </summary>
    public class WheelResult
    {
        public int Steps { get; set; }

        public double Winning { get; set; }
    }

    /// <summary>
    /// Per-round wrapper around a configured slot. Active is false once the slot has been landed
    /// on, and Steps holds the distance of the move that landed there.
    /// </summary>
    public class WheelGamePosition
    {
        public WheelPosition Position { get; set; }
        public bool Active { get; set; }
        public int Steps { get; set; }
    }
}
