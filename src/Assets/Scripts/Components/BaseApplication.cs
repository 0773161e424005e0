/*
 * Starts the application as a Unity coroutine and builds every part of it in a fixed order, with
 * the loading screen showing progress throughout. It sets the screen resolution, then builds the
 * world. Next it downloads and loads data and media, then creates the camera and touch managers
 * and calls the subclass hook InitApp. After that it sets up the menu and each configurable
 * module, runs StartApp, sets up the PDF module and closes the loading screen. Time wraps most
 * steps: it updates the loading bar, runs a Setup-shaped coroutine and records the elapsed
 * milliseconds. Modules built through DefaultSetup or SetupDownloadModule are kept in mAllModules,
 * which GetModule and GetModules read.
 */
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Terrain_AutoDDS;

public abstract class BaseApplication : MonoBehaviour
{
    /// <summary>
    /// Single shared instance, assigned in Awake; GetInstance returns null until some subclass's
    /// Awake has run, and a later Awake replaces it.
    /// </summary>
    protected static BaseApplication mInstance = null;

    public static BaseApplication GetInstance()
    {
        return mInstance;
    }

    /// <summary>
    /// These references stay null until their step in Start has run: WorldMng and CoordSystem after
    /// SetupWorld, CameraMgr after SetupCamera, TouchMng after SetupTouch.
    /// </summary>
    public IWorldManager WorldMng { get; protected set; }
    public ICoordinatesSystem CoordSystem { get; protected set; }
    public TouchManager TouchMng { get; protected set; }
    public CameraManager CameraMgr { get; protected set; }
    public Displayer3D Disp3D { get; protected set; }
    public MenuManager MenuMgr { get; protected set; }
    public Canvas MainCanvas { get; protected set; }

    /// <summary>
    /// Filled in setup order, so GetModule returns the earliest registered module matching the
    /// requested type.
    /// </summary>
    protected List<IModule> mAllModules = new List<IModule>();

    /// <summary>
    /// Taken from the scene's WorldModule or created in SetupWorld, parented to the camera in
    /// SetupCamera, and detached and kept across scene loads in SwitchApplication.
    /// </summary>
    protected GameObject viewer;

    protected bool mIsSwitchingState = false;

    /// <summary>
    /// One line per timed step, in the form "&lt;name&gt; done in &lt;n&gt;ms".
    /// </summary>
    private List<string> loadTimes = new List<string>();

