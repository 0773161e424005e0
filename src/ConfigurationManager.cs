/*
 * Loads application settings from two files and serves them through static accessors backed by a
 * singleton that is created lazily. A key=value text file of terrain and data paths fills the
 * static path properties first, then a JSON document is parsed, and every getter looks its key up
 * in that document through GetValue or ContainsKey. ChangeConfiguration points the singleton at
 * another JSON file and rereads it, clearing the cached camera limits but leaving the terrain
 * paths from the text file as they were. Many getters turn JSON values into vectors, GPS
 * coordinates or world positions, and several fall back to fixed defaults when a key is absent or
 * cannot be parsed.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ConfigurationManager
{
    /// <summary>
    /// Built on the first GetInstance call, so the first use of any static getter triggers both
    /// file reads.
    /// </summary>
    private static ConfigurationManager mInstance;

    private string JsonPath;
    /// <summary>
    /// Root of the parsed JSON file, replaced whole each time ReadConfig runs.
    /// </summary>
    private JSONObject config;

    /// <summary>
    /// Cache for GetCamLimit, where an empty list means the limits are not yet computed.
    /// ChangeConfiguration clears it for that reason.
    /// </summary>
    private static List<List<Vector3>> camLimits = new List<List<Vector3>>();

    private static ConfigurationManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new ConfigurationManager();
        }

        return mInstance;
    }

    /// <summary>
    /// Set by ReadTerrainData. A key missing from the text file leaves its property null, except
    /// the forest, water and data paths, which are reset to empty strings before parsing.
    /// </summary>
    public static string mntDataPath { get; private set; }
    public static string rgbDataPath { get; private set; }
    public static string mntNodataFilePath { get; private set; }
    public static string rgbNodataFilePath { get; private set; }

    public static string minmaxfilepath { get; private set; }
    public static string boundariesFilePath { get; private set; }

    /// <summary>
    /// Comes from the integer 'detail' key. It falls back to 120 only when the key is present but
    /// cannot be parsed, and stays 0 when the key is absent.
    /// </summary>
    public static float maxTileNbrToLoadPerFrame { get; private set; }

    public static string forestFilePath { get; private set; }
    public static string forestConfigPath { get; private set; }

    public static string waterFilePath { get; private set; }
    public static string waterConfigPath { get; private set; }

    public static string dataFilePath { get; private set; }

    /// <summary>
    /// The terrain text file is read before the JSON. Terrain read errors are only logged, but the
    /// JSON read has no try block, so a missing or malformed config.json makes construction throw.
    /// </summary>
    private ConfigurationManager()
    {
        JsonPath = Path.Combine(Application.streamingAssetsPath,"config/config.json");
        ReadTerrainData();
        ReadConfig();
    }

    public static void ChangeConfiguration(string configPath)
    {
        // If the singleton does not yet exist, this call first builds it from the default JSON
        // path, then replaces the path, so the file is read twice.
        GetInstance().JsonPath = configPath;

        if (string.IsNullOrEmpty(configPath))
        {
            GetInstance().JsonPath = Path.Combine(Application.streamingAssetsPath, "config/config.json");
        }

        // The cached limits were built from the previous JSON, and clearing them makes the next
        // GetCamLimit rebuild them from the new one.
        camLimits.Clear();
        GetInstance().ReadConfig();
    }

    void ReadTerrainData()
    {
        forestFilePath = "";
        forestConfigPath = "";

        waterFilePath = "";
        waterConfigPath = "";

        dataFilePath = "";

        var lConfigPath = Path.Combine(Application.streamingAssetsPath, "config/terrainData.txt");

        try
        {
            // When the file is absent, the error is logged and the editor paused. The StreamReader
            // then throws, and the catch below logs the failure again, leaving the properties at
            // the values set above.
            if (!File.Exists(lConfigPath))
            {

                Debug.LogError("No terrainData.txt defined ! ");
                Debug.Break();
            }

            using (StreamReader lStreamReader = new StreamReader(lConfigPath))
            {
                string leFichier = lStreamReader.ReadToEnd();
                // Splitting only on '\n' leaves a trailing '\r' when lines end in "\r\n". The Trim
                // calls below remove it.
                string[] lines = leFichier.Split('\n');

                for (int i = 0; i < lines.Length; i++)
                {
                    string l_line = lines[i];
                    // Only lines whose very first character is '#' count as comments. An indented
                    // '#' line goes through key=value parsing.
                    if (l_line.Length > 0 && l_line[0] == '#')
                        continue;

                    // A value that itself contains '=' splits into more than two parts and is
                    // reported as a syntax error, e.g. 'a=b=c' gives three elements. Blank lines
                    // also fail this test but are skipped without a log.
                    string[] elements = lines[i].Trim().Split('=');
                    if (elements.Length != 2)
                    {
                        if (!string.IsNullOrEmpty(lines[i].Trim()))
                        {
                            Debug.LogError("Syntax error in " + lConfigPath + ": " + lines[i]);
                        }
                        continue;
                    }

                    string key = elements[0].Trim();
                    // Keys not listed here are ignored. Path.GetFullPath resolves relative values
                    // against the process working directory.
                    switch (key)
                    {
                        case "mnt_data_path":
                            mntDataPath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "rgb_data_path":
                            rgbDataPath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "mnt_nodata_file_path":
                            mntNodataFilePath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "rgb_nodata_file_path":
                            rgbNodataFilePath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "minmax_file_path":
                            minmaxfilepath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "boundaries_file_path":
                            // An empty value is skipped because Path.GetFullPath throws on an
                            // empty string, and that exception would end parsing of the rest of
                            // the file through the catch below.
                            if (string.IsNullOrEmpty(elements[1].Trim()))
                            {
                                break;
                            }
                            boundariesFilePath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "forestFilePath":
                            forestFilePath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "forestConfigPath":
                            forestConfigPath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "waterFilePath":
                            waterFilePath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "waterConfigPath":
                            waterConfigPath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "dataFilePath":
                            dataFilePath = Path.GetFullPath(elements[1].Trim());
                            break;
                        case "detail":
                            // For example, 'detail=80' gives 80, while 'detail=8.5' fails integer
                            // parsing, logs an error and gives 120.
                            if (int.TryParse(elements[1].Trim(), out int detail))
                            {
                                maxTileNbrToLoadPerFrame = detail;
                            }
                            else
                            {
                                Debug.LogError(lConfigPath + ": 'detail' field could not be parsed");
                                maxTileNbrToLoadPerFrame = 120.0f;
                            }
                            break;

                    }
                }
            }
        }
        catch (Exception e)
        {
            // An exception stops parsing at the line where it happened, and keys already read keep
            // their values.
            Debug.LogError(lConfigPath + " could not be read:");
            Debug.LogError(e.Message);
            
        }
    }

    private void ReadConfig()
    {
        // Read and parse failures reach the caller. AsObject gives the root object that all
        // getters index by key.
        var content = File.ReadAllText(JsonPath);

        config = JSON.Parse(content).AsObject;
    }
    //use this to manage the url
    public static List<string> GetDataUrl(string language)
    {
        var list = new List<string>();

        // The key is built from the language code, e.g. 'en' looks up 'data_urls_en'. The node is
        // read as an array of URL strings.
        var urls = GetValue("data_urls_" + language);
        
        for (int i = 0; i < urls.Count; i++)
        {
            list.Add(urls[i].Value);
        }

        return list;
    }

    public static List<string> GetOpenCloseUrl()
    {
        var list = new List<string>();

        // Reads the config directly rather than through GetValue.
        var urls = GetInstance().config["openclose_urls"];

        for (int i = 0; i < urls.Count; i++)
        {
            list.Add(urls[i].Value);
        }

        return list;
    }



    public static List<string> GetLanguages()
    {
        var list = new List<string>();

        var languages = GetValue("languages");
        // When 'languages' is absent, the list holds only 'fr', the language that DataDownloader
        // and DataManager always process first.
        if (languages != null)
        { 
            for (int i = 0; i < languages.Count; i++)
            {
                list.Add(languages[i]);    
            }
        }
        else
            list.Add("fr");
 
        return list;
    }

    public static Vector2Int GetScreenResolution()
    {
        // Utils.Str2Vec2 parses the string value, and the int casts truncate toward zero, e.g.
        // 1920.7 becomes 1920.
        Vector2 resolution = Utils.Str2Vec2(GetValue("screenResolution"));
        return new Vector2Int((int)resolution.x, (int)resolution.y);
    }

    public static bool GetAudioConfig()
    {
        return GetValue("audio").AsBool;
    }

    public static float GetPOVDist()
    {
        var value = GetValue("povDistance").AsFloat;
        // The configured distance is multiplied by the coordinate system's scale, e.g. 200 with a
        // scale of 0.5 gives 100.
        float scale = BaseApplication.GetInstance().CoordSystem.Scale;
        return value * scale;
    }

    public static Vector3 GetInitialRotation()
    {
        var rotation = Vector3.zero;
        if (ContainsKey("camRotation")) 
        { 
            rotation = Utils.Str2Vec3(GetValue("camRotation"));
        }
        // A missing key and an explicit zero vector both end up as (30, 0, 0).
        if (rotation == Vector3.zero)
        {
            rotation = new Vector3(30, 0,0);
        }
        return rotation;
    }

    public static float GetFarPlane()
    {
        // Commas are turned into dots, so a value written '1000,5' parses as 1000.5 under the
        // invariant culture.
        return float.Parse(GetValue("farPlane").Value.Replace(",", "."), CultureInfo.InvariantCulture);
    }

    public static float GetNearPlane()
    {
        return float.Parse(GetValue("nearPlane").Value.Replace(",", "."), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns null when the key is absent, when its value is null or when parsing fails. The
    /// logged messages state that the shader default then applies.
    /// </summary>
    public static float? GetSnowGradientLength()
    {
        JSONNode gradientNode = GetValue("snowGradientLength");
        if (gradientNode == null) return null;

        string value = gradientNode.Value;

        if (value == null)
        {
            Debug.LogError("snowGradientLength node in config.json has a null Value => using shader default value...");
            return null;                
        }

        // Commas become dots before parsing, e.g. '12,5' parses as 12.5.
        if (float.TryParse(value.Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float res))
            return res;

        Debug.LogError("fields snowGradientLength in config.json was not successfully parsed => using shader default value...");
        return null; //on retourne null si la valeur dans le config.json n'a pas pu etre parse
    }

    public static float? GetSnowHeightThreshold()
    {
        // Uses the same null-on-failure pattern as GetSnowGradientLength.
        JSONNode thresholdNode = GetValue("snowHeightThreshold");
        if (thresholdNode == null) return null;

        string value = thresholdNode.Value;

        if (value == null)
        {
            Debug.LogError("snowHeightThreshold node in config.json has a null Value => using shader default value...");
            return null;                
        }

        if (float.TryParse(value.Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float res))
            return res; 

        Debug.LogError("fields snowHeightThreshold in config.json was not successfully parsed => using shader default value...");
        return null;  //on retourne null si la valeur dans le config.json n'a pas pu etre parse
    }

    public static float? GetSnowDarkness()
    {
        // Uses the same null-on-failure pattern as the two snow getters above.
        JSONNode darknessNode = GetValue("snowDarkness");
        if (darknessNode == null) return null;

        string value = darknessNode.Value;

        if (value == null)
        {
            Debug.LogError("snowDarkness node in config.json has a null Value => using shader default value...");
            return null;                
        }

        if (float.TryParse(value.Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float res))
            return res;

        Debug.LogError("fields snowDarkness in config.json was not successfully parsed => using shader default value...");
        return null;  //on retourne null si la valeur dans le config.json n'a pas pu etre parse
    }

    public static float GetMinAltAboveTerrain()
    {

        return GetValue("minAltitudeAboveTerrain").AsFloat;
    }

    public static float GetMaxAltAboveTerrain()
    {
        return GetValue("maxAltitudeAboveTerrain").AsFloat;
    }

    public static Vector2 GetTerrainOffset()
    {
        var offset = GetValue("offset");
        // Reads the first two array entries as x then y.
        return new Vector2(offset[0].AsFloat, offset[1].AsFloat);
    }
    
    internal static Vector4 GetTerrainLimits()
    {
        var limits = GetValue("terrain_limits");
        // A missing key or fewer than four entries gives the default (-500, -500, 500, 500).
        if(limits != null && limits.Count >= 4)
            return new Vector4(limits[0].AsFloat, limits[1].AsFloat, limits[2].AsFloat, limits[3].AsFloat);
        return new Vector4(-500, -500, 500, 500);
    }

    public static List<List<Vector3>> GetCamLimit()
    {
        // Computed once per configuration, and ChangeConfiguration empties the cache.
        if (camLimits.Count == 0)
        {
            try
            {
                // A missing key hands ConvertAllPoint a null node, which throws. Any conversion
                // error also lands in the catch, so both cases use the default.
                camLimits = ConvertAllPoint(GetValue("cam_limit"));
            }
            catch
            {
                // default config
                List<Vector3> camlimit = new List<Vector3>();

                // The default is one closed square ring 10000 units wide at y = 0, where the fifth
                // point repeats the first.
                camlimit.Add(new Vector3(-5000, 0, -5000));
                camlimit.Add(new Vector3(5000, 0, -5000));
                camlimit.Add(new Vector3(5000, 0, 5000));
                camlimit.Add(new Vector3(-5000, 0, 5000));
                camlimit.Add(new Vector3(-5000, 0, -5000));

                camLimits = new List<List<Vector3>>() { camlimit };

                Debug.LogError("Default cam limits used");
            }
        }

        return camLimits;
    }

    public static string GetOfficeMail()
    {
       // Relies on SimpleJSON's implicit conversion of the node to a string.
       return GetValue("office_mail");
    }

    public static string[] GetDptLandmarks()
    {
        var liste = GetValue("dpt_landmarks");
        // The array is sized to the node's element count, one string per entry.
        string[] res = new string[liste.Count];
        for (int i = 0; i < liste.Count; i++)
        {
            res[i] = liste[i].Value;
        }
        return res;
    }

    public static GPSCoords TabCoord
    {
        get
        {
            // An absent key yields (0, 0). AsInt truncates fractions, e.g. 6.9 becomes 6.
            var value = GetValue("coord");
            if (value == null)
            {
                return new GPSCoords(0, 0);
            }
            
            var valueArray = value.AsArray;

            return new GPSCoords(valueArray[0].AsInt, valueArray[1].AsInt);
        }
    }

    public static bool IsoCoord(out GPSCoords result)
    {
        // Follows the try pattern: it returns false with a default GPSCoords when the key is
        // absent, and otherwise returns the first two entries as integers.
        var value = GetValue("iso_coord");

        if (value == null)
        {
            result = new GPSCoords();
            return false;   
        }

        var valueArray = value.AsArray;
        result = new GPSCoords(valueArray[0].AsInt, valueArray[1].AsInt);

        return true;
    }

    public static bool DefaultCenterForJourneyCoord(out GPSCoords result)
    {
        // Follows the same try pattern as IsoCoord, with a different key.
        var value = GetValue("centerForJourney_coord");

        if (value == null)
        {
            result = new GPSCoords();
            return false;
        }

        var valueArray = value.AsArray;
        result = new GPSCoords(valueArray[0].AsInt, valueArray[1].AsInt);

        return true;
    }

    public static float Timeout
    {
        get
        {
            // 15 applies only when the key is absent, and a present value is converted with
            // AsFloat.
            JSONNode lValue = GetValue("timeout");
            
            if (lValue == null)
            {
                return 15f;
            }

            return lValue.AsFloat;
        }
    }

    public static string GetTerrainFormat()
    {
        return GetValue("terrain_format");
    }

    public static bool IsDemoMachine()
    {
        // Reads a value under a current-user registry key, and only the exact string '1' counts as
        // true. Any failure, such as an absent key or value, is swallowed by the empty catch and
        // leaves the result false.
        bool lIsDemoMachine = false;
        Microsoft.Win32.RegistryKey lKey = Microsoft.Win32.Registry.CurrentUser;

        try
        {
            Microsoft.Win32.RegistryKey key1 = lKey.OpenSubKey("Software\\Evlarel\\Pritetro", false);
            lIsDemoMachine = (key1.GetValue("IsDemo").ToString() == "1");
            key1.Close();
        }
        catch { }
        finally
        {
            lKey.Close();
        }
        return lIsDemoMachine;
    }

    private static JSONNode GetValue(string key)
    {
        // Returns a plain null for absent keys, so callers can test the result with == null.
        if (ContainsKey(key))
        {
            return GetInstance().config[key];
        }
        return null;
    }

    public static string GetTemplate()
    {
        // Falls back to a fixed template name when the key is absent.
        var value = GetValue("template");

        if (value != null)
        {
            return value.Value; 
        }

        return "Komura";
    }

    public static string GetTheme()
    {
        // Falls back to "base" when the key is absent.
        var value = GetValue("theme");

        if (value != null)
        {
            return value.Value; 
        }

        return "base";
    }

    public static bool ContainsKey(string key)
    {
        // SimpleJSON's indexer result compares equal to null for keys the object does not hold.
        return GetInstance().config[key] != null;
    }

    public static bool GetModuleActivation(string key, bool defaultValueReturned = true)
    {
        // Returns the stored boolean when the key exists, and otherwise the caller's default,
        // which is true unless stated.
        if (ContainsKey(key))
        {
            return GetInstance().config[key].AsBool;
        }
            
        return defaultValueReturned;
    }

    public static SeasonEnum GetSaison()
    {
        DateTime lNow = DateTime.Now;

        // The start strings are split on '/' as day then month, and both dates are placed in the
        // current year.
        string[] lWinterStartDate = GetValue("hiver_startdate").Value.Split('/');
        DateTime lWinterDate = new DateTime(lNow.Year, int.Parse(lWinterStartDate[1]), int.Parse(lWinterStartDate[0]));

        string[] lSummerStartDate = GetValue("ete_startdate").Value.Split('/');
        DateTime lSummerDate = new DateTime(lNow.Year, int.Parse(lSummerStartDate[1]), int.Parse(lSummerStartDate[0]));

        // Summer runs from the summer start up to but not including the winter start. Every other
        // day is winter, and if the winter start is not after the summer start the result is
        // always winter.
        if((lSummerDate <= lNow) && (lNow < lWinterDate))
        {
           return SeasonEnum.SUMMER;
        }

        return SeasonEnum.WINTER;
    }

    protected static List<List<Vector3>> ConvertAllPoint(JSONNode lCoordNode)
    {
        // The node is an array of point lists, and each list becomes one list of world points.
        List<List<Vector3>> lResult = new List<List<Vector3>>();

        for (int i = 0; i < lCoordNode.Count; i++)
        {
            lResult.Add(ConvertPoint(lCoordNode[i]));
        }

        return lResult;
    }

    protected static List<Vector3> ConvertPoint(JSONNode lCoordNode)
    {
        // Each entry is a pair read as floats into GPSCoords. The whole list is then converted in
        // one call by the application's coordinate system.
        ICoordinatesSystem lCoordSystem = BaseApplication.GetInstance().CoordSystem;
        GPSCoords[] lCoords = new GPSCoords[lCoordNode.Count];


        for (int i = 0; i < lCoordNode.Count; i++)
        {
            lCoords[i] = new GPSCoords(lCoordNode[i][0].AsFloat, lCoordNode[i][1].AsFloat);
        }

        return lCoordSystem.GPSToWorld(lCoords).ToList();
    }

    public static bool GetUseCumulativeHeight()
    {
        var value = GetValue("use_cumulative_height");
        // An absent key means false.
        return value != null && value.AsBool;
    }
}
