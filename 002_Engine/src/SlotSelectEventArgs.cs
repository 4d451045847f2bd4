/*
 * Event data carrying a name string for a slot-selection event.
 */
using System;

public class SlotSelectEventArgs : EventArgs
{
    public string Name { get; set; }
}
