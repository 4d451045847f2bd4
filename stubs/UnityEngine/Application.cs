// Stand-in for Unity (UnityEngine.Application): scene loads through the host's scene registry
// (StandIns.Player.RegisterScene; a load happens at the end of the frame), the save folder, the
// platform (Android), and OpenURL/Quit, which are recorded for the host (StandIns.Player.OpenedUrls,
// QuitRequested).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static int m_targetFrameRate = -1;

        public static void LoadLevel(string name)
        {
            StandIns.Loop.RequestLoad(StandIns.Loop.SceneIndex(name), false, null);
        }

        public static void LoadLevel(int index)
        {
            StandIns.Loop.RequestLoad(index, false, null);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation();
            StandIns.Loop.RequestLoad(StandIns.Loop.SceneIndex(levelName), false, op);
            return op;
        }

        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            AsyncOperation op = new AsyncOperation();
            StandIns.Loop.RequestLoad(index, true, op);
            return op;
        }

        public static int loadedLevel { get { return StandIns.Loop.loadedLevel; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(StandIns.Settings.SaveFolder);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static int targetFrameRate { set { m_targetFrameRate = value; } }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            StandIns.Player.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            StandIns.Player.QuitRequested = true;
        }
    }
}
