// Stand-in for the Unity engine (UnityEngine): WWW, which fetches http:// by a real GET and reads
// file:// and jar:file://<zip>!/<entry> (an Android package's entry), and AssetBundle, which here is
// a zip whose entries are its assets.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW
    {
        private static HttpClient s_Client = new HttpClient();
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;

        public WWW(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                ThreadPool.QueueUserWorkItem(delegate { Fetch(url); });
            }
            else
            {
                // Files and package entries are read at once, so isDone is already true after
                // construction; Unity loads them across frames.
                Read(url);
            }
        }

        private void Fetch(string url)
        {
            try
            {
                HttpResponseMessage response = s_Client.GetAsync(url).Result;
                m_Bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = (e.InnerException ?? e).Message;
            }
            m_Done = true;
        }

        private void Read(string url)
        {
            try
            {
                string path = url.StartsWith("jar:file://") ? url.Substring("jar:file://".Length) : url.StartsWith("file://") ? url.Substring("file://".Length) : url;
                int entry = path.IndexOf("!/");
                if (entry < 0)
                {
                    m_Bytes = File.ReadAllBytes(path);
                }
                else
                {
                    using (ZipArchive zip = ZipFile.OpenRead(path.Substring(0, entry)))
                    {
                        m_Bytes = AssetBundle.ReadEntry(zip, path.Substring(entry + 2));
                        if (m_Bytes == null)
                        {
                            throw new FileNotFoundException("no entry " + path);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_Bytes = new byte[0];
                m_Error = e.Message;
            }
            m_Done = true;
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        public string error
        {
            get { return m_Error; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                try
                {
                    return new AssetBundle(new ZipArchive(new MemoryStream(m_Bytes)));
                }
                catch (InvalidDataException)
                {
                    Debug.LogError("not an asset bundle");
                    return null;
                }
            }
        }
    }

    public class AssetBundle : Object
    {
        private ZipArchive m_Zip;

        internal AssetBundle(ZipArchive zip)
        {
            m_Zip = zip;
        }

        internal static byte[] ReadEntry(ZipArchive zip, string name)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null)
            {
                return null;
            }
            using (Stream stream = entry.Open())
            {
                MemoryStream copy = new MemoryStream();
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        /// <summary>
        /// An entry comes back as a TextAsset: a zip holds no prefab, so what isn't there is null.
        /// </summary>
        public Object LoadAsset(string name)
        {
            byte[] bytes = ReadEntry(m_Zip, name);
            return bytes == null ? null : new TextAsset(bytes);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored and only the zip is closed; Unity with true also destroys
            // the objects already loaded from the bundle.
            m_Zip.Dispose();
        }
    }
}
