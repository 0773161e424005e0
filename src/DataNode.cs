/*
 * Holds one node of loaded data: its id, URL, name and JSON, the child nodes given through
 * AddChild, and a Behavior built from the JSON's "behavior" entry.
 */
using System.Collections.Generic;
using SimpleJSON;

public class DataNode
{
    public string Id { get; private set; }
    public string Url { get; private set; }
    public string Name { get; private set; }
    public JSONNode JSONNode { get; private set; }
    public List<DataNode> Children { get; private set; } = new List<DataNode>();
    public MapObject MapObject { get; set; }
    public Behavior Behaviour { get; private set; }

    public DataNode(string pId, string pUrl, JSONNode pJSONNode, string pName)
    {
        Id = pId;
        Url = pUrl;
        JSONNode = pJSONNode;
        Name = pName;
        // Built last, with this node passed in, so the other properties are already set when
        // Behavior receives it.
        Behaviour = new Behavior(pJSONNode["behavior"], this);
    }

    public void AddChild(DataNode pChild)
    {
        Children.Add(pChild);
    }
}
