/*
 * Enumerates a high/low choice, a next-value filter mode, and step kinds.
 */
namespace Engine
{
	public enum HiLoChoice
	{
		Low,
		Hi,
		None
	}
	public enum HiLoNextFilter
	{
		Random,
		LogicalOrRandom,
		LogicalOnlyCentered,
		Fail
	}
	public enum StepType{
		Standard,
		WithinDeath,
		Death
	}
}
