// Stand-in for SimpleJSON (a one-file JSON library that no registry serves): the members that the
// scripts call, with the parsing handed to Newtonsoft.Json. A missing key, a JSON null, a key asked of
// a non-object or an index out of range give a node equal to null, that gives such a node again.
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string pText)
        {
            using (JsonTextReader lReader = new JsonTextReader(new StringReader(pText)) { DateParseHandling = DateParseHandling.None })
                return JSONNode.Wrap(JToken.Load(lReader));
        }
    }

    public class JSONNode
    {
        // null for a missing node
        private readonly JToken mToken;

        protected JSONNode(JToken pToken)
        {
            mToken = pToken;
        }

        internal static JSONNode Wrap(JToken pToken)
        {
            switch (pToken?.Type)
            {
                case JTokenType.Object:
                    return new JSONObject(pToken);
                case JTokenType.Array:
                    return new JSONArray(pToken);
                case JTokenType.Null:
                    return new JSONNode(null);
                default:
                    return new JSONNode(pToken);
            }
        }

        /// <summary>
        /// Read-only here; SimpleJSON's indexers also have setters that add or replace values.
        /// </summary>
        public JSONNode this[string pKey]
        {
            get { return Wrap((mToken as JObject)?[pKey]); }
        }

        // An array's item, or an object's i-th value
        public JSONNode this[int pIndex]
        {
            get
            {
                if (pIndex < 0 || pIndex >= Count)
                    return Wrap(null);
                return Wrap(mToken is JObject lObject ? lObject.PropertyValues().ElementAt(pIndex) : mToken[pIndex]);
            }
        }

        public int Count
        {
            get { return (mToken as JContainer)?.Count ?? 0; }
        }

        public string Value
        {
            get
            {
                if (!(mToken is JValue lValue))
                    return "";
                if (lValue.Type == JTokenType.Boolean)
                    return (bool)lValue ? "true" : "false";
                return System.Convert.ToString(lValue.Value, CultureInfo.InvariantCulture);
            }
        }

        public bool AsBool
        {
            get { return bool.TryParse(Value, out bool lResult) ? lResult : AsDouble != 0; }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        private double AsDouble
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double lResult) ? lResult : 0; }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public JSONObject AsObject
        {
            get { return this as JSONObject; }
        }

        public static implicit operator string(JSONNode pNode)
        {
            return pNode == null ? null : pNode.Value;
        }

        public static bool operator ==(JSONNode pA, object pB)
        {
            bool lANull = ReferenceEquals(pA, null) || pA.mToken == null;
            bool lBNull = ReferenceEquals(pB, null) || (pB is JSONNode lB && lB.mToken == null);
            if (lANull || lBNull)
                return lANull && lBNull;
            // Nodes with equal content compare equal here, by deep comparison of their tokens;
            // SimpleJSON compares two non-null nodes by reference, so separately parsed equal
            // values differ there.
            return pB is JSONNode lOther && JToken.DeepEquals(pA.mToken, lOther.mToken);
        }

        public static bool operator !=(JSONNode pA, object pB)
        {
            return !(pA == pB);
        }

        public override bool Equals(object pOther)
        {
            return this == pOther;
        }

        public override int GetHashCode()
        {
            return mToken == null ? 0 : JToken.EqualityComparer.GetHashCode(mToken);
        }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JToken pToken) : base(pToken)
        {
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JToken pToken) : base(pToken)
        {
        }
    }
}
