// Stand-in for Unity (UnityEngine.Debug): writes the game's log lines to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