    protected virtual void Awake()
    {
        mInstance = this;
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so each yield below waits for the previous
    /// step to finish before the next begins.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        //Setting the base resolution if a configuration has been set
        if (ConfigurationManager.GetScreenResolution() != Vector2Int.zero)
            Screen.SetResolution(ConfigurationManager.GetScreenResolution().x, ConfigurationManager.GetScreenResolution().y, true);
        else
        {
            // With no configured resolution, this template gets portrait 1080x1920 and every other
            // template gets landscape 1920x1080.
            if (ConfigurationManager.GetTemplate() == "Vertikeasy")
                Screen.SetResolution(1080, 1920, true);
            else
                Screen.SetResolution(1920, 1080, true);
        }

        Cursor.visible = false;
        
        // Necessary to setup billboarding and other stuff
        Disp3D = new Displayer3D();

        // Waiting one frame to ensure every awake function has been called
        yield return null;

        //The Loading Screen is the first thing on the dom which is really useful when some other stuff are loading
        LoadingManager.SetInfo("Démarrage de l'application...");
        // Main completion is overall progress from 0 to 1, and second completion is the current
        // step's progress, reset to 0 at each step.
        LoadingManager.SetMainCompletion(0);
        LoadingManager.SetSecondCompletion(0);

        // The world comes first because later steps use WorldMng, such as the SetNoDataTile,
        // SetTree and SetWater calls and CameraMgr.Setup.
        yield return StartCoroutine(Time(SetupWorld, "WorldManager", "Chargement du monde ...", 0.02f));

        //Downloading datas
        Stopwatch lStopWatch = new Stopwatch();

        LoadingManager.SetInfo("Téléchargement des données...");
        LoadingManager.SetMainCompletion(0.15f);
        LoadingManager.SetSecondCompletion(0);
        // One stopwatch times the three data and media phases; Reset before each Start keeps each
        // logged time separate.
        lStopWatch.Start();

        yield return StartCoroutine(DataDownloader.Setup());

        lStopWatch.Stop();
        loadTimes.Add(string.Format("Datas downloading done in {0}ms",lStopWatch.ElapsedMilliseconds));

        //Loading datas
        LoadingManager.SetInfo("Chargement des données ...");
        LoadingManager.SetMainCompletion(0.25f);
        LoadingManager.SetSecondCompletion(0);
        lStopWatch.Reset();
        lStopWatch.Start();

        yield return StartCoroutine(DataManager.GetInstance().Setup());

        lStopWatch.Stop();
        loadTimes.Add(string.Format("Datas loading done in {0}ms", lStopWatch.ElapsedMilliseconds));

        //Medias loading
        LoadingManager.SetInfo("Chargement des médias ...");
        LoadingManager.SetMainCompletion(0.4f);
        LoadingManager.SetSecondCompletion(0);

        lStopWatch.Reset();
        lStopWatch.Start();

        yield return StartCoroutine(MediaManager.GetInstance().Setup());

        lStopWatch.Stop();
        loadTimes.Add(string.Format("Medias loading done in {0}ms", lStopWatch.ElapsedMilliseconds));
        // These world calls run only after both the data and the media setup coroutines have
        // completed.
        WorldMng.SetNoDataTile();
        WorldMng.SetTree();
        WorldMng.SetWater();

        // The camera must exist before touch, because SetupTouch passes CameraMgr to
        // TouchManager.Setup.
        yield return StartCoroutine(Time(SetupCamera, "CameraManager", "Chargement du module de vision ...", 0.5f));

        yield return StartCoroutine(Time(SetupTouch, "TouchManager", "Module d'interaction utilisateur en cours de chargement ...", 0.4f));

        // Runs after the world, camera and touch managers exist, and before the menu and the
        // configurable modules are set up.
        InitApp();
        MenuMgr.Setup();

        // Each name string serves as the GameObject name, the activation key in the configuration
        // and the style key, and a module the configuration deactivates is skipped entirely.
        yield return StartCoroutine(Time(DefaultSetup<BorderingCloudsModule>, "BorderingCloudsModule", "BorderingCloudsModule ...", 0.45f));

        #region POINameCluster
        yield return StartCoroutine(ModuleSelector<POIModule, POIClusterModule>("POIModule", "POIClusterModule", "Chargement des points à visiter ...", 0.5f));
        #endregion

        yield return StartCoroutine(Time(DefaultSetup<TrackModule>, "TrackModule", "Chargement des chemins ...", 0.55f));
        yield return StartCoroutine(Time(DefaultSetup<ZoneModule>, "ZoneModule", "Chargement des zones ...", 0.6f));
        yield return StartCoroutine(Time(DefaultSetup<Object3DModule>, "Object3DModule", "Chargement des objets 3D ...", 0.65f));
        yield return StartCoroutine(Time(DefaultSetup<LandmarkModule>, "LandmarkModule", "Chargement du nom des villes ...", 0.7f));
        yield return StartCoroutine(Time(DefaultSetup<WeatherModule>, "WeatherModule", "Récupération de la météo ...", 0.78f));

        yield return StartCoroutine(Time(DefaultSetup<SimulationModule>, "SimulationModule", "Module de visite en cours de chargement ...", 0.83f));
        yield return StartCoroutine(Time(DefaultSetup<SimulationModuleV2>, "SimulationModuleV2", "Module de visite en cours de chargement ...", 0.83f));
        yield return StartCoroutine(Time(DefaultSetup<POVModule>, "POVModule", "Nous cherchons les meilleures vues ...", 0.84f));

        yield return StartCoroutine(Time(DefaultSetup<StatisticModule>, "StatisticModule", "Module statistique, initialisation ...", 0.85f));
        yield return StartCoroutine(Time(DefaultSetup<OpenCloseModule>, "OpenCloseModule", "Chargement des ouverture/fermerture ...", 0.87f));

        yield return StartCoroutine(Time(DefaultSetup<YouAreHerePOI>, "YouAreHerePOI", "Nous vous recherchons ...", 0.9f));
        yield return StartCoroutine(Time(DefaultSetup<DynamicScreenModule>, "DynamicScreenModule", "Chargement de l'écran dynamique ...", 0.91f));

        yield return StartCoroutine(Time(DefaultSetup<CamRotatorModule>, "RotatorModule", "Recherche du nord ...", 0.95f));
        yield return StartCoroutine(Time(DefaultSetup<WebcamModule>, "WebcamModule", "WebcamModule ...", 0.98f));
        // These two pass false for isActiveByDefault, so they are built only when the
        // configuration explicitly enables them.
        yield return StartCoroutine(Time(DefaultSetup<IsochroneModule>, "IsochroneModule", "Module isochrone ...", 0.98f, false));
        yield return StartCoroutine(Time(DefaultSetup<JourneyModule>, "JourneyModule", "Module trajet ...", 0.98f, false));
        yield return StartCoroutine(Time(SetupDownloadModule, "DlModule", "Chargement du module de mails...", 0.99f));

        //Here there is the start app, we wait for all ready
        yield return StartCoroutine(StartApp());

        //Ensure others modules are setup before calling PDFModule because PDFModule required Multiple Screenshots ...
        yield return StartCoroutine(Time(DefaultSetup<PDFModule>, "PDFModule", "PDFModule ...", 0.99f));

        // Runs after StartApp and the PDF module, just before the loading screen closes.
        WorldMng.SetCubeMap();
        LoadingManager.Close(); // The Loading Screen must be the last
    }

