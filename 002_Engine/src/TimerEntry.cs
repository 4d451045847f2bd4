/*
 * A scheduled callback record with a time and a validity flag; entries start out valid.
 */
using System;

public class TimerEntry
{
	public Action Callback;
	public float Time;
	public bool Valid;
	public TimerEntry()
	{
		Valid = true;
    }
}
