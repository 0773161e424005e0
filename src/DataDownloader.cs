/*
 * Downloads the per-language JSON data files into StreamingAssets folders named "json-" plus the
 * language code, running each step as a Unity coroutine through CoroutineObject, one after
 * another. Setup handles French first and then the other configured languages. For each language,
 * DownloadLanguage fetches the configured URLs through DownloadFiles, which writes each successful
 * response to a file prefixed with the current date stamp. Afterwards, files without that prefix
 * are deleted, but only if the static noError flag, shared by both methods and reset per language,
 * stayed true.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class DataDownloader
{
    /// <summary>
    /// When set before Setup runs, no download or cleanup happens.
    /// </summary>
    public static bool ignoreDownload = false;
    /// <summary>
    /// Cleared by any failed request and by the demo-machine shortcut, and it gates deletion of
    /// older files.
    /// </summary>
    private static bool noError = true;

    public static IEnumerator Setup()
    {
        if (ignoreDownload)
        {
            yield break;
        }

        List<string> languages = ConfigurationManager.GetLanguages();

        yield return CoroutineObject.GetInstance().StartCoroutine(DownloadLanguage("fr"));

        // Removes French so it is not downloaded twice.
        languages.Remove("fr");

        for (int i = 0; i < languages.Count; i++)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(DownloadLanguage(languages[i]));
        }
    }

    static IEnumerator DownloadLanguage(string language = "fr")
    {
        LoadingManager.SetInfo("Chargements des langues (" + language + ")");
        string jsonDirPath = Path.Combine(Application.streamingAssetsPath, "json-" + language);
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(jsonDirPath);

        List<string> urls = ConfigurationManager.GetDataUrl(language);
        if (urls.Count == 0)
        {
            yield break;
        }
        yield return null;

        noError = true;
        // On a demo machine that already has files, downloading is skipped and noError is cleared,
        // so the existing files survive the cleanup below.
        if (ConfigurationManager.IsDemoMachine() && Directory.GetFiles(jsonDirPath).Length > 0)
        {
            noError = false;
        }
        else
        {
            // DOWNLOAD ALL FILES FOR THIS LANGUAGE
            yield return CoroutineObject.GetInstance().StartCoroutine(DownloadFiles(jsonDirPath, urls));
        }

        // DELETE OLDER FILE FOR THIS LANGUAGE
        List<string> filesToDelete = new();
        // Files whose names start with the current yyyyMMdd stamp, the prefix DownloadFiles
        // writes, are kept. A file stamped with an earlier day is deleted only if this language's
        // run had no error.
        string date = System.DateTime.Now.ToString("yyyyMMdd");
        foreach (string file in Directory.GetFiles(jsonDirPath))
        {
            if (!Path.GetFileName(file).StartsWith(date) && noError)
            {
                filesToDelete.Add(file);
            }
        }
        for (int i = 0; i < filesToDelete.Count; i++)
        {
            File.Delete(filesToDelete[i]);
        }
    }

    static IEnumerator DownloadFiles(string dirTarget, List<string> urls)
    {
        LoadingManager.isDownloading = true;
        // Requests time out after 60 seconds. On a first start with an empty folder the limit is
        // int.MaxValue seconds, so an initial download is not cut off.
        int lTimeout = 60;
        if (Directory.GetFiles(dirTarget).Length == 0)
        {
            //First start no file in the dirTarget
            lTimeout = int.MaxValue;
        }

        for (int i = 0; i < urls.Count; i++)
        {
            // Strips double quotes from each URL in place, which changes the caller's list.
            urls[i] = urls[i].Replace("\"", string.Empty);

            float lStartTime = Time.time;

            LoadingManager.SetInfo("Téléchargements des données (00%)");
            yield return null;

            UnityWebRequest lWWW = UnityWebRequest.Get(urls[i]);
            lWWW.timeout = lTimeout;
            UnityWebRequestAsyncOperation waiter = lWWW.SendWebRequest();

            while (!waiter.isDone)
            {
                LoadingManager.SetInfo("Téléchargements des données (" + waiter.progress.ToString("00%") + ")");
                yield return null;
            }

            // Combined with &=, so one failed URL keeps noError false for the rest of this
            // language.
            noError &= !lWWW.isHttpError && !lWWW.isNetworkError;

            string date = System.DateTime.Now.ToString("yyyyMMdd");
            // Files are numbered by URL index, so a second run on the same day overwrites the same
            // files.
            string filename = date + "_data_" + i + ".json";

            if (!lWWW.isHttpError && !lWWW.isNetworkError)
            {
                LoadingManager.SetInfo("Ecritures des fichiers");
                yield return null;

                Stopwatch lTimer = new Stopwatch();
                lTimer.Start();
                File.WriteAllText(Path.Combine(dirTarget, filename), lWWW.downloadHandler.text);
                lTimer.Stop();
                Debug.Log("Ecritures des fichiers : " + lTimer.ElapsedMilliseconds + "ms");

                yield return null;
            }
            else
            {
                Debug.LogError("erreur lors du chargement du fichier de données " + urls[i] + " : " + lWWW.error);
            }
        }

        LoadingManager.isDownloading = false;
    }
}
