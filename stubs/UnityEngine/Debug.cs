// Stand-in for Unity (UnityEngine.Debug): writes the game's log lines to standard error (unless
// StandIns.Player.EchoLog is off).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            StandIns.Player.WriteLog(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            StandIns.Player.WriteLog("Error: " + (message == null ? "Null" : message.ToString()));
        }
    }
}
