// Stand-ins for the map modules and the mail panel, which draw and are not to be had here: each keeps
// its style and nodes, its mode, and the nodes shown and selected.
using System.Collections;
using System.Collections.Generic;

public class MapModule : AMapModule
{
    public Style Style { get; protected set; }
    public List<DataNode> Nodes { get; private set; } = new List<DataNode>();
    public int Mode { get; private set; }
    public List<DataNode> ShownNodes { get; } = new List<DataNode>();
    public List<DataNode> SelectedNodes { get; } = new List<DataNode>();

    public override IEnumerator Setup(Style pStyle, List<DataNode> pNode)
    {
        Style = pStyle;
        Nodes = pNode;
        yield break;
    }

    public override bool SetMode(int pMode)
    {
        Mode = pMode;
        return true;
    }

    public override bool Select(DataNode pNode)
    {
        SelectedNodes.Add(pNode);
        return true;
    }

    public override bool Unselect(DataNode pNode)
    {
        return SelectedNodes.Remove(pNode);
    }

    public override bool Show(DataNode pNode)
    {
        ShownNodes.Add(pNode);
        return true;
    }

    public override bool ShowAll(List<DataNode> pAllNode = null)
    {
        ShownNodes.AddRange(pAllNode ?? Nodes);
        return true;
    }

    public override bool Hide(DataNode pNode)
    {
        return ShownNodes.Remove(pNode);
    }

    public override bool HideAll(List<DataNode> pAllNode = null)
    {
        ShownNodes.RemoveAll(lNode => pAllNode == null || pAllNode.Contains(lNode));
        return true;
    }

    public override bool HideAllExcept(List<DataNode> pAllNode)
    {
        ShownNodes.RemoveAll(lNode => !pAllNode.Contains(lNode));
        return true;
    }
}

public class BorderingCloudsModule : MapModule { }
public class POIModule : MapModule { }
public class POIClusterModule : MapModule { }
public class TrackModule : MapModule { }
public class ZoneModule : MapModule { }
public class Object3DModule : MapModule { }
public class LandmarkModule : MapModule { }
public class WeatherModule : MapModule { }
public class SimulationModule : MapModule { }
public class SimulationModuleV2 : MapModule { }
public class POVModule : MapModule { }
public class StatisticModule : MapModule { }
public class OpenCloseModule : MapModule { }
public class YouAreHerePOI : MapModule { }
public class DynamicScreenModule : MapModule { }
public class CamRotatorModule : MapModule { }
public class WebcamModule : MapModule { }
public class IsochroneModule : MapModule { }
public class JourneyModule : MapModule { }
public class PDFModule : MapModule { }

// The mail panel, made from its prefab
public class DownloadModule : MapModule
{
    public void Setup(Style pStyle)
    {
        Style = pStyle;
    }
}
