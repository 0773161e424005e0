/*
 * Builds a DataNode from JSON written with single quotes and checks the Behavior it reads. Without
 * a behavior key, the default templates SimpleListMenu, NoBreadcrumb and SimpleMenuItem stand,
 * each with the style of the same name, along with the default world style. With a behavior key,
 * each part takes its template and style from its own entry, and a shared style fills the parts
 * that name none.
 */
using SimpleJSON;
using Xunit;

public class BehaviorTests
{
    private static Behavior Read(string pNode)
    {
        // Every single quote becomes a double one, so no value in these tests may hold an
        // apostrophe.
        return new DataNode("n", "/n", JSON.Parse(pNode.Replace('\'', '"')), "N").Behaviour;
    }

    [Fact]
    public void WithoutBehaviourTheDefaultTemplatesAndStylesStand()
    {
        Behavior lBehavior = Read("{}");

        Assert.Equal("SimpleListMenu", lBehavior.MainTemplate);
        Assert.Same(Style.GetStyle("SimpleListMenu"), lBehavior.MainStyle);
        Assert.Equal("NoBreadcrumb", lBehavior.BreadcrumbTemplate);
        Assert.Same(Style.GetStyle("NoBreadcrumb"), lBehavior.BreadcrumbStyle);
        Assert.Equal("SimpleMenuItem", lBehavior.MenuItemTemplate);
        Assert.Same(Style.GetStyle("SimpleMenuItem"), lBehavior.MenuItemStyle);
        Assert.Same(Style.GetStyle("default"), lBehavior.WorldStyle);
        // This == is SimpleJSON's operator, which also counts a JSONNull or a lazily created node
        // as null; Assert.Null would check the reference only.
        Assert.True(lBehavior.WorldNode == null);
        Assert.True(lBehavior.FunctionsNode == null);
    }

    [Fact]
    public void ABehaviourGivesTheTemplatesStylesGeometryAndFunctionsOfEachPart()
    {
        Behavior lBehavior = Read("{'behavior': {'style': 'Shared', " +
            "'main': {'template': 'Grid', 'style': {'color': 'red'}}, " +
            "'breadcrumb': 'Crumbs', " +
            "'menu_item': {'style': 'Item'}, " +
            "'world': {'style': 'Pin', 'geometry': {'type': 'Point'}}, " +
            "'functions': {'share': true}}}");

        Assert.Equal("Grid", lBehavior.MainTemplate);
        Assert.Equal("red", lBehavior.MainStyle.Node["color"].Value);
        // A style given as an object is a style of its own, tagged with its part, not one looked
        // up by name.
        Assert.Equal("main", lBehavior.MainStyle.Part);
        Assert.Equal("Crumbs", lBehavior.BreadcrumbTemplate);
        Assert.Same(Style.GetStyle("Shared"), lBehavior.BreadcrumbStyle);
        Assert.Equal("SimpleMenuItem", lBehavior.MenuItemTemplate);
        Assert.Same(Style.GetStyle("Item"), lBehavior.MenuItemStyle);
        Assert.Same(Style.GetStyle("Pin"), lBehavior.WorldStyle);
        Assert.Equal("Point", lBehavior.WorldNode["type"].Value);
        Assert.True(lBehavior.FunctionsNode["share"].AsBool);

        Behavior lShared = Read("{'behavior': {'style': 'Shared'}}");
        Assert.Same(Style.GetStyle("Shared"), lShared.MainStyle);
        Assert.Same(Style.GetStyle("Shared"), lShared.BreadcrumbStyle);
        Assert.Same(Style.GetStyle("Shared"), lShared.MenuItemStyle);
        Assert.Same(Style.GetStyle("Shared"), lShared.WorldStyle);
    }
}
