/*
 * Checks that DataManager.Setup builds one node tree per language from the dated data files and
 * that its lookups find the nodes. A lookup can go by id or by URL path, and it covers the legend
 * and dynamic_screen roots, nodes declared twice with the same id, and copy_id entries. The node
 * count is tallied by hand: the French tree gives a, b, c, d, e, f, g, j, h, i, c_, k, m, n, l, s
 * (16), and the English tree gives x, y, z, x_ (4).
 */
using System.Linq;
using Xunit;

public class DataManagerTests
{
    /// <summary>
    /// "b" is declared under both "a" and "f" with different fiches, and "f" uses the key "fiche"
    /// rather than "fiches".
    /// </summary>
    private const string cFrench = "{'menu': [" +
        "{'id': 'a', 'name': 'A', 'menu': [{'id': 'b', 'fiches': [{'id': 'c'}, {'id': 'd'}]}], 'fiches': [{'id': 'e', 'behavior': {'world': {'geometry': {}}}}]}, " +
        "{'id': 'f', 'fiche': [{'id': 'g'}], 'menu': [{'id': 'b', 'fiches': [{'id': 'c'}, {'id': 'j'}]}]}, " +
        "{'id': 'h', 'fiches': [{'id': 'i', 'copy_id': 'c'}]}, {'id': 'k', 'fiches': [{'id': 'm', 'copy_id': 'c'}, {'id': 'n', 'copy_id': 'unknown'}]}], " +
        "'legend': [{'id': 'l'}], 'dynamic_screen': [{'id': 's'}]}";
    private const string cEnglish = "{'menu': [{'id': 'x', 'name': 'X en'}, {'id': 'y', 'fiches': [{'id': 'z', 'copy_id': 'x'}]}]}";

    private static string[] Ids(System.Collections.Generic.IEnumerable<DataNode> pNodes)
    {
        return pNodes.Select(lNode => lNode.Id).ToArray();
    }

    [Fact]
    public void SetupLoadsTheTreesOfEachLanguageAndTheLookupsFindTheirNodes()
    {
        TestProject.Configure("{'languages': ['fr', 'en']}");
        TestProject.WriteData("fr", cFrench);
        TestProject.WriteData("en", cEnglish);
        TestProject.LoadData();
        DataManager lData = DataManager.GetInstance();

        Assert.Equal("/a/b/c", lData.GetNode("c").Url);
        // A trailing slash on a URL path still finds the node.
        Assert.Equal("c", lData.GetNode("/a/b/c/").Id);
        Assert.Equal("A", lData.GetNode("/a").Name);
        Assert.Equal("/legend/l", lData.GetNode("l").Url);
        Assert.Equal("/dynamicScreen/s", lData.GetNode("s").Url);
        Assert.Null(lData.GetNode("unknown"));
        Assert.Equal(new[] { "b", "g" }, Ids(lData.GetNode("f").Children));
        // Both declarations of "b" resolve to one shared node.
        Assert.Same(lData.GetNode("/a").Children[0], lData.GetNode("f").Children[0]);
        // Nodes come level by level: "a", then its children "b" and "e", then the merged children
        // of "b" (c, d, j) with the duplicate "c" dropped.
        Assert.Equal(new[] { "a", "b", "e", "c", "d", "j" }, Ids(lData.GetNodeAndChildren("a")));
        Assert.Equal(new[] { "c_", "i" }, Ids(lData.GetNode("h").Children));
        Assert.Equal("/h/c_", lData.GetNode("c_").Url);
        Assert.Equal(new[] { "c_", "m", "n" }, Ids(lData.GetNode("k").Children));
        Assert.Same(lData.GetNode("c_"), lData.GetNode("k").Children[0]);
        // A copy keeps the name of its source, here found in the English tree.
        Assert.Equal("X en", lData.GetNode("x_", "en").Name);
        Assert.Equal(16 + 4, lData.GetAllNode().Count);
        // Only "e" carries behavior.world.geometry.
        Assert.Equal(new[] { "e" }, lData.GetAllNodeByMapObjectType<MapObject>().Keys);

        lData.Reset();
        Assert.Empty(lData.GetAllNode());
        Assert.Null(lData.GetNode("a"));
    }
}
