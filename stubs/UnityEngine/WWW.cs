// Stand-in for Unity (UnityEngine.WWW): a download that completes on a later frame of the player
// loop. An http(s) address is served from StandIns.Settings.ContentFolder/<host>/<path>; no folder
// set (no network) or no such file gives an error, as Unity does without network. file:// reads
// the local file. LoadFromCacheOrDownload keeps what it fetched in an in-memory cache (Caching).
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        internal readonly string url;
        internal readonly int version;
        internal readonly bool cached;
        internal long startFrame;
        internal bool done;
        internal float m_progress;
        internal string m_error;
        internal byte[] m_bytes;
        Texture2D m_texture;
        AssetBundle m_assetBundle;
        bool disposed;

        public WWW(string url) : this(url, false, 0)
        {
        }

        WWW(string url, bool cached, int version)
        {
            this.url = url;
            this.cached = cached;
            this.version = version;
            StandIns.Loop.StartDownload(this);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, true, version);
        }

        /// <summary>
        /// Progress jumps from 0 to 1 here; Unity reports values between during a download.
        /// </summary>
        public string error { get { return done ? m_error : null; } }

        public float progress { get { return m_progress; } }

        public byte[] bytes
        {
            get { return done && m_error == null && !disposed ? m_bytes : new byte[0]; }
        }

        public Texture2D texture
        {
            get
            {
                // Built once and kept, even if read before completion (an 8x8 then stays); Unity
                // allocates a new Texture2D on each read.
                if (m_texture == null)
                {
                    m_texture = Texture2D.FromImageBytes(done && m_error == null ? m_bytes : null);
                }
                return m_texture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_assetBundle == null && done && m_error == null && !disposed)
                {
                    m_assetBundle = new AssetBundle(Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url));
                }
                return m_assetBundle;
            }
        }

        public void Dispose()
        {
            // Only sets a flag: unlike Unity, which stops the download, it still completes, and
            // texture still gives its image.
            disposed = true;
        }

        /// <summary>Reads what the address names; sets the bytes or the error.</summary>
        internal void Complete()
        {
            done = true;
            m_progress = 1f;
            byte[] hit;
            if (cached && Caching.TryGet(url, version, out hit))
            {
                m_bytes = hit;
                return;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                m_error = "Malformed URL: " + url;
                return;
            }
            string file;
            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                if (string.IsNullOrEmpty(StandIns.Settings.ContentFolder))
                {
                    m_error = "Could not resolve host: " + uri.Host;
                    return;
                }
                file = Path.Combine(StandIns.Settings.ContentFolder, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            }
            else if (uri.IsFile)
            {
                file = uri.LocalPath;
            }
            else
            {
                m_error = "Unsupported URL: " + url;
                return;
            }
            if (!File.Exists(file))
            {
                m_error = "404 Not Found";
                return;
            }
            m_bytes = File.ReadAllBytes(file);
            if (cached)
            {
                Caching.Put(url, version, m_bytes);
            }
        }
    }
}
