using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// A timed reward with creation, target and expiry times. The base class leaves Refresh and
    /// Clear empty, so derived types define how it becomes valid and how it resets.
    /// </summary>
    public class Incentive
    {
        /// <summary>
        /// Gets or sets the collected.
        /// </summary>
        /// <value>
        /// The collected.
        /// </value>
        public bool Collected
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the reward.
        /// </summary>
        /// <value>
        /// The reward.
        /// </value>
        public List<Resource> Reward
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        /// <value>
        /// The creation time.
        /// </value>
        public DateTime CreationTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the target time.
        /// </summary>
        /// <value>
        /// The target time.
        /// </value>
        public DateTime TargetTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the expire time.
        /// </summary>
        /// <value>
        /// The expire time.
        /// </value>
        public DateTime ExpireTime
        {
            get;
            set;
        }

        /// <summary>
        /// Refreshes this instance, if the incentive is valid all ready then nothing is changed in the incentive,
        /// otherwise any required changes are made to bring the incentive to a valid state. This means that when
        /// calling this function for an incentive in an infinite loop, that incentive will always become valid 
        /// and produce a reward eventually.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Clears this incentive, afterwards IsCollected and IsComplete are guaranteed to be false.
        /// </summary>
        public virtual void Clear()
        {
        }
    }
}
