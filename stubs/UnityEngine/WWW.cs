// Stand-in for UnityEngine.WWW: a real HTTP GET/POST (or file:// read) that is done on the next frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly TimeSpan MaxWait = TimeSpan.FromSeconds(30);
        private static readonly HttpClient client = new HttpClient { Timeout = MaxWait };
        private static readonly List<WWW> pending = new List<WWW>();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<Result> request;
        private bool done;
        private string failure;
        private byte[] body;
        private Texture2D texture;
        private AssetBundle bundle;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            request = Start(MapHost(url ?? string.Empty), form, cancel.Token);
            pending.Add(this);
        }

        /// <summary>
        /// In this stub version is ignored and nothing is cached, unlike Unity, which keeps
        /// downloads in its cache keyed by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            // Only 0 or 1 here, unlike Unity, whose progress rises through fractions during the
            // download.
            get { return done ? 1f : 0f; }
        }

        public string error
        {
            get { return failure; }
        }

        public byte[] bytes
        {
            get { return body ?? Array.Empty<byte>(); }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }

        public Texture2D textureNonReadable
        {
            get
            {
                int width;
                int height;
                // This stub reads only width and height from body, even before the request is
                // done, and gives a texture with no pixels, unlike Unity, which decodes the image.
                if (texture == null && ImageConversion.TryReadSize(body, out width, out height))
                {
                    texture = new Texture2D(width, height, TextureFormat.RGB24, false);
                }
                return texture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                // A matching signature yields an empty AssetBundle here, unlike Unity, which loads
                // the bundle's contents.
                if (bundle == null && done && failure == null && IsAssetBundle(body))
                {
                    bundle = new AssetBundle();
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            pending.Remove(this);
            cancel.Cancel();
        }

        internal static void FinishPending()
        {
            if (pending.Count == 0)
            {
                return;
            }
            WWW[] started = pending.ToArray();
            pending.Clear();
            Stopwatch clock = Stopwatch.StartNew();
            foreach (WWW www in started)
            {
                // Each request blocks while it waits on what is left of one 30-second budget
                // shared by the whole batch, and isDone turns true only here, whereas Unity's WWW
                // never blocks.
                www.Finish(MaxWait - clock.Elapsed);
            }
        }

        internal static void ResetPending()
        {
            foreach (WWW www in pending)
            {
                www.cancel.Cancel();
            }
            pending.Clear();
        }

        private void Finish(TimeSpan timeLeft)
        {
            bool finished = false;
            try
            {
                finished = timeLeft > TimeSpan.Zero && request.Wait(timeLeft);
            }
            catch (AggregateException)
            {
            }
            if (finished)
            {
                body = request.Result.Body;
                failure = request.Result.Error;
            }
            else
            {
                cancel.Cancel();
                failure = "Request timeout";
            }
            done = true;
        }

        private static Task<Result> Start(string url, WWWForm form, CancellationToken token)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult(ReadFile(Uri.UnescapeDataString(url.Substring("file://".Length))));
            }
            bool web = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            if (!web)
            {
                return Task.FromResult(new Result(null, "Unsupported URL: " + url));
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return Task.FromResult(new Result(null, "Cannot resolve destination host (no internet connection)"));
            }
            HttpRequestMessage message = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null)
            {
                message.Content = form.CreateContent();
            }
            return Send(message, token);
        }

        private static async Task<Result> Send(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (HttpResponseMessage response = await client.SendAsync(message, token).ConfigureAwait(false))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    int status = (int)response.StatusCode;
                    return new Result(data, status >= 400 ? status + " " + response.ReasonPhrase : null);
                }
            }
            catch (Exception e)
            {
                return new Result(null, e.Message);
            }
        }

        private static Result ReadFile(string path)
        {
            try
            {
                return new Result(File.ReadAllBytes(path), null);
            }
            catch (Exception e)
            {
                return new Result(null, e.Message);
            }
        }

        // WWW_HOST_MAP="https://cdn.example=http://127.0.0.1:8090;..." rewrites the start of a URL (longest match wins).
        private static string MapHost(string url)
        {
            string map = Environment.GetEnvironmentVariable("WWW_HOST_MAP");
            if (string.IsNullOrEmpty(map))
            {
                return url;
            }
            string from = null;
            string to = null;
            foreach (string entry in map.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = entry.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                string prefix = entry.Substring(0, separator).Trim();
                if (url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && (from == null || prefix.Length > from.Length))
                {
                    from = prefix;
                    to = entry.Substring(separator + 1).Trim();
                }
            }
            return from == null ? url : to + url.Substring(from.Length);
        }

        private static bool IsAssetBundle(byte[] data)
        {
            if (data == null || data.Length < 8)
            {
                return false;
            }
            string signature = Encoding.ASCII.GetString(data, 0, 8);
            return signature.StartsWith("UnityFS") || signature.StartsWith("UnityWeb") || signature.StartsWith("UnityRaw");
        }

        private class Result
        {
            public readonly byte[] Body;
            public readonly string Error;

            public Result(byte[] body, string error)
            {
                Body = body;
                Error = error;
            }
        }
    }
}
