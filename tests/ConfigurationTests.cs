/*
 * Checks ConfigurationManager's static getters against configurations that TestProject.Configure
 * writes, and against terrainData.txt. ReadTerrainData rewrites or deletes that file, then clears
 * the private static mInstance by reflection, so the next getter builds the manager again and the
 * log of that read can be captured. The tests cover terrain paths and detail, values and defaults,
 * snow values, decimals written with a dot or a comma, the season, camera limits passed through
 * the coordinate system, and ChangeConfiguration.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class ConfigurationTests
{
    // terrainData.txt is read once, when the configuration is first asked for: this reads it again
    private static string ReadTerrainData(string pText)
    {
        string lPath = Path.Combine(TestProject.StreamingAssets, "config", "terrainData.txt");
        // Null deletes the file, to test the message for a missing one.
        if (pText == null)
            File.Delete(lPath);
        else
            File.WriteAllText(lPath, pText);
        // With mInstance cleared, the next getter, GetTemplate here, builds the manager again and
        // so reads the file again.
        typeof(ConfigurationManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return TestProject.Capture(() => ConfigurationManager.GetTemplate());
    }

    [Fact]
    public void TerrainDataGivesPathsAndDetailSkipsCommentsAndLogsErrors()
    {
        try
        {
            // Spaces around '=' are dropped, and relative paths are made full against the current
            // directory. The '#' line is skipped without a log, 'bad line', which has no '=', is
            // logged, and detail=80 gives 80 tiles per frame.
            string lLog = ReadTerrainData("# Terrain settings\nmnt_data_path = mnt\nforestFilePath=trees/forest.txt\nboundaries_file_path=\nbad line\ndetail=80\n");
            Assert.Equal(Path.GetFullPath("mnt"), ConfigurationManager.mntDataPath);
            Assert.Equal(Path.GetFullPath("trees/forest.txt"), ConfigurationManager.forestFilePath);
            // A key never given leaves waterFilePath empty, while a key given with an empty value
            // leaves boundariesFilePath null.
            Assert.Equal("", ConfigurationManager.waterFilePath);
            Assert.Null(ConfigurationManager.boundariesFilePath);
            Assert.Equal(80f, ConfigurationManager.maxTileNbrToLoadPerFrame);
            // The expected path is joined with a forward slash inside 'config/terrainData.txt',
            // the same way as the message builds it.
            Assert.Contains("Syntax error in " + Path.Combine(TestProject.StreamingAssets, "config/terrainData.txt") + ": bad line", lLog);
            Assert.DoesNotContain("Terrain settings", lLog);

            Assert.Contains("'detail' field could not be parsed", ReadTerrainData("detail=many"));
            // An unreadable detail gives 120, not the 80 read before.
            Assert.Equal(120f, ConfigurationManager.maxTileNbrToLoadPerFrame);

            Assert.Contains("No terrainData.txt defined", ReadTerrainData(null));
        }
        finally
        {
            // Rewriting the file leaves one in place, with detail 120, for the tests that run
            // after, whatever happened above.
            ReadTerrainData("detail=120\n");
        }
    }

    [Fact]
    public void GettersReadTheirValues()
    {
        // Numbers come both as JSON numbers and as strings, as with farPlane and nearPlane, and
        // vectors come as text in brackets.
        TestProject.Configure("{'languages': ['fr', 'en'], 'data_urls_en': ['u1', 'u2'], 'openclose_urls': ['o1'], 'screenResolution': '(1280, 720)', " +
            "'camRotation': '(45, 10, 0)', 'farPlane': 1000.5, 'nearPlane': '0.3', 'minAltitudeAboveTerrain': 10, 'maxAltitudeAboveTerrain': 3000, " +
            "'terrain_limits': [1, 2, 3, 4], 'office_mail': 'office@example.org', 'dpt_landmarks': ['Annecy', 'Thônes'], 'coord': [650000, 6860000], " +
            "'iso_coord': [1, 2], 'centerForJourney_coord': [3, 4], 'timeout': 30, 'terrain_format': 'DDS', 'template': 'Vertikeasy', " +
            "'theme': 'dark', 'audio': true, 'WeatherModule': false, 'use_cumulative_height': true}");

        Assert.Equal(new List<string> { "fr", "en" }, ConfigurationManager.GetLanguages());
        Assert.Equal(new List<string> { "u1", "u2" }, ConfigurationManager.GetDataUrl("en"));
        // Clearing mInstance here makes the getters below work on a newly built manager, which
        // must read the same written configuration.
        typeof(ConfigurationManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Equal(new List<string> { "o1" }, ConfigurationManager.GetOpenCloseUrl());
        Assert.Equal(new Vector2Int(1280, 720), ConfigurationManager.GetScreenResolution());
        Assert.Equal(new Vector3(45, 10, 0), ConfigurationManager.GetInitialRotation());
        Assert.Equal(1000.5f, ConfigurationManager.GetFarPlane());
        Assert.Equal(0.3f, ConfigurationManager.GetNearPlane());
        Assert.Equal(10f, ConfigurationManager.GetMinAltAboveTerrain());
        Assert.Equal(3000f, ConfigurationManager.GetMaxAltAboveTerrain());
        Assert.Equal(new Vector4(1, 2, 3, 4), ConfigurationManager.GetTerrainLimits());
        Assert.Equal("office@example.org", ConfigurationManager.GetOfficeMail());
        Assert.Equal(new[] { "Annecy", "Thônes" }, ConfigurationManager.GetDptLandmarks());
        // Assert.Equal on GPSCoords compares X and Y, so [650000, 6860000] must give exactly those
        // two floats.
        Assert.Equal(new GPSCoords(650000, 6860000), ConfigurationManager.TabCoord);
        // When their keys are given, IsoCoord and DefaultCenterForJourneyCoord return true with
        // the point in the out value; below, missing keys give false.
        Assert.True(ConfigurationManager.IsoCoord(out GPSCoords lIso));
        Assert.Equal(new GPSCoords(1, 2), lIso);
        Assert.True(ConfigurationManager.DefaultCenterForJourneyCoord(out GPSCoords lCenter));
        Assert.Equal(new GPSCoords(3, 4), lCenter);
        Assert.Equal(30f, ConfigurationManager.Timeout);
        Assert.Equal("DDS", ConfigurationManager.GetTerrainFormat());
        Assert.Equal("Vertikeasy", ConfigurationManager.GetTemplate());
        Assert.Equal("dark", ConfigurationManager.GetTheme());
        Assert.True(ConfigurationManager.GetAudioConfig());
        Assert.False(ConfigurationManager.GetModuleActivation("WeatherModule"));
        Assert.True(ConfigurationManager.GetUseCumulativeHeight());
    }

    [Fact]
    public void GettersGiveTheirDefaultsWhenTheKeyIsMissing()
    {
        TestProject.Configure("{}");

        Assert.Equal(new List<string> { "fr" }, ConfigurationManager.GetLanguages());
        Assert.Equal(Vector2Int.zero, ConfigurationManager.GetScreenResolution());
        Assert.Equal(new Vector3(30, 0, 0), ConfigurationManager.GetInitialRotation());
        Assert.Equal(new Vector4(-500, -500, 500, 500), ConfigurationManager.GetTerrainLimits());
        Assert.Null(ConfigurationManager.GetOfficeMail());
        Assert.Equal(new GPSCoords(0, 0), ConfigurationManager.TabCoord);
        Assert.False(ConfigurationManager.IsoCoord(out _));
        Assert.False(ConfigurationManager.DefaultCenterForJourneyCoord(out _));
        Assert.Equal(15f, ConfigurationManager.Timeout);
        Assert.Null(ConfigurationManager.GetTerrainFormat());
        Assert.Equal("Komura", ConfigurationManager.GetTemplate());
        Assert.Equal("base", ConfigurationManager.GetTheme());
        // A missing module key gives the default passed in, or true when none is passed.
        Assert.True(ConfigurationManager.GetModuleActivation("WeatherModule"));
        Assert.False(ConfigurationManager.GetModuleActivation("JourneyModule", false));
        Assert.False(ConfigurationManager.IsDemoMachine());
        Assert.False(ConfigurationManager.GetUseCumulativeHeight());
    }

    [Fact]
    public void SnowValuesAreReadWithADotAndAreNullWhenAbsentOrUnreadable()
    {
        // 2.5 is a number and '1200.75' a string, and both parse; 'dark' fails, logs a message and
        // gives null.
        TestProject.Configure("{'snowGradientLength': 2.5, 'snowHeightThreshold': '1200.75', 'snowDarkness': 'dark'}");

        Assert.Equal(2.5f, ConfigurationManager.GetSnowGradientLength());
        Assert.Equal(1200.75f, ConfigurationManager.GetSnowHeightThreshold());
        Assert.Contains("snowDarkness in config.json was not successfully parsed", TestProject.Capture(() => Assert.Null(ConfigurationManager.GetSnowDarkness())));

        TestProject.Configure("{}");
        Assert.Null(ConfigurationManager.GetSnowGradientLength());
        Assert.Null(ConfigurationManager.GetSnowHeightThreshold());
        Assert.Null(ConfigurationManager.GetSnowDarkness());
    }

    [Fact]
    public void DecimalsAreReadWithADotOrACommaWhateverTheCulture()
    {
        CultureInfo lCulture = Thread.CurrentThread.CurrentCulture;
        try
        {
            // In en-US the comma separates thousands, so float.Parse with that culture would read
            // '1200,75' as 120075; 1200.75 shows that the comma is taken as a decimal point.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            TestProject.Configure("{'farPlane': 1000.5, 'nearPlane': '0,3', 'snowGradientLength': 2.5, 'snowHeightThreshold': '1200,75', 'snowDarkness': '0.4'}");

            Assert.Equal(1000.5f, ConfigurationManager.GetFarPlane());
            Assert.Equal(0.3f, ConfigurationManager.GetNearPlane());
            Assert.Equal(2.5f, ConfigurationManager.GetSnowGradientLength());
            Assert.Equal(1200.75f, ConfigurationManager.GetSnowHeightThreshold());
            Assert.Equal(0.4f, ConfigurationManager.GetSnowDarkness());
        }
        finally
        {
            // The thread's culture is put back so it does not carry over to the next test on this
            // thread.
            Thread.CurrentThread.CurrentCulture = lCulture;
        }
    }

    [Fact]
    public void SeasonIsSummerFromItsStartDateToWinterOnes()
    {
        System.DateTime lNow = System.DateTime.Now;
        // Dates are day/month: summer runs from 1 January until winter starts on 31 December, so
        // today is summer unless it is 31 December.
        TestProject.Configure("{'ete_startdate': '01/01', 'hiver_startdate': '31/12'}");
        Assert.Equal(lNow.Month == 12 && lNow.Day == 31 ? SeasonEnum.WINTER : SeasonEnum.SUMMER, ConfigurationManager.GetSaison());

        TestProject.Configure("{'ete_startdate': '01/01', 'hiver_startdate': '01/01'}");
        // When both seasons start on the same day, winter wins.
        Assert.Equal(SeasonEnum.WINTER, ConfigurationManager.GetSaison());
    }

    [Fact]
    public void CameraLimitsAndDistancesGoThroughTheCoordinateSystem()
    {
        // Getting the application first sets up the coordinate system that these limits pass
        // through.
        Assert.NotNull(TestProject.App);
        TestProject.Configure("{'offset': [100, 200], 'povDistance': 50, 'cam_limit': [[[100, 200], [110, 230]]]}");

        Assert.Equal(new Vector2(100, 200), ConfigurationManager.GetTerrainOffset());
        Assert.Equal(50f, ConfigurationManager.GetPOVDist());
        List<List<Vector3>> lLimits = ConfigurationManager.GetCamLimit();
        // Each point has the offset (100, 200) taken off, is multiplied by scale 1 and lands on x
        // and z with y = 0: [110, 230] gives (10, 0, 30).
        Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 30) }, lLimits[0]);

        TestProject.Configure("{'offset': [100, 200]}");
        string lLog = TestProject.Capture(() => lLimits = ConfigurationManager.GetCamLimit());
        Assert.Contains("Default cam limits used", lLog);
        // With no cam_limit, a default outline is logged and used, with (-5000, 0, -5000) at index
        // 0 and (5000, 0, 5000) at index 2.
        Assert.Equal(new Vector3(-5000, 0, -5000), lLimits[0][0]);
        Assert.Equal(new Vector3(5000, 0, 5000), lLimits[0][2]);
    }

    [Fact]
    public void ChangeConfigurationReadsTheGivenFileOrTheDefaultOne()
    {
        TestProject.Configure("{'template': 'Komura'}");
        string lOther = Path.Combine(TestProject.Root, "other.json");
        File.WriteAllText(lOther, "{\"template\": \"Vertikeasy\"}");

        ConfigurationManager.ChangeConfiguration(lOther);
        Assert.Equal("Vertikeasy", ConfigurationManager.GetTemplate());

        // An empty path goes back to the default configuration, which Configure wrote with the
        // Komura template.
        ConfigurationManager.ChangeConfiguration("");
        Assert.Equal("Komura", ConfigurationManager.GetTemplate());
    }
}