    protected abstract void InitApp();

    protected abstract IEnumerator StartApp();

    /// <summary>
    /// Linear scan of the registered modules that returns the first one assignable to T; if none
    /// matches, it leaves module at default and returns false. It reads the static instance, so an
    /// instance must already exist.
    /// </summary>
    public static bool GetModule< T >( out T module )
    {
        module = default(T);

        foreach( IModule i_module in GetInstance().mAllModules )
        {
            if ( i_module is T)
            {
                module = ( T ) i_module;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a copy, so callers can change the list without touching the registry.
    /// </summary>
    public List< IModule > GetModules()
    {
        return new List< IModule >( mAllModules );
    }

    /// <summary>
    /// Shared signature for setup steps, so Time can wrap SetupWorld, SetupCamera, SetupTouch,
    /// SetupDownloadModule and DefaultSetup&lt;T&gt; alike.
    /// </summary>
    protected delegate IEnumerator Setup(string pObjName = "", bool isActiveByDefault = true);

    /// <summary>
    /// A module is added to mAllModules and activated only after its own Setup coroutine completes,
    /// so GetModule cannot find it while it is still setting up.
    /// </summary>
    protected IEnumerator DefaultSetup< T >(string GameObjectName, bool isActiveByDefault = true) where T : MonoBehaviour, IModule
    {
        if (ConfigurationManager.GetModuleActivation(GameObjectName, isActiveByDefault))
        {
            Transform lGO = new GameObject(GameObjectName).transform;

            T lModule = lGO.gameObject.AddComponent< T >();

            yield return StartCoroutine(lModule.Setup(Style.GetStyle(GameObjectName), DataManager.GetInstance().GetAllNode()));

            mAllModules.Add( lModule );
            lModule.Activate();
        }
    }

    /// <summary>
    /// When this component is setup, Key moduleNameB behaviour is prioritized (POIClusterModule > POIModule):
    /// if moduleNameB Key exists in configuration and is active, this module is instantiated,
    /// otherwise moduleNameA is instantiated instead.
    /// </summary>
    private IEnumerator ModuleSelector<T, U>(string moduleNameA, string moduleNameB, string description, float progression) where T : MonoBehaviour, IModule where U : MonoBehaviour, IModule
    {
        // U is used only when its key exists and is active; otherwise T is used, and T still goes
        // through its own activation check with a default of true.
        if (ConfigurationManager.ContainsKey(moduleNameB) && ConfigurationManager.GetModuleActivation(moduleNameB, true))
        {
            yield return StartCoroutine(Time(DefaultSetup<U>, moduleNameB, description, progression));
            yield break;
        }
        yield return StartCoroutine(Time(DefaultSetup<T>, moduleNameA, description, progression));
    }

    /// <summary>
    /// The one-frame yield lets a frame render with the new message before the step starts; the
    /// stopwatch covers only the wrapped setup, not that frame.
    /// </summary>
    protected IEnumerator Time(Setup pSetup, string objName, string pDisplayMsg, float pMainCompletion, bool isActiveByDefault = true)
    {
        LoadingManager.SetInfo(pDisplayMsg);
        LoadingManager.SetMainCompletion(pMainCompletion);
        LoadingManager.SetSecondCompletion(0);
        yield return null;
        Stopwatch lWatch = new Stopwatch();
        lWatch.Start();
        yield return StartCoroutine(pSetup(objName, isActiveByDefault));
        lWatch.Stop();
        loadTimes.Add(string.Format("{0} done in {1}ms", objName, lWatch.ElapsedMilliseconds));
    }


    /// <summary>
    /// pName becomes the world GameObject's name; isActiveByDefault is not consulted here, so the
    /// world is always built.
    /// </summary>
    protected IEnumerator SetupWorld(string pName, bool isActiveByDefault = true)
    {
        // Looking for world manager defined in the scene
        // Temporary code until saving / loading pipeline is in place
        WorldModule lWorldModule = FindObjectOfType<WorldModule>();
        // A WorldModule already in the scene is reused as is, and this path returns without
        // calling Setup or Activate and without waiting for IsReady.
        if (lWorldModule != null)
        {
            WorldMng = lWorldModule;
            this.viewer = lWorldModule.viewer.gameObject;
            CoordSystem = lWorldModule.gameObject.GetComponent<ICoordinatesSystem>();
            yield break;
        }

        GameObject lWorld = new GameObject( pName );
        viewer = new GameObject("Viewer");

        string terrainFormat = ConfigurationManager.GetTerrainFormat();

        // "NoTerrain" yields a WorldManager_Test with no viewer link; any other format yields a
        // WorldModule that is given the viewer.
        if (terrainFormat == "NoTerrain")
        {
            WorldMng = lWorld.AddComponent<WorldManager_Test>();
        }
        else
        {

            WorldMng = lWorld.AddComponent<WorldModule>();
            (WorldMng as WorldModule).viewer = viewer.transform;
        }
        // Looked up on the world GameObject, so it stays null if no component there implements
        // ICoordinatesSystem.
        CoordSystem = lWorld.GetComponent< ICoordinatesSystem >();
        // If Setup throws, the error message is shown and execution still continues to Activate
        // and the ready wait.
        try
        {
            WorldMng.Setup(Style.GetStyle("WorldModule"));

        }
        catch
        {
            LoadingManager.SetInfo("Une erreur est survenue au chargement du monde, vérifier la configuration.");
        }

        WorldMng.Activate();

        // waiting gameobject to be totaly set
        while (!WorldMng.IsReady())
            yield return null;

        // One more frame after IsReady reports true, before the next step starts.
        yield return null;
    }

    protected IEnumerator SetupTouch(string pName, bool isActiveByDefault = true)
    {
        GameObject lTouchInput = new GameObject( pName );

        TouchMng = lTouchInput.AddComponent< TouchManager >();

        TouchMng.Setup( CameraMgr );
        TouchMng.Activate();

        yield return null;
    }

    protected IEnumerator SetupCamera(string pName, bool isActiveByDefault = true)
    {
        // A zero vector means no configured resolution. Otherwise the resolution is applied again
        // in FullScreenWindow mode, but only when it differs from the current one.
        Vector2 targetResolution = ConfigurationManager.GetScreenResolution();

        if (targetResolution != Vector2.zero)
        {
            Resolution lTargetResolution = new Resolution
            {
                width = (int)targetResolution.x,
                height = (int)targetResolution.y,
                refreshRate = Screen.currentResolution.refreshRate
            };
            if ((lTargetResolution.width != Screen.currentResolution.width || lTargetResolution.height != Screen.currentResolution.height))
                Screen.SetResolution(lTargetResolution.width, lTargetResolution.height, FullScreenMode.FullScreenWindow, lTargetResolution.refreshRate);
        }
        GameObject lCamera = new GameObject( pName );

        CameraMgr = lCamera.AddComponent< CameraManager >();

        // Needs WorldMng, which is why SetupWorld must run first.
        CameraMgr.Setup( WorldMng );

        // Zero local position and identity rotation make the viewer follow the camera exactly.
        viewer.transform.SetParent(CameraMgr.transform);
        viewer.transform.localPosition = Vector3.zero;
        viewer.transform.localRotation = Quaternion.identity;

        CameraMgr.Activate();

        yield return null;
    }

    protected IEnumerator SetupDownloadModule(string pName, bool isActiveByDefault = true)
    {
        // Scale relative to a 1920-pixel-wide reference; for example, a 1080-wide screen gives
        // 1080 / 1920 = 0.5625.
        float lCurScreenWidth = Screen.width / 1920f;

        // Adding DlModule
        GameObject lDownloadModule = Instantiate(Resources.Load<GameObject>("DownloadModule"));
        // Relies on MainCanvas already being assigned; the zero offsets then stretch the panel to
        // fill its parent.
        lDownloadModule.transform.SetParent(MainCanvas.transform);
        lDownloadModule.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        lDownloadModule.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        lDownloadModule.transform.localScale = Vector3.one * lCurScreenWidth;

        var lDlModule = lDownloadModule.GetComponent<DownloadModule>();
        lDlModule.Setup(Style.GetStyle("DownloadModule"));
        // Set up, then left inactive while registered in mAllModules.
        lDlModule.Deactivate();
        mAllModules.Add(lDlModule);

        yield return null;
    }

    /// <summary>
    /// Changes the configuration before resetting data and style, so the reset reads the new
    /// configuration's paths. It then keeps the viewer alive, clears the static menu state and
    /// reloads the "SelectTemplate" scene.
    /// </summary>
    public void SwitchApplication(string configPath = "", string stylePath = "")
    {
        LoadingManager.SetInfo("Chargement de l'application");
        ConfigurationManager.ChangeConfiguration(configPath);
        DataManager.GetInstance().Reset();
        
        //In case the template is new, must be sure to use the appropriate variables used in the new style
        //For now we need to reset the whole string and then reload the needed style
        Style.Reset(stylePath);

        //Setting the viewer outside the future scene
        viewer.transform.SetParent(null);
        // DontDestroyOnLoad applies only to root objects, which is why the viewer is detached from
        // the camera first.
        DontDestroyOnLoad(viewer);
        SimpleListMenu.ClearSavePosition();
        SimpleListMenu.ClearStock();

        // Reloading scene, must start on an empty scene
        SceneManager.LoadScene("SelectTemplate");
    }

    /// <summary>
    /// With setLocalPosition true, the position is relative to the viewer's parent, which after
    /// SetupCamera is the camera; otherwise it is a world position.
    /// </summary>
    public void SetViewerPosition(Vector3 pPosition, bool setLocalPosition = false)
    {
        if (setLocalPosition)
        {
            viewer.transform.localPosition = pPosition;
            return;
        }
        this.viewer.transform.position = pPosition;
    }

    public abstract void UpdateLanguage();
}
