// Stand-in for Unity's WWW: reads file:// and plain paths from disk (a folder is an asset bundle), and does real HTTP(S) in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient();
        private readonly object mLock = new object();
        private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        private bool mDone;
        private string mError;
        private byte[] mBytes = new byte[0];
        private string mFolder;
        private AssetBundle mBundle;

        public WWW(string url) : this(url, null)
        {
        }

        // With post data the request is a POST.
        public WWW(string url, byte[] postData)
        {
            string lower = url.ToLowerInvariant();
            if (lower.StartsWith("http://") || lower.StartsWith("https://"))
            {
                Task.Run(() => Fetch(url, postData));
                return;
            }
            string path = lower.StartsWith("file://") ? url.Substring(7) : url;
            if (Directory.Exists(path))
            {
                mFolder = Path.GetFullPath(path);
                mBytes = Encoding.UTF8.GetBytes(mFolder);
            }
            else if (File.Exists(path))
            {
                mBytes = File.ReadAllBytes(path);
            }
            else
            {
                mError = "Couldn't open file " + path;
            }
            mDone = true;
        }

        /// <summary>
        /// The version is ignored and nothing is cached: each call is a fresh load, unlike Unity,
        /// which keeps downloaded bundles in a cache keyed by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        private async Task Fetch(string url, byte[] postData)
        {
            string error = null;
            byte[] bytes = new byte[0];
            try
            {
                HttpResponseMessage response = postData == null
                    ? await sClient.GetAsync(url, mCancel.Token)
                    : await sClient.PostAsync(url, new ByteArrayContent(postData), mCancel.Token);
                bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            lock (mLock)
            {
                mBytes = bytes;
                mError = error;
                mDone = true;
            }
        }

        public bool isDone
        {
            get { lock (mLock) { return mDone; } }
        }

        /// <summary>
        /// Jumps from 0 straight to 1 when the load ends, unlike Unity, which reports fractional
        /// progress while a download runs.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { lock (mLock) { return mError; } }
        }

        public byte[] bytes
        {
            get { lock (mLock) { return mBytes; } }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        // The bundle read from a folder path, or from bytes that name a bundle folder.
        public AssetBundle assetBundle
        {
            get
            {
                if (mBundle == null && isDone && error == null)
                {
                    mBundle = mFolder != null ? new AssetBundle(mFolder) : AssetBundle.LoadFromMemory(bytes);
                }
                return mBundle;
            }
        }

        public void Dispose()
        {
            mCancel.Cancel();
        }
    }
}
