using UnityEngine;

// Map coordinates to world: offset by the terrain offset, a world unit being a metre
public class CoordinatesSystem : MonoBehaviour, ICoordinatesSystem
{
    public float Scale { get; private set; } = 1f;

    public Vector3[] GPSToWorld(GPSCoords[] pCoords)
    {
        Vector2 lOffset = ConfigurationManager.GetTerrainOffset();
        Vector3[] lResult = new Vector3[pCoords.Length];

        for (int i = 0; i < pCoords.Length; i++)
        {
            lResult[i] = new Vector3((pCoords[i].X - lOffset.x) * Scale, 0, (pCoords[i].Y - lOffset.y) * Scale);
        }

        return lResult;
    }
}
