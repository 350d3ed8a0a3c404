// Stand-in for the DalviTra editor's HTTP helpers: JSON requests to the poem content server named by
// the setting DALVITRA_API, and downloads into the presentation folder. Callbacks come on the caller's
// SynchronizationContext (WebClient's async events capture it), on a pool thread when there is none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using DalviTraTools.HTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalviTraTools.HTTP
{
    /// <summary>The server's answer: {"code":0,"msg":"","data":…,"paginator":{…}}.</summary>
    public class HttpResponse
    {
        public int code;
        public string msg;
        public JToken data;
        public JObject paginator;

        public T GetData<T>() => data.ToObject<T>();

        public List<T> GetListData<T>() => data.ToObject<List<T>>();
    }
}

namespace DalviTra
{
    public class HttpParam
    {
        public readonly string path;
        public readonly object body;

        private HttpParam(string path, object body)
        {
            this.path = path;
            this.body = body;
        }

        public static HttpParam GetPoemFilters() => new HttpParam("poem/filters", new { });

        public static HttpParam GetAuthorPageListByDynastyId(int dynastyId, int page) =>
            new HttpParam("poem/authors", new { dynasty_id = dynastyId, page });

        public static HttpParam GetPoemPageList(string keyword, int dynastyId, int authorId, int page) =>
            new HttpParam("poem/list", new { keyword, dynasty_id = dynastyId, author_id = authorId, page });

        public static HttpParam GetPoemDetail(int id) => new HttpParam("poem/detail", new { id });

        public static HttpParam GetPoemBackGroundPictureTypeList() => new HttpParam("poem/background/types", new { });

        public static HttpParam GetPoemBackGroundPictureList(int type) => new HttpParam("poem/background/pictures", new { type });
    }

    public static class HttpHelper
    {
        /// <summary>The editor keeps this from its connection watch; the stand-in takes the network as reachable.</summary>
        public static bool IfNetworkReachable { get; set; } = true;

        /// <summary>The server's address: the setting DALVITRA_API, ending in "/".</summary>
        public static string ServerAddress =>
            (Environment.GetEnvironmentVariable("DALVITRA_API") ?? "http://127.0.0.1:5080/").TrimEnd('/') + "/";

        /// <summary>POSTs the parameter's JSON body; a failed request or a code other than 0 goes to the error callback.
        /// The two flags are the editor's own tip and loading choices, which the stand-in does not show.</summary>
        public static void Post(HttpParam param, Action<string, HttpResponse> success, Action<string> error, bool showTip, bool silent = false)
        {
            var client = new WebClient { Encoding = Encoding.UTF8 };
            client.Headers[HttpRequestHeader.ContentType] = "application/json";
            client.UploadStringCompleted += (s, e) =>
            {
                client.Dispose();
                HttpResponse response = null;
                try
                {
                    if (e.Error == null) response = JsonConvert.DeserializeObject<HttpResponse>(e.Result);
                }
                catch (JsonException)
                {
                }
                if (response != null && response.code == 0) success(e.Result, response);
                else error(e.Error?.Message ?? response?.msg ?? "无法解析的应答");
            };
            client.UploadStringAsync(new Uri(ServerAddress + param.path), JsonConvert.SerializeObject(param.body));
        }
    }

    public static class HttpDownloadHelper
    {
        /// <summary>Saves the url's file into the presentation folder under a new name; an empty url or a failure calls back (null, false).</summary>
        public static void DownloadFileToPresentation(string url, Action<string, bool> callback, Action<double> progress = null, string extension = null)
        {
            if (string.IsNullOrEmpty(url))
            {
                callback(null, false);
                return;
            }
            var fileName = FileManager.NewPresentationFileName(extension != null ? "." + extension : Path.GetExtension(new Uri(url).AbsolutePath));
            var path = FileManager.GetPresentationPath(fileName);
            var client = new WebClient();
            if (progress != null)
            {
                client.DownloadProgressChanged += (s, e) => progress(e.TotalBytesToReceive > 0 ? (double)e.BytesReceived / e.TotalBytesToReceive : 0);
            }
            client.DownloadFileCompleted += (s, e) =>
            {
                client.Dispose();
                var ok = e.Error == null && !e.Cancelled;
                if (!ok) File.Delete(path);
                callback(ok ? fileName : null, ok);
            };
            client.DownloadFileAsync(new Uri(url), path);
        }
    }
}
