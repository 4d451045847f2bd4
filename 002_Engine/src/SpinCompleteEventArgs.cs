/*
 * Event data with a reel index for the view's spin-complete event; StopSpinningGameState counts
 * these events to detect the last reel.
 */
using System;

public class SpinCompleteEventArgs : EventArgs
{
    public int ReelIndex { get; set; }
}
