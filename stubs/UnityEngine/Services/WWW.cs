// Stand-in for UnityEngine.WWW, WWWForm and Caching: real HTTP through HttpClient on a background task; a bundle from
// LoadFromCacheOrDownload is kept by name and version under the data folder and prints `bundle NAME.VERSION: ...`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Hashing;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool done;
        byte[] body = new byte[0];
        string err;
        Dictionary<string, string> headersIn = new Dictionary<string, string>();
        Texture2D tex;
        AssetBundle bundle;
        readonly string bundleCacheFile;
        readonly uint bundleCrc;

        public WWW(string url) : this(url, null, null, null, 0) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null, 0) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null, 0) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile, uint crc)
        {
            this.url = url;
            bundleCacheFile = cacheFile;
            bundleCrc = crc;
            if (cacheFile != null && File.Exists(cacheFile))
            {
                Debug.Log("bundle " + Path.GetFileName(cacheFile) + ": from cache");
                body = File.ReadAllBytes(cacheFile);
                done = true;
                return;
            }
            Task.Run(() => Fetch(postData, headers));
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var local = LocalPath(url);
                if (local != null)
                {
                    if (File.Exists(local)) body = File.ReadAllBytes(local);
                    else err = "Couldn't open file " + local;
                    done = true;
                    return;
                }
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                    {
                        bool isContent = h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase);
                        if (isContent && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        else if (!isContent) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var hs = new Dictionary<string, string>();
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    hs["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    headersIn = hs;
                    body = bytes;
                    uint crc = Crc32.HashToUInt32(bytes);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    // As Unity: data whose CRC differs from the one asked for is neither loaded nor cached.
                    else if (bundleCrc != 0 && crc != bundleCrc) err = "CRC Mismatch. Provided " + bundleCrc + ", calculated " + crc + " from data. Will not load AssetBundle '" + url + "'";
                    else if (bundleCacheFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(bundleCacheFile));
                        File.WriteAllBytes(bundleCacheFile, bytes);
                        Debug.Log("bundle " + Path.GetFileName(bundleCacheFile) + ": downloaded, " + bytes.Length + " bytes");
                    }
                }
            }
            catch (Exception e)
            {
                err = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            done = true;
        }

        /// file:// and jar:file:// URLs read the local file.
        static string LocalPath(string url)
        {
            var u = url.StartsWith("jar:") ? url.Substring(4) : url;
            if (!u.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return null;
            return "/" + Uri.UnescapeDataString(u.Substring(5)).TrimStart('/');
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Jumps from 0 to 1 when the request ends; Unity's WWW reports progress partway through a
        /// download.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public float uploadProgress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done ? body : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return headersIn; } }

        /// A texture whose size comes from the PNG header (a blank 1x1 when the data is not a PNG).
        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(1, 1) { name = url.Substring(url.LastIndexOf('/') + 1) };
                    // Only the size is taken and the pixels stay blank, where Unity decodes PNG
                    // and JPG data into the texture.
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        /// Ogg data that does not start with an Ogg page fails to load, as Unity's decoder does.
        public AudioClip GetAudioClipCompressed(bool threeD, AudioType audioType)
        {
            if (audioType == AudioType.OGGVORBIS && Encoding.ASCII.GetString(bytes, 0, Math.Min(4, bytes.Length)) != "OggS")
                return AudioClip.Failed(url.Substring(url.LastIndexOf('/') + 1));
            // Any data that passes the Ogg check gives the cached blank clip for that file name;
            // Unity decodes the audio into a playable clip.
            return (AudioClip)Resources.Placeholder(url.Substring(url.LastIndexOf('/') + 1), typeof(AudioClip));
        }

        public AssetBundle assetBundle
        {
            get
            {
                // The body is read as UTF-8 text for AssetBundle.FromText, not in Unity's binary
                // bundle format.
                if (bundle == null && done && err == null) bundle = AssetBundle.FromText(Encoding.UTF8.GetString(body), url);
                return bundle;
            }
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a download still running and frees its data.
        /// </summary>
        public void Dispose() { }

        /// Downloads a bundle once per (name, version) and keeps it under DataPath/cache/bundles; a crc other than 0 is
        /// checked against the downloaded data.
        public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, null, null, Caching.FileFor(url, version), crc); }

        /// application/x-www-form-urlencoded with upper-case hex: unreserved kept, space as '+'.
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s)
        {
            if (s == null) return null;
            var bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }
    }

    public static class Caching
    {
        static string Dir { get { return Path.Combine(EngineHost.DataPath, "cache", "bundles"); } }
        /// The bundle's file name without its extension and query, then the version: sound.3 for .../sound.unity3d.
        internal static string FileFor(string url, int version)
        {
            return Path.Combine(Dir, Path.GetFileNameWithoutExtension(url.Split('?')[0]) + "." + version);
        }

        public static bool ready { get { return true; } }
        /// <summary>
        /// Stored only; nothing here limits the cache folder by it, as Unity's cache does.
        /// </summary>
        public static long maximumAvailableDiskSpace { get; set; } = 4L << 30;
        public static long spaceOccupied { get { return Directory.Exists(Dir) ? Directory.GetFiles(Dir).Sum(f => new FileInfo(f).Length) : 0; } }
        public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
        public static bool CleanCache()
        {
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
            return true;
        }
    }
}
