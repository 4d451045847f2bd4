/*
 * Event data that carries a bet value, as a float, to event handlers.
 */
using System;


public class BetChangedEventArgs : EventArgs
{
    public float BetValue { get; set; }
}
