/*
 * Builds an in-memory tree of DataNode objects for each language from the JSON files in the
 * json-<language> folders, and serves lookups over it. Setup loads French first and then the other
 * configured languages. LoadData walks each file's 'menu', 'legend' and 'dynamic_screen' sections
 * recursively; it creates a DataNode with its map object for each id not seen before, and links
 * every visited node under its parent. Two dictionaries per language index the same nodes by id
 * and by URL, where the URL is the chain of ids joined with '/'. Data carrying 'copy_id' pulls in
 * a copy, with suffixed ids, of an already loaded subtree.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DataManager
{
    const string cIdMenuTag = "id";
    const string cNameMenuTag = "nom";

    /// <summary>
    /// Key of the child cards. LoadData also accepts the singular 'fiche' when this key is absent.
    /// </summary>
    const string cEltsMenuTag = "fiches";

    const string cMenuTag = "menu";
    const string cMediaTag = "media";

    const string cIdCardTag = "id";
    public const string cStyleTag = "type";
    public const string cGeometryTag = "geometry";

    private static DataManager mInstance;

    /// <summary>
    /// Progress counters that LoadAllInfos resets for each section, so the reported completion
    /// covers one section rather than the whole file.
    /// </summary>
    int totalNodes;
    int totalNodeLoaded;

    public static DataManager GetInstance()
    {
        if(mInstance == null)
        {
            mInstance = new DataManager();
        }
        return mInstance;
    }

    /// <summary>
    /// The outer key is the language code, and the inner keys are node id and node URL. A later
    /// occurrence of an id reuses the first node instead of creating another.
    /// </summary>
    Dictionary<string, Dictionary<string, DataNode>> mAllNodesById = new();
    Dictionary<string, Dictionary<string, DataNode>> mAllNodesByUrl = new();

    private DataManager()
    {
    }

    public IEnumerator Setup()
    {
        mAllNodesById = new Dictionary<string, Dictionary<string, DataNode>>();

        List<string> languages = ConfigurationManager.GetLanguages();

        yield return CoroutineObject.GetInstance().StartCoroutine(LoadLanguage("fr"));

        languages.Remove("fr");

        for (int i = 0; i < languages.Count; i++)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(LoadLanguage(languages[i]));
        }
    }

    IEnumerator LoadLanguage(string language = "fr")
    {
        LoadingManager.SetInfo("Chargements des langues (" + language + ")");
        var directory = Path.Combine(Application.streamingAssetsPath, "json-" + language);
        // Every file in the folder is loaded, in the order Directory.GetFiles returns them.
        foreach (var file in Directory.GetFiles(directory))
        {
            Debug.Log("Load : " + file);
            yield return CoroutineObject.GetInstance().StartCoroutine(LoadFile(file, language));
        }
    }

    IEnumerator LoadFile(string pPath, string pLanguage)
    {
        //LOAD JSON FILE =======================================================================
        LoadingManager.SetInfo("Chargement des fichiers (" + pLanguage + ")");
        string lJsonString = File.ReadAllText(pPath);

        //PARSE JSON FILE =======================================================================

        //Time
        Stopwatch lParsePerfTest = new Stopwatch();
        lParsePerfTest.Start();

        //Load
        JSONNode AppNode = JSON.Parse(lJsonString);

        //Time
        lParsePerfTest.Stop();

        //tree
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode[cMenuTag], pLanguage));
        // Each section has its own URL prefix. A top-level menu id 'a' gets URL '/a', while a
        // legend id 'a' gets '/legend/a'.
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode["legend"], pLanguage, "/legend"));
        yield return CoroutineObject.GetInstance().StartCoroutine(LoadAllInfos(AppNode["dynamic_screen"], pLanguage, "/dynamicScreen"));

    }

    IEnumerator LoadAllInfos(JSONNode pRoot, string pLanguage, string baseUrl = "")
    {
        // The per-language dictionaries are created on first use.
        if (!mAllNodesById.ContainsKey(pLanguage))
        {
            mAllNodesById.Add(pLanguage, new Dictionary<string, DataNode>());
        }

        if (!mAllNodesByUrl.ContainsKey(pLanguage))
        {
            mAllNodesByUrl.Add(pLanguage, new Dictionary<string, DataNode>());
        }

        totalNodes = 0;
        // Counts every node in the section before loading, so progress can be reported as a
        // fraction.
        for (int i = 0; i < pRoot.Count; i++)
        {
            CountDataChildren(pRoot[i]);
        }

        totalNodeLoaded = 0;
        for (int i = 0; i < pRoot.Count; i++)
        {
            // Yielding the nested enumerator makes Unity finish it before moving to the next
            // entry, which keeps siblings in order.
            yield return LoadData(pRoot[i], baseUrl, pLanguage);
        }
    }

    void CountDataChildren(JSONNode pData)
    {
        // Counts this node plus all descendants under 'menu' and 'fiches'.
        totalNodes++;

        JSONNode lMenuNode = pData[cMenuTag];

        if (lMenuNode != null)
        {
            for (int i = 0; i < lMenuNode.Count; i++)
            {
                CountDataChildren(lMenuNode[i]);
            }
        }

        JSONNode lFichesNode = pData[cEltsMenuTag];

        if (lFichesNode != null)
        {
            for (int i = 0; i < lFichesNode.Count; i++)
            {
                CountDataChildren(lFichesNode[i]);
            }
        }
    }

    IEnumerator LoadData(JSONNode pData, string pUrl, string pLanguage, DataNode pParent = null)
    {
        string lId = pData["id"];

        // For example, parent URL '/a' and id 'b' give '/a/b'.
        string lUrl = pUrl + "/" + lId;

        // Casting to float before dividing keeps the fraction, e.g. 3 of 12 loaded gives 0.25,
        // shown as 25%.
        float lCompletion = (float)totalNodeLoaded / totalNodes;
        LoadingManager.SetSecondCompletion(lCompletion);

        string lName = (pData["name"] != null) ? "\n" + (string)pData["name"] : "";

        LoadingManager.SetInfo("Chargement des données(" + lCompletion.ToString("0%") + ")" + lName + " ");

        // Copies a node already loaded in this language before handling this one. An unknown
        // 'copy_id' is ignored.
        if (pData["copy_id"] != null)
        {
            DataNode lCopy = GetNode(pData["copy_id"], pLanguage);
            if (lCopy != null)
            {
                yield return DuplicateData(lCopy, pUrl, pLanguage, pParent);
            }
        }

        // The first occurrence of an id creates the node. Its children load before the node enters
        // either index.
        if (!mAllNodesById[pLanguage].ContainsKey(lId))
        {
            DataNode lDataNode = new DataNode(lId, lUrl, pData, pData["name"]);

            lDataNode.MapObject = MapObject.CreateMapObject(lDataNode.Behaviour.WorldNode, lDataNode, lDataNode.Behaviour.WorldStyle);

            JSONNode lMenuNode = pData[cMenuTag];

            if (lMenuNode != null)
            {
                for (int i = 0; i < lMenuNode.Count; i++)
                {
                    yield return LoadData(lMenuNode[i], lUrl, pLanguage, lDataNode);
                }
            }

            JSONNode lFichesNode = pData[cEltsMenuTag];

            if (lFichesNode == null)
            {
                lFichesNode = pData["fiche"];
            }

            if (lFichesNode != null)
            {
                for (int i = 0; i < lFichesNode.Count; i++)
                {
                    yield return LoadData(lFichesNode[i], lUrl, pLanguage, lDataNode);
                }
            }

            // Dictionary.Add throws on a key already present, so URLs must also be unique per
            // language.
            mAllNodesByUrl[pLanguage].Add(lDataNode.Url, lDataNode);
            mAllNodesById[pLanguage].Add(lDataNode.Id, lDataNode);

            if (pParent != null && !pParent.Children.Contains(lDataNode))
            {
                pParent.AddChild(lDataNode);
            }
        }
        else
        {
            // A repeated id reuses the existing node. New children are merged under it, and it is
            // linked to this parent as well, so one node can have several parents.
            DataNode lDataNode = mAllNodesById[pLanguage][lId];

            JSONNode lMenuNode = pData[cMenuTag];
            if (lMenuNode != null)
            {
                for (int i = 0; i < lMenuNode.Count; i++)
                {
                    yield return LoadData(lMenuNode[i], lUrl, pLanguage, lDataNode);
                }
            }

            JSONNode lFichesNode = pData[cEltsMenuTag];

            if (lFichesNode == null)
            {
                lFichesNode = pData["fiche"];
            }

            if (lFichesNode != null)
            {
                for (int i = 0; i < lFichesNode.Count; i++)
                {
                    yield return LoadData(lFichesNode[i], lUrl, pLanguage, lDataNode);
                }
            }

            if (pParent != null && !pParent.Children.Contains(lDataNode))
            {
                pParent.AddChild(lDataNode);
            }
        }

        // Incremented once per visit, repeated ids included.
        totalNodeLoaded++;
    }

    IEnumerator DuplicateData(DataNode pNodeToCopy, string pUrl, string pLanguage, DataNode pParent = null)
    {
        // A copy takes the source id plus '_'. Copying 'x' gives 'x_', and its child 'c' becomes
        // 'c_' at URL prefix plus '/x_/c_'.
        string lNewId = pNodeToCopy.Id + "_";
        pUrl += "/"+ lNewId;
        if (mAllNodesById[pLanguage].ContainsKey(lNewId))
        {
            // A node copied before keeps its copy, as a node met twice keeps its DataNode
            DataNode lKnownNode = mAllNodesById[pLanguage][lNewId];
            if (pParent != null && !pParent.Children.Contains(lKnownNode))
            {
                pParent.AddChild(lKnownNode);
            }
            yield break;
        }
        // The copy shares the source's JSON node and name.
        DataNode lNode = new DataNode(lNewId, pUrl, pNodeToCopy.JSONNode, pNodeToCopy.Name);
        lNode.MapObject = MapObject.CreateMapObject(lNode.Behaviour.WorldNode, lNode, lNode.Behaviour.WorldStyle);

        // Children are copied recursively before the copy is linked and indexed.
        for(int i = 0; i < pNodeToCopy.Children.Count; i++)
        {
            yield return DuplicateData(pNodeToCopy.Children[i], pUrl, pLanguage, lNode);
        }

        if (pParent != null && !pParent.Children.Contains(lNode))
        {
            pParent.AddChild(lNode);
        }

        mAllNodesByUrl[pLanguage].Add(lNode.Url, lNode);
        mAllNodesById[pLanguage].Add(lNode.Id, lNode);
    }

    public List<DataNode> GetAllNode()
    {
        List<DataNode> lNodes = new();

        // Only languages still listed in the configuration are included, so French nodes are left
        // out when 'fr' is not in that list.
        List<string> languages = ConfigurationManager.GetLanguages();

        for (int i = 0; i < languages.Count; i++)
        {
            if (mAllNodesById.ContainsKey(languages[i]))
            {
                lNodes.AddRange(mAllNodesById[languages[i]].Values);
            }
        }

        return lNodes;
    }

    public DataNode GetNode(string pInfo)
    {
        return GetNode(pInfo, LanguageManager.CurrentLanguage);
    }

    public DataNode GetNode(string pInfo, string pLanguage)
    {
        if (mAllNodesById == null || !mAllNodesById.ContainsKey(pLanguage) || mAllNodesById[pLanguage] == null)
        {
            return null;
        }

        // A single trailing slash is dropped, so '/a/b/' finds '/a/b'.
        if (pInfo.EndsWith("/"))
        {
            pInfo = pInfo.Substring(0, pInfo.Length - 1);
        }

        // Ids are tried before URLs, so a string matching both returns the id match.
        if (mAllNodesById[pLanguage].ContainsKey(pInfo))
        {
            return mAllNodesById[pLanguage][pInfo];
        }

        if (mAllNodesByUrl[pLanguage].ContainsKey(pInfo))
        {
            return mAllNodesByUrl[pLanguage][pInfo];
        }

        return null;
    }

    public List<DataNode> GetNodeAndChildren(string pURL)
    {
        List<DataNode> lNodes = new();

        DataNode lNode = GetNode(pURL);

        if (lNode != null)
        {
            // Explores breadth-first, listing the node first and then each level of descendants.
            // There is no visited set, so a node shared by several parents appears once per path
            // that reaches it.
            Queue<DataNode> lNodeToExplore = new();
            lNodeToExplore.Enqueue(lNode);


            while(lNodeToExplore.Count > 0)
            {
                DataNode lToExplore = lNodeToExplore.Dequeue();

                lNodes.Add(lToExplore);

                foreach(DataNode lNodeChild in lToExplore.Children)
                {
                    lNodeToExplore.Enqueue(lNodeChild);
                }
            }
        }

        return lNodes;
    }

    public Dictionary<string, DataNode> GetAllNodeByMapObjectType<T>() where T : MapObject
    {
        Dictionary<string, DataNode> lMapObjects = new();

        // Looks only at the current language, and the returned keys are node ids.
        if (mAllNodesById != null && mAllNodesById.ContainsKey(LanguageManager.CurrentLanguage))
        {
            foreach (KeyValuePair<string, DataNode> lKeyValue in mAllNodesById[LanguageManager.CurrentLanguage])
            {
                // The type test also matches subclasses of T and skips nodes whose MapObject is
                // null.
                if (lKeyValue.Value.MapObject is T)
                {
                    lMapObjects.Add(lKeyValue.Key, lKeyValue.Value);
                }
            }
        }

        return lMapObjects;
    }

    public void Reset()
    {
        // Empties both indexes, so lookups return nothing until Setup runs again.
        mAllNodesById.Clear();
        mAllNodesByUrl.Clear();
    }
}
