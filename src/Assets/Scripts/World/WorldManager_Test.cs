using UnityEngine;

// The world of terrain_format "NoTerrain": flat, with no tiles, trees, water or sky to set
public class WorldManager_Test : MonoBehaviour, IWorldManager
{
    private bool mIsReady = false;

    protected virtual void Awake()
    {
        gameObject.AddComponent<CoordinatesSystem>();
    }

    public void Setup(Style pStyle)
    {
        mIsReady = true;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public bool IsReady()
    {
        return mIsReady;
    }

    public void SetNoDataTile()
    {
    }

    public void SetTree()
    {
    }

    public void SetWater()
    {
    }

    public void SetCubeMap()
    {
    }
}
