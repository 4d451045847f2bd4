/*
 * Event data naming the machine and load type picked by a play click.
 */
using System;

public class MachineClickedEvent : EventArgs
{
	public string MachineName;
	public string LoadType;
}
