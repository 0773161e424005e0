// Stand-in for the Unity engine's static services (screen, cursor, time, resources, log, paths, scenes),
// with only the members that the scripts call.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Screen
    {
        public static Resolution currentResolution { get; private set; }

        public static int width
        {
            get { return currentResolution.width; }
        }

        public static int height
        {
            get { return currentResolution.height; }
        }

        /// <summary>
        /// Applied at once, with the fullscreen flag ignored; Unity switches resolution only when
        /// the frame ends.
        /// </summary>
        public static void SetResolution(int pWidth, int pHeight, bool pFullscreen)
        {
            currentResolution = new Resolution { width = pWidth, height = pHeight, refreshRate = currentResolution.refreshRate };
        }

        public static void SetResolution(int pWidth, int pHeight, FullScreenMode pMode, int pRefreshRate)
        {
            currentResolution = new Resolution { width = pWidth, height = pHeight, refreshRate = pRefreshRate };
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Time
    {
        private static readonly Stopwatch mClock = Stopwatch.StartNew();

        public static float time
        {
            get { return (float)mClock.Elapsed.TotalSeconds; }
        }
    }

    public static class Resources
    {
        // A prefab stands as an object out of the scene, with a RectTransform and the component of its name
        public static T Load<T>(string pPath) where T : Object
        {
            // A path that names no type throws here; Unity's Load gives null for an asset it
            // cannot find.
            GameObject lPrefab = new GameObject(pPath, typeof(RectTransform), false);
            lPrefab.AddComponent(typeof(Resources).Assembly.GetType(pPath));
            return lPrefab as T;
        }
    }

    public static class Debug
    {
        public static void Log(object pMessage)
        {
            Console.WriteLine(pMessage);
        }

        public static void LogError(object pMessage)
        {
            Console.Error.WriteLine(pMessage);
        }

        public static void Break()
        {
        }
    }

    public static class Application
    {
        public static string streamingAssetsPath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets"); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string pSceneName)
        {
            // Objects are dropped at once; Unity loads the scene in the next frame.
            GameObject.mLiveObjects.RemoveAll(lObject => !lObject.mKeptOnLoad);
            Debug.Log("Scene loaded: " + pSceneName);
        }
    }
}
