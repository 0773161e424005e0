using UnityEngine;

// The one object, kept across scenes, that runs the coroutines of classes that are not MonoBehaviours
public class CoroutineObject : MonoBehaviour
{
    private static CoroutineObject mInstance;

    public static CoroutineObject GetInstance()
    {
        if (mInstance == null)
        {
            GameObject lObject = new GameObject("CoroutineObject");
            DontDestroyOnLoad(lObject);
            mInstance = lObject.AddComponent<CoroutineObject>();
        }
        return mInstance;
    }
}
