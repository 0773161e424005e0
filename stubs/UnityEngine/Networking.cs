// Stand-in for the Unity engine's web requests: the real HTTP request is made, and is over when
// SendWebRequest returns.
using System;
using System.IO;
using System.Net;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity's UnityWebRequest, this class is not IDisposable, so it cannot go in a using
    /// block.
    /// </summary>
    public class UnityWebRequest
    {
        private readonly string mUrl;

        private UnityWebRequest(string pUrl)
        {
            mUrl = pUrl;
        }

        public static UnityWebRequest Get(string pUrl)
        {
            return new UnityWebRequest(pUrl);
        }

        // In seconds, int.MaxValue for none
        public int timeout { get; set; }
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                HttpWebRequest lRequest = (HttpWebRequest)WebRequest.Create(mUrl);
                lRequest.Timeout = (timeout > 0 && timeout <= int.MaxValue / 1000) ? timeout * 1000 : System.Threading.Timeout.Infinite;
                using (HttpWebResponse lResponse = (HttpWebResponse)lRequest.GetResponse())
                    Read(lResponse);
            }
            catch (WebException e) when (e.Response is HttpWebResponse lResponse)
            {
                isHttpError = true;
                error = "HTTP/1.1 " + (int)lResponse.StatusCode + " " + lResponse.StatusDescription;
                Read(lResponse);
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        private void Read(HttpWebResponse pResponse)
        {
            using (StreamReader lReader = new StreamReader(pResponse.GetResponseStream()))
                downloadHandler.text = lReader.ReadToEnd();
        }
    }

    public class UnityWebRequestAsyncOperation
    {
        public bool isDone
        {
            get { return true; }
        }

        /// <summary>
        /// This is fixed at 1, whereas Unity's progress grows from 0 while the request runs.
        /// </summary>
        public float progress
        {
            get { return 1f; }
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
