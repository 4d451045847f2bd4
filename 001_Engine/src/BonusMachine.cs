/*
 * Declares an empty class in the Engine namespace, with no state or behavior.
 */
namespace Engine
{
    public class BonusMachine
	{
    }
}
