/*
 * Converts map coordinates to world positions and exposes the scale used.
 */
using UnityEngine;

public interface ICoordinatesSystem
{
    float Scale { get; }

    Vector3[] GPSToWorld(GPSCoords[] pCoords);
}
