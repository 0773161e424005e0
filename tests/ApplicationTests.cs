/*
 * Checks the application that TestProject.App gives: that starting it sets up exactly the modules
 * the configuration turns on, in a set order, with the test world and coordinate system; that a
 * map module's mode, selection and visibility calls reach the lists the module keeps; that
 * SwitchApplication loads another configuration, empties data and styles and keeps the viewer's
 * world place; and that GetModule and SetViewerPosition work. Rig parents the viewer 5 along x, so
 * local and world positions differ.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ApplicationTests
{
    private static Transform Viewer(BaseApplication pApp)
    {
        // If the private field is renamed, GetField gives null and this line throws.
        return ((GameObject)typeof(BaseApplication).GetField("viewer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pApp)).transform;
    }

    // A parent for the viewer, away from the origin
    private static Transform Rig()
    {
        Transform lRig = new GameObject("Rig").transform;
        lRig.localPosition = new Vector3(5, 0, 0);
        return lRig;
    }

    [Fact]
    public void StartSetsUpTheWorldTheDataAndTheModulesThatTheConfigurationTurnsOn()
    {
        KomuraApplication lApp = TestProject.App;
        List<string> lModules = lApp.GetModules().Select(lModule => lModule.GetType().Name).ToList();

        // The list is compared in order, so adding, dropping or moving a module breaks this;
        // POIModule, WeatherModule and JourneyModule are not in it.
        Assert.Equal(new[] { "BorderingCloudsModule", "POIClusterModule", "TrackModule", "ZoneModule", "Object3DModule", "LandmarkModule",
            "SimulationModule", "SimulationModuleV2", "POVModule", "StatisticModule", "OpenCloseModule", "YouAreHerePOI", "DynamicScreenModule",
            "CamRotatorModule", "WebcamModule", "IsochroneModule", "DownloadModule", "PDFModule" }, lModules);
        Assert.True(BaseApplication.GetModule(out DownloadModule lDownload));
        Assert.False(lDownload.gameObject.activeSelf);
        Assert.IsType<WorldManager_Test>(lApp.WorldMng);
        Assert.IsType<CoordinatesSystem>(lApp.CoordSystem);
        Assert.Equal(1920, Screen.width);
        Assert.Equal(3, TestProject.NodesLoadedAtStart);
    }

    [Fact]
    public void AMapModuleSetsItsModeSelectsItsNodesAndHidesThemWhenDeactivated()
    {
        Assert.NotNull(TestProject.App);
        Assert.True(BaseApplication.GetModule(out TrackModule lModule));
        List<DataNode> lNodes = lModule.Nodes;
        Assert.Equal(3, lNodes.Count);

        // Mode is set only by the stub's SetMode, so View must give 1 and Preview 0.
        Assert.True(lModule.View());
        Assert.Equal(1, lModule.Mode);
        Assert.True(lModule.Preview());
        Assert.Equal(0, lModule.Mode);

        Assert.True(lModule.SelectAll(lNodes));
        Assert.Equal(lNodes, lModule.SelectedNodes);
        Assert.True(lModule.UnselectAll(lNodes));
        Assert.Empty(lModule.SelectedNodes);

        // With no list, the stub's ShowAll shows every node, so Deactivate has something to hide.
        lModule.ShowAll();
        lModule.Deactivate();
        Assert.Empty(lModule.ShownNodes);
        Assert.False(lModule.gameObject.activeSelf);
        lModule.Activate();
        Assert.True(lModule.gameObject.activeSelf);
    }

    [Fact]
    public void SwitchApplicationReadsTheNewConfigurationResetsDataAndStylesAndKeepsTheViewer()
    {
        KomuraApplication lApp = TestProject.App;
        TestProject.Configure("{'template': 'Komura', 'languages': ['fr']}");
        TestProject.WriteData("fr", TestProject.AppData);
        TestProject.LoadData();
        Style lStyle = Style.GetStyle("Grid");
        Transform lViewer = Viewer(lApp);
        lViewer.SetParent(Rig());
        // Under the rig at x = 5, this is world (6, 2, 3).
        lViewer.localPosition = new Vector3(1, 2, 3);
        string lOther = Path.Combine(TestProject.Root, "vertikeasy.json");
        File.WriteAllText(lOther, "{\"template\": \"Vertikeasy\"}");

        string lLog = TestProject.Capture(() => lApp.SwitchApplication(lOther, "styles/vertikeasy"));

        Assert.Equal("Vertikeasy", ConfigurationManager.GetTemplate());
        Assert.Empty(DataManager.GetInstance().GetAllNode());
        // A new Grid style shows that the stub's Style.Reset ran and cleared its cache of styles
        // by name.
        Assert.NotSame(lStyle, Style.GetStyle("Grid"));
        Assert.Equal("styles/vertikeasy", Style.StylePath);
        // The viewer is out of the rig yet still at (6, 2, 3): its world position is kept, not its
        // local one.
        Assert.Null(lViewer.parent);
        Assert.Equal(new Vector3(6, 2, 3), lViewer.position);
        Assert.Contains(lViewer.gameObject, GameObject.mLiveObjects);
        Assert.DoesNotContain(lApp.gameObject, GameObject.mLiveObjects);
        Assert.Contains("SelectTemplate", lLog);
    }

    [Fact]
    public void GetModuleFindsTheModulesSetUpAndSetViewerPositionPlacesTheViewer()
    {
        KomuraApplication lApp = TestProject.App;
        Assert.True(BaseApplication.GetModule(out IsochroneModule lIsochrone));
        Assert.Contains(lIsochrone, lApp.GetModules());
        Assert.False(BaseApplication.GetModule(out JourneyModule lJourney));
        Assert.Null(lJourney);

        Transform lViewer = Viewer(lApp);
        lViewer.SetParent(Rig());
        // Without the flag the position is in world space, so the rig does not move it.
        lApp.SetViewerPosition(new Vector3(1, 2, 3));
        Assert.Equal(new Vector3(1, 2, 3), lViewer.position);
        // With true the position is local, so the rig's 5 on x gives (6, 2, 3).
        lApp.SetViewerPosition(new Vector3(1, 2, 3), true);
        Assert.Equal(new Vector3(6, 2, 3), lViewer.position);
    }
}
