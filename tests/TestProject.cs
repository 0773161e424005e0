/*
 * Holds the static state that all the tests share. Its first use creates a temporary project
 * folder with StreamingAssets/config, makes that folder the current directory, and starts a local
 * HTTP server on a background thread that answers from Served and records each request path.
 * Helpers rewrite config.json and the per-language data folders, start the application once, run
 * coroutines, and capture console output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The code keeps its state in statics: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The project folder, the data server and the running application that the tests share
public static class TestProject
{
    /// <summary>
    /// A new GUID per run gives each run its own folder.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "komura-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly string StreamingAssets = Path.Combine(Root, "Assets", "StreamingAssets");
    /// <summary>
    /// Uses the same yyyyMMdd form as data file names such as 20200101_data_0.json.
    /// </summary>
    public static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

    // What the data server answers, by path; any other path answers 404
    public static readonly Dictionary<string, string> Served = new Dictionary<string, string>();
    public static readonly List<string> Requested = new List<string>();
    public static string ServerUrl { get; private set; }

    public const string AppData = "{'menu': [{'id': 'visiter', 'name': 'Visiter', 'menu': [{'id': 'musee', 'behavior': {'world': {'geometry': {'type': 'Point'}}}}]}]," +
        "'legend': [{'id': 'cle'}]}";

    private static KomuraApplication mApp;
    public static int NodesLoadedAtStart { get; private set; }

    static TestProject()
    {
        // Creates the config folder and its two files before any test uses the class.
        Directory.CreateDirectory(Path.Combine(StreamingAssets, "config"));
        File.WriteAllText(Path.Combine(StreamingAssets, "config", "terrainData.txt"), "detail=120\n");
        File.WriteAllText(Path.Combine(StreamingAssets, "config", "config.json"), "{}");
        // Relative paths used during the tests now resolve under Root.
        Directory.SetCurrentDirectory(Root);

        // Binding to port 0 lets the system choose a free port. The probe is stopped so that the
        // HttpListener can use that port.
        TcpListener lProbe = new TcpListener(IPAddress.Loopback, 0);
        lProbe.Start();
        ServerUrl = "http://127.0.0.1:" + ((IPEndPoint)lProbe.LocalEndpoint).Port + "/";
        lProbe.Stop();

        HttpListener lListener = new HttpListener();
        lListener.Prefixes.Add(ServerUrl);
        lListener.Start();
        // A background thread does not keep the test process alive.
        new Thread(() => Serve(lListener)) { IsBackground = true }.Start();
    }

    private static void Serve(HttpListener pListener)
    {
        while (true)
        {
            HttpListenerContext lContext = pListener.GetContext();
            // The path is recorded before the lookup, so requests that get a 404 are counted too.
            Requested.Add(lContext.Request.Url.AbsolutePath);
            bool lFound = Served.TryGetValue(lContext.Request.Url.AbsolutePath, out string lBody);
            byte[] lBytes = Encoding.UTF8.GetBytes(lFound ? lBody : "Not found");
            lContext.Response.StatusCode = lFound ? 200 : 404;
            lContext.Response.OutputStream.Write(lBytes, 0, lBytes.Length);
            lContext.Response.Close();
        }
    }

    // Writes config.json (single quotes standing for double ones) and reads it again
    public static void Configure(string pJson)
    {
        // Every single quote becomes a double quote, so values written this way cannot contain an
        // apostrophe.
        File.WriteAllText(Path.Combine(StreamingAssets, "config", "config.json"), pJson.Replace('\'', '"'));
        ConfigurationManager.ChangeConfiguration("");
    }

    // Empties the data folder of a language, then writes each file in it under today's date
    public static string WriteData(string pLanguage, params string[] pFiles)
    {
        // Deleting the folder first removes the files of earlier tests. WriteData with no files
        // leaves an empty folder.
        string lFolder = Path.Combine(StreamingAssets, "json-" + pLanguage);
        if (Directory.Exists(lFolder))
            Directory.Delete(lFolder, true);
        Directory.CreateDirectory(lFolder);
        for (int i = 0; i < pFiles.Length; i++)
        {
            File.WriteAllText(Path.Combine(lFolder, Today + "_data_" + i + ".json"), pFiles[i].Replace('\'', '"'));
        }
        return lFolder;
    }

    // The application, started once as the Player starts it
    public static KomuraApplication App
    {
        get
        {
            // Runs only on first access. It serves AppData as data.json, configures French with
            // that URL and three modules, and empties the French folder. It also resets the
            // DataManager, so the count read right after AddComponent reflects what the
            // application's startup produced.
            if (mApp == null)
            {
                Served["/data.json"] = AppData.Replace('\'', '"');
                Configure("{'template': 'Komura', 'terrain_format': 'NoTerrain', 'languages': ['fr'], 'data_urls_fr': ['" + ServerUrl + "data.json'], " +
                    "'offset': [100, 200], 'POIClusterModule': true, 'WeatherModule': false, 'IsochroneModule': true}");
                WriteData("fr");
                DataManager.GetInstance().Reset();
                mApp = new GameObject("Application").AddComponent<KomuraApplication>();
                NodesLoadedAtStart = DataManager.GetInstance().GetAllNode().Count;
            }
            return mApp;
        }
    }

    public static void Run(IEnumerator pRoutine)
    {
        // The coroutine is started on the CoroutineObject singleton.
        CoroutineObject.GetInstance().StartCoroutine(pRoutine);
    }

    // Loads again the data of the data folders
    public static void LoadData()
    {
        // The reset comes first, so nodes from an earlier load do not remain alongside the new
        // ones.
        DataManager.GetInstance().Reset();
        Run(DataManager.GetInstance().Setup());
    }

    // What is printed and logged while the action runs
    public static string Capture(Action pAction)
    {
        TextWriter lOut = Console.Out;
        TextWriter lError = Console.Error;
        StringWriter lWriter = new StringWriter();
        // Standard output and standard error share one writer, so their lines stay in the order
        // they were written.
        Console.SetOut(lWriter);
        Console.SetError(lWriter);
        try
        {
            pAction();
        }
        finally
        {
            // The consoles are restored even if the action throws. In that case the exception
            // propagates and nothing is returned.
            Console.SetOut(lOut);
            Console.SetError(lError);
        }
        return lWriter.ToString();
    }
}
