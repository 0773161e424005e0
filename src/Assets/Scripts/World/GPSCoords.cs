// Two map coordinates, in metres
public struct GPSCoords
{
    public float X { get; }
    public float Y { get; }

    public GPSCoords(float pX, float pY)
    {
        X = pX;
        Y = pY;
    }
}
