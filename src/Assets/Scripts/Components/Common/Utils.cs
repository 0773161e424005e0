using System.Globalization;
using UnityEngine;

public static class Utils
{
    // "(x, y)" or "x,y" text, null or "" giving zero
    public static Vector2 Str2Vec2(string pText)
    {
        float[] lValues = Str2Floats(pText, 2);
        return new Vector2(lValues[0], lValues[1]);
    }

    // "(x, y, z)" or "x,y,z" text, null or "" giving zero
    public static Vector3 Str2Vec3(string pText)
    {
        float[] lValues = Str2Floats(pText, 3);
        return new Vector3(lValues[0], lValues[1], lValues[2]);
    }

    private static float[] Str2Floats(string pText, int pCount)
    {
        float[] lValues = new float[pCount];
        if (string.IsNullOrEmpty(pText))
            return lValues;

        string[] lParts = pText.Trim().TrimStart('(').TrimEnd(')').Split(',');
        for (int i = 0; i < pCount; i++)
        {
            lValues[i] = float.Parse(lParts[i], CultureInfo.InvariantCulture);
        }
        return lValues;
    }
}
