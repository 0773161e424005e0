// Stand-ins for the style sheets and for what is drawn on the map, which are not to be had here: each
// keeps what it is given.
using System.Collections.Generic;
using SimpleJSON;

public class Style
{
    private static Dictionary<string, Style> mStyles = new Dictionary<string, Style>();

    public static string StylePath { get; private set; } = "";

    public string Name { get; private set; }
    public JSONNode Node { get; private set; }
    public DataNode Owner { get; private set; }
    public string Part { get; private set; }

    // One style per name
    public static Style GetStyle(string pName)
    {
        if (!mStyles.ContainsKey(pName))
        {
            mStyles.Add(pName, new Style { Name = pName });
        }
        return mStyles[pName];
    }

    // A string names a style, an object is a style of its own
    public static Style CreateStyle(JSONNode pNode, DataNode pOwner, string pPart)
    {
        if (pNode.AsObject == null)
        {
            return GetStyle(pNode.Value);
        }
        return new Style { Node = pNode, Owner = pOwner, Part = pPart };
    }

    public static void Reset(string pStylePath)
    {
        mStyles.Clear();
        StylePath = pStylePath;
    }
}

public class MapObject
{
    public JSONNode Geometry { get; private set; }
    public DataNode Node { get; private set; }
    public Style Style { get; private set; }

    public static MapObject CreateMapObject(JSONNode pGeometry, DataNode pNode, Style pStyle)
    {
        if (pGeometry == null)
        {
            return null;
        }
        return new MapObject { Geometry = pGeometry, Node = pNode, Style = pStyle };
    }
}
