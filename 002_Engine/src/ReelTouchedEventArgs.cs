/*
 * Event data carrying a reel index; the stop-spinning handlers use it to select that reel's stop
 * timer.
 */
using System;

public class ReelTouchedEventArgs : EventArgs
{
    public int ReelIndex { get; set; }
}
