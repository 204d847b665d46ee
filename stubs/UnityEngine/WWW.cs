// Stand-in for the Unity engine (UnityEngine): WWW, a real HTTP client (HttpClient; file:// URLs read the file).
// The request starts when the WWW is made; a coroutine that yields it resumes when it is done. Before each frame
// the engine waits for requests in flight, so that a run does not depend on how fast the network answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly List<WWW> s_Pending = new List<WWW>();
        private readonly Task m_Task;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            lock (s_Pending) s_Pending.Add(this);
            m_Task = Task.Run(() => Fetch(postData, headers));
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Task.IsCompleted; } }
        public string error { get { m_Task.Wait(); return m_Error; } }
        public byte[] bytes { get { m_Task.Wait(); return m_Bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public float progress { get { return isDone ? 1f : 0f; } }

        /// <summary>Asset bundles hold nothing here (see AssetBundle); the download itself is real.</summary>
        public AssetBundle assetBundle { get { m_Task.Wait(); return new AssetBundle(); } }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        private async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    m_Bytes = File.ReadAllBytes(url.Substring("file://".Length));
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
                {
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                    {
                        m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e.InnerException ?? e;
                m_Error = inner is IOException || inner is FileNotFoundException ? "Couldn't open file " + url : "Failed to connect to " + url + ": " + inner.Message;
            }
            finally
            {
                lock (s_Pending) s_Pending.Remove(this);
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

        public void Dispose() { }

        /// <summary>Waits for the requests in flight (the engine calls this before each frame).</summary>
        internal static void WaitForPending()
        {
            Task[] tasks;
            lock (s_Pending) tasks = s_Pending.Select(w => w.m_Task).ToArray();
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(60));
        }
    }
}
