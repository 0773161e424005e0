// Stand-ins for the parts of the application that draw or play and are not to be had here: the camera,
// the touch input, the menus, the billboarding, the list menu, the loading screen and the media loader.
// Each keeps what it is given and draws nothing; the loading screen prints its lines.
using System;
using System.Collections;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public IWorldManager WorldMng { get; private set; }

    public void Setup(IWorldManager pWorldMng)
    {
        WorldMng = pWorldMng;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }
}

public class TouchManager : MonoBehaviour
{
    public CameraManager CameraMgr { get; private set; }

    public void Setup(CameraManager pCameraMgr)
    {
        CameraMgr = pCameraMgr;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }
}

public class MenuManager : MonoBehaviour
{
    public void Setup()
    {
    }
}

public class Displayer3D
{
}

public class SimpleListMenu
{
    public static void ClearSavePosition()
    {
    }

    public static void ClearStock()
    {
    }
}

public class LoadingManager
{
    public static bool isDownloading = false;

    private static float mMainCompletion = 0;

    public static void SetInfo(string pInfo)
    {
        Console.WriteLine("[" + Math.Round(mMainCompletion * 100) + "%] " + pInfo);
    }

    public static void SetMainCompletion(float pCompletion)
    {
        mMainCompletion = pCompletion;
    }

    public static void SetSecondCompletion(float pCompletion)
    {
    }

    public static void Close()
    {
        SetInfo("Fermeture de l'écran de chargement");
    }
}

public class MediaManager
{
    private static MediaManager mInstance;

    public static MediaManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new MediaManager();
        }
        return mInstance;
    }

    public IEnumerator Setup()
    {
        yield break;
    }
}
