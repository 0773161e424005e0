// Stand-in for the Unity engine's value types, with only the members that the scripts call.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float pX, float pY)
        {
            x = pX;
            y = pY;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        /// <summary>
        /// The comparison here is exact, unlike Unity, whose == is true for vectors that are only
        /// nearly equal.
        /// </summary>
        public static bool operator ==(Vector2 pA, Vector2 pB)
        {
            return pA.x == pB.x && pA.y == pB.y;
        }

        public static bool operator !=(Vector2 pA, Vector2 pB)
        {
            return !(pA == pB);
        }

        public static implicit operator Vector2(Vector2Int pValue)
        {
            return new Vector2(pValue.x, pValue.y);
        }

        public override bool Equals(object pOther)
        {
            return pOther is Vector2 lOther && this == lOther;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode();
        }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int pX, int pY)
        {
            x = pX;
            y = pY;
        }

        public static Vector2Int zero
        {
            get { return new Vector2Int(0, 0); }
        }

        public static bool operator ==(Vector2Int pA, Vector2Int pB)
        {
            return pA.x == pB.x && pA.y == pB.y;
        }

        public static bool operator !=(Vector2Int pA, Vector2Int pB)
        {
            return !(pA == pB);
        }

        public override bool Equals(object pOther)
        {
            return pOther is Vector2Int lOther && this == lOther;
        }

        public override int GetHashCode()
        {
            return x ^ (y << 16);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float pX, float pY, float pZ)
        {
            x = pX;
            y = pY;
            z = pZ;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public static Vector3 operator +(Vector3 pA, Vector3 pB)
        {
            return new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z);
        }

        public static Vector3 operator -(Vector3 pA, Vector3 pB)
        {
            return new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z);
        }

        public static Vector3 operator *(Vector3 pA, float pFactor)
        {
            return new Vector3(pA.x * pFactor, pA.y * pFactor, pA.z * pFactor);
        }

        /// <summary>
        /// The comparison is exact here too, while Unity's Vector3 == accepts a tiny difference.
        /// </summary>
        public static bool operator ==(Vector3 pA, Vector3 pB)
        {
            return pA.x == pB.x && pA.y == pB.y && pA.z == pB.z;
        }

        public static bool operator !=(Vector3 pA, Vector3 pB)
        {
            return !(pA == pB);
        }

        public override bool Equals(object pOther)
        {
            return pOther is Vector3 lOther && this == lOther;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        }

        /// <summary>
        /// This prints full float values, while Unity's ToString rounds to a fixed count of
        /// decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float pX, float pY, float pZ, float pW)
        {
            x = pX;
            y = pY;
            z = pZ;
            w = pW;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            // This struct has no components, while Unity's identity has w = 1.
            get { return new Quaternion(); }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public enum FullScreenMode
    {
        /// <summary>
        /// As the only value, this is 0 here, whereas Unity's FullScreenWindow is 1.
        /// </summary>
        FullScreenWindow
    }
}
