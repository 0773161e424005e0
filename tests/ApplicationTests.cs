using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ApplicationTests
{
    [Fact]
    public void StartSetsUpTheWorldTheDataAndTheModulesThatTheConfigurationTurnsOn()
    {
        KomuraApplication lApp = TestProject.App;
        List<string> lModules = lApp.GetModules().Select(lModule => lModule.GetType().Name).ToList();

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
}
