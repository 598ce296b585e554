// Part of the file service stand-in (see Program.cs): the shares, directories and files it keeps,
// and the answer to each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;

namespace FileService
{
    class Item
    {
        public Dictionary<string, string> Metadata = new Dictionary<string, string>();
        public string ETag;
        public DateTime LastModified;

        public void Touch()
        {
            LastModified = DateTime.UtcNow;
            ETag = $"\"0x{DateTime.UtcNow.Ticks:X}\"";
        }
    }

    class DirectoryItem : Item
    {
        public SortedDictionary<string, DirectoryItem> Directories = new SortedDictionary<string, DirectoryItem>(StringComparer.Ordinal);
        public SortedDictionary<string, FileItem> Files = new SortedDictionary<string, FileItem>(StringComparer.Ordinal);

        public long Size => Files.Values.Sum(f => (long)f.Content.Length) + Directories.Values.Sum(d => d.Size);
    }

    class ShareItem : DirectoryItem
    {
        public int Quota = 5120;
        public string Acl = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SignedIdentifiers />";
    }

    class FileItem : Item
    {
        public byte[] Content = new byte[0];
        /// <summary>Content-Type, Content-MD5 and the like, under their response header names.</summary>
        public Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Copy = new Dictionary<string, string>();
    }

    class ServiceException : Exception
    {
        public HttpStatusCode Status;
        public string Code;

        public ServiceException(HttpStatusCode status, string code) : base(code)
        {
            Status = status;
            Code = code;
        }
    }

    class FileServiceHandler
    {
        static readonly string[] ContentHeaders = { "Content-Type", "Content-Encoding", "Content-Language", "Cache-Control", "Content-Disposition", "Content-MD5" };

        readonly SortedDictionary<string, ShareItem> shares = new SortedDictionary<string, ShareItem>(StringComparer.Ordinal);
        readonly HttpClient copyClient = new HttpClient();

        /// <summary>
        /// Accepts any request without checking a SharedKey or SAS signature, whereas the Azure
        /// File service answers 403 to a request it cannot authenticate.
        /// </summary>
        public void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                var path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                var body = ReadBody(request);
                // A copy source is read before the store is locked, since it may be this server.
                var copySource = request.HttpMethod == "PUT" && request.Headers["x-ms-copy-source"] != null
                    ? copyClient.GetByteArrayAsync(request.Headers["x-ms-copy-source"]).Result : null;
                lock (shares)
                {
                    Dispatch(request, response, path, body, copySource);
                }
            }
            catch (Exception e)
            {
                var error = e as ServiceException ?? (e.InnerException as HttpRequestException != null
                    ? new ServiceException(HttpStatusCode.NotFound, "CannotVerifyCopySource")
                    : new ServiceException(HttpStatusCode.BadRequest, "InvalidInput"));
                response.Headers["x-ms-error-code"] = error.Code;
                Send(response, error.Status, Xml($"<Error><Code>{error.Code}</Code><Message>{Escape(e.Message)}</Message></Error>"));
            }
        }

        static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        void Dispatch(HttpListenerRequest request, HttpListenerResponse response, string[] path, byte[] body, byte[] copySource)
        {
            var restype = request.QueryString["restype"];
            var comp = request.QueryString["comp"];
            var method = request.HttpMethod == "HEAD" ? "GET" : request.HttpMethod;

            if (path.Length == 1 && comp == "list")
            {
                ListShares(request, response);
            }
            else if (path.Length == 2 && restype == "share")
            {
                ShareRequest(request, response, path[1], method, comp, body);
            }
            else if (restype == "directory")
            {
                DirectoryRequest(request, response, path, method, comp);
            }
            else if (path.Length >= 3)
            {
                FileRequest(request, response, path, method, comp, body, copySource);
            }
            else
            {
                throw new ServiceException(HttpStatusCode.BadRequest, "UnsupportedHttpVerb");
            }
        }

        #region Shares

        /// <summary>
        /// Ignores marker and maxresults and always ends with an empty NextMarker, so every
        /// matching share comes back in one page. The service pages at most 5000 shares at a time.
        /// </summary>
        void ListShares(HttpListenerRequest request, HttpListenerResponse response)
        {
            var prefix = request.QueryString["prefix"] ?? "";
            var withMetadata = (request.QueryString["include"] ?? "").Contains("metadata");
            var xml = new StringBuilder($"<EnumerationResults ServiceEndpoint=\"{Escape(Endpoint(request))}\"><Prefix>{Escape(prefix)}</Prefix><Shares>");
            foreach (var share in shares.Where(s => s.Key.StartsWith(prefix, StringComparison.Ordinal)))
            {
                xml.Append($"<Share><Name>{Escape(share.Key)}</Name><Properties><Last-Modified>{share.Value.LastModified:R}</Last-Modified>");
                xml.Append($"<Etag>{share.Value.ETag}</Etag><Quota>{share.Value.Quota}</Quota></Properties>");
                if (withMetadata)
                    xml.Append("<Metadata>" + string.Concat(share.Value.Metadata.Select(m => $"<{m.Key}>{Escape(m.Value)}</{m.Key}>")) + "</Metadata>");
                xml.Append("</Share>");
            }
            Send(response, HttpStatusCode.OK, Xml(xml + "</Shares><NextMarker /></EnumerationResults>"));
        }

        void ShareRequest(HttpListenerRequest request, HttpListenerResponse response, string name, string method, string comp, byte[] body)
        {
            shares.TryGetValue(name, out var share);
            if (method == "PUT" && comp == null)
            {
                if (share != null)
                    throw new ServiceException(HttpStatusCode.Conflict, "ShareAlreadyExists");
                share = shares[name] = new ShareItem();
                SetQuota(request, share);
                share.Metadata = ReadMetadata(request);
                share.Touch();
                SendItem(response, HttpStatusCode.Created, share);
                return;
            }
            if (share == null)
                throw new ServiceException(HttpStatusCode.NotFound, "ShareNotFound");

            switch (method + " " + comp)
            {
                case "GET ":
                    response.Headers["x-ms-share-quota"] = share.Quota.ToString();
                    WriteMetadata(response, share);
                    SendItem(response, HttpStatusCode.OK, share);
                    break;
                case "DELETE ":
                    // Removes the share at once, whereas the service only marks it for deletion
                    // for a while and answers 409 ShareBeingDeleted to a create with the same
                    // name.
                    shares.Remove(name);
                    Send(response, HttpStatusCode.Accepted);
                    break;
                case "PUT metadata":
                    share.Metadata = ReadMetadata(request);
                    share.Touch();
                    SendItem(response, HttpStatusCode.OK, share);
                    break;
                case "PUT properties":
                    SetQuota(request, share);
                    share.Touch();
                    SendItem(response, HttpStatusCode.OK, share);
                    break;
                case "GET stats":
                    var gigabytes = (share.Size + (1L << 30) - 1) >> 30;
                    Send(response, HttpStatusCode.OK, Xml($"<ShareStats><ShareUsage>{gigabytes}</ShareUsage></ShareStats>"));
                    break;
                case "GET acl":
                    response.Headers["ETag"] = share.ETag;
                    Send(response, HttpStatusCode.OK, Encoding.UTF8.GetBytes(share.Acl));
                    break;
                case "PUT acl":
                    // Stores the body as sent without parsing it, whereas the service rejects a
                    // malformed signed identifier list with 400.
                    share.Acl = Encoding.UTF8.GetString(body);
                    share.Touch();
                    SendItem(response, HttpStatusCode.OK, share);
                    break;
                default:
                    throw new ServiceException(HttpStatusCode.BadRequest, "UnsupportedQueryParameter");
            }
        }

        static void SetQuota(HttpListenerRequest request, ShareItem share)
        {
            if (request.Headers["x-ms-share-quota"] != null)
                share.Quota = int.Parse(request.Headers["x-ms-share-quota"]);
        }

        #endregion

        #region Directories

        ShareItem Share(string[] path)
        {
            if (!shares.TryGetValue(path[1], out var share))
                throw new ServiceException(HttpStatusCode.NotFound, "ShareNotFound");
            return share;
        }

        /// <summary>
        /// The directory that holds the last segment of the path (the share's root for a path of
        /// share and name).
        /// </summary>
        DirectoryItem Parent(string[] path)
        {
            DirectoryItem directory = Share(path);
            foreach (var name in path.Skip(2).Take(path.Length - 3))
            {
                if (!directory.Directories.TryGetValue(name, out var child))
                    throw new ServiceException(HttpStatusCode.NotFound, "ParentNotFound");
                directory = child;
            }
            return directory;
        }

        void DirectoryRequest(HttpListenerRequest request, HttpListenerResponse response, string[] path, string method, string comp)
        {
            if (path.Length < 3)
            {
                // The share's root directory.
                var root = Share(path);
                if (method == "GET" && comp == "list")
                    ListDirectory(request, response, path, root);
                else
                    SendItem(response, HttpStatusCode.OK, root);
                return;
            }

            var parent = Parent(path);
            var name = path[path.Length - 1];
            parent.Directories.TryGetValue(name, out var directory);
            if (method == "PUT" && comp == null)
            {
                if (directory != null || parent.Files.ContainsKey(name))
                    throw new ServiceException(HttpStatusCode.Conflict, "ResourceAlreadyExists");
                directory = parent.Directories[name] = new DirectoryItem { Metadata = ReadMetadata(request) };
                directory.Touch();
                SendItem(response, HttpStatusCode.Created, directory);
                return;
            }
            if (directory == null)
                throw new ServiceException(HttpStatusCode.NotFound, "ResourceNotFound");

            switch (method + " " + comp)
            {
                case "GET ":
                    WriteMetadata(response, directory);
                    SendItem(response, HttpStatusCode.OK, directory);
                    break;
                case "GET list":
                    ListDirectory(request, response, path, directory);
                    break;
                case "PUT metadata":
                    directory.Metadata = ReadMetadata(request);
                    directory.Touch();
                    SendItem(response, HttpStatusCode.OK, directory);
                    break;
                case "DELETE ":
                    if (directory.Files.Count > 0 || directory.Directories.Count > 0)
                        throw new ServiceException(HttpStatusCode.Conflict, "DirectoryNotEmpty");
                    parent.Directories.Remove(name);
                    Send(response, HttpStatusCode.Accepted);
                    break;
                default:
                    throw new ServiceException(HttpStatusCode.BadRequest, "UnsupportedQueryParameter");
            }
        }

        /// <summary>
        /// Directories and files together in name order, maxresults at a time; the marker is the
        /// name the next page starts with.
        /// </summary>
        void ListDirectory(HttpListenerRequest request, HttpListenerResponse response, string[] path, DirectoryItem directory)
        {
            var prefix = request.QueryString["prefix"] ?? "";
            var marker = request.QueryString["marker"] ?? "";
            var max = int.TryParse(request.QueryString["maxresults"], out var m) ? m : 5000;
            var names = directory.Directories.Keys.Concat(directory.Files.Keys)
                .Where(n => n.StartsWith(prefix, StringComparison.Ordinal) && string.CompareOrdinal(n, marker) >= 0)
                .OrderBy(n => n, StringComparer.Ordinal).ToList();

            var xml = new StringBuilder($"<EnumerationResults ServiceEndpoint=\"{Escape(Endpoint(request))}\" ShareName=\"{Escape(path[1])}\" DirectoryPath=\"{Escape(string.Join("/", path.Skip(2)))}\">");
            xml.Append($"<Marker>{Escape(marker)}</Marker><MaxResults>{max}</MaxResults><Entries>");
            foreach (var name in names.Take(max))
            {
                if (directory.Files.TryGetValue(name, out var file))
                    xml.Append($"<File><Name>{Escape(name)}</Name><Properties><Content-Length>{file.Content.Length}</Content-Length></Properties></File>");
                else
                    xml.Append($"<Directory><Name>{Escape(name)}</Name><Properties /></Directory>");
            }
            // An empty marker is written as an empty element, which the client reads as the end.
            xml.Append("</Entries>" + (names.Count > max ? $"<NextMarker>{Escape(names[max])}</NextMarker>" : "<NextMarker />") + "</EnumerationResults>");
            Send(response, HttpStatusCode.OK, Xml(xml.ToString()));
        }

        #endregion

        #region Files

        void FileRequest(HttpListenerRequest request, HttpListenerResponse response, string[] path, string method, string comp, byte[] body, byte[] copySource)
        {
            var parent = Parent(path);
            var name = path[path.Length - 1];
            parent.Files.TryGetValue(name, out var file);
            if (method == "PUT" && comp == null)
            {
                if (parent.Directories.ContainsKey(name))
                    throw new ServiceException(HttpStatusCode.Conflict, "ResourceAlreadyExists");
                file = parent.Files[name] = new FileItem { Metadata = ReadMetadata(request) };
                // The source is read in full before replying, and the copy always reports success.
                // The service copies in the background and can report the copy as pending.
                if (copySource != null)
                {
                    file.Content = copySource;
                    var id = Guid.NewGuid().ToString();
                    file.Copy["x-ms-copy-id"] = id;
                    file.Copy["x-ms-copy-source"] = request.Headers["x-ms-copy-source"];
                    file.Copy["x-ms-copy-status"] = "success";
                    file.Copy["x-ms-copy-progress"] = $"{copySource.Length}/{copySource.Length}";
                    file.Copy["x-ms-copy-completion-time"] = DateTime.UtcNow.ToString("R");
                    file.Touch();
                    response.Headers["x-ms-copy-id"] = id;
                    response.Headers["x-ms-copy-status"] = "success";
                    SendItem(response, HttpStatusCode.Accepted, file);
                    return;
                }
                // A missing x-ms-content-length gives an empty file here. The service requires
                // that header on Create File and answers 400 without it.
                file.Content = new byte[long.Parse(request.Headers["x-ms-content-length"] ?? "0")];
                SetProperties(request, file);
                file.Touch();
                SendItem(response, HttpStatusCode.Created, file);
                return;
            }
            if (file == null)
                throw new ServiceException(HttpStatusCode.NotFound, "ResourceNotFound");

            switch (method + " " + comp)
            {
                case "GET ":
                    SendFile(request, response, file);
                    break;
                case "PUT range":
                    var (start, end) = Range(request, file.Content.Length) ?? throw new ServiceException(HttpStatusCode.BadRequest, "InvalidRange");
                    if (end >= file.Content.Length)
                        throw new ServiceException(HttpStatusCode.RequestedRangeNotSatisfiable, "InvalidRange");
                    // Any x-ms-write value other than clear writes the body, and the body's length
                    // is not checked against the range. The service requires update or clear, and
                    // a Content-Length equal to the range size for update.
                    var data = request.Headers["x-ms-write"] == "clear" ? new byte[end - start + 1] : body;
                    Array.Copy(data, 0, file.Content, start, end - start + 1);
                    file.Touch();
                    SendItem(response, HttpStatusCode.Created, file);
                    break;
                case "GET rangelist":
                    // Reports the whole file as one range, whereas the service lists only ranges
                    // holding written data. Cleared or never-written spans therefore appear here
                    // as data.
                    var ranges = file.Content.Length == 0 ? "" : $"<Range><Start>0</Start><End>{file.Content.Length - 1}</End></Range>";
                    response.Headers["x-ms-content-length"] = file.Content.Length.ToString();
                    SendItem(response, HttpStatusCode.OK, file, Xml($"<Ranges>{ranges}</Ranges>"));
                    break;
                case "PUT metadata":
                    file.Metadata = ReadMetadata(request);
                    file.Touch();
                    SendItem(response, HttpStatusCode.OK, file);
                    break;
                case "PUT properties":
                    SetProperties(request, file);
                    file.Touch();
                    SendItem(response, HttpStatusCode.OK, file);
                    break;
                case "DELETE ":
                    parent.Files.Remove(name);
                    Send(response, HttpStatusCode.Accepted);
                    break;
                default:
                    throw new ServiceException(HttpStatusCode.BadRequest, "UnsupportedQueryParameter");
            }
        }

        /// <summary>
        /// The x-ms-content-* headers set the stored content properties; x-ms-content-length
        /// resizes the file.
        /// </summary>
        static void SetProperties(HttpListenerRequest request, FileItem file)
        {
            foreach (var header in ContentHeaders)
            {
                var value = request.Headers["x-ms-" + header];
                if (value != null)
                    file.Properties[header] = value;
            }
            if (request.HttpMethod == "PUT" && request.QueryString["comp"] == "properties" && request.Headers["x-ms-content-length"] != null)
            {
                var content = file.Content;
                Array.Resize(ref content, int.Parse(request.Headers["x-ms-content-length"]));
                file.Content = content;
            }
        }

        void SendFile(HttpListenerRequest request, HttpListenerResponse response, FileItem file)
        {
            foreach (var property in file.Properties.Where(p => p.Key != "Content-Type"))
                response.Headers[property.Key] = property.Value;
            foreach (var copy in file.Copy)
                response.Headers[copy.Key] = copy.Value;
            response.ContentType = file.Properties.TryGetValue("Content-Type", out var type) ? type : "application/octet-stream";
            response.Headers["x-ms-type"] = "File";
            response.Headers["Accept-Ranges"] = "bytes";
            WriteMetadata(response, file);

            var range = Range(request, file.Content.Length);
            if (range == null || file.Content.Length == 0)
            {
                SendItem(response, HttpStatusCode.OK, file, file.Content);
                return;
            }
            var (start, end) = range.Value;
            end = Math.Min(end, file.Content.Length - 1);
            response.Headers["Content-Range"] = $"bytes {start}-{end}/{file.Content.Length}";
            response.Headers.Remove("Content-MD5");
            SendItem(response, HttpStatusCode.PartialContent, file, file.Content.Skip((int)start).Take((int)(end - start + 1)).ToArray());
        }

        static (long, long)? Range(HttpListenerRequest request, long length)
        {
            var header = request.Headers["x-ms-range"] ?? request.Headers["Range"];
            if (header == null || !header.StartsWith("bytes="))
                return null;
            var parts = header.Substring(6).Split('-');
            return (long.Parse(parts[0]), parts[1] == "" ? length - 1 : long.Parse(parts[1]));
        }

        #endregion

        #region Answers

        static string Endpoint(HttpListenerRequest request)
        {
            return $"http://{request.Url.Authority}/{request.Url.AbsolutePath.Trim('/').Split('/')[0]}/";
        }

        static Dictionary<string, string> ReadMetadata(HttpListenerRequest request)
        {
            return request.Headers.AllKeys.Where(k => k.StartsWith("x-ms-meta-", StringComparison.OrdinalIgnoreCase))
                .ToDictionary(k => k.Substring(10), k => request.Headers[k]);
        }

        static void WriteMetadata(HttpListenerResponse response, Item item)
        {
            foreach (var m in item.Metadata)
                response.Headers["x-ms-meta-" + m.Key] = m.Value;
        }

        static string Escape(string text)
        {
            return SecurityElement.Escape(text);
        }

        static byte[] Xml(string xml)
        {
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml);
        }

        static void SendItem(HttpListenerResponse response, HttpStatusCode status, Item item, byte[] body = null)
        {
            response.Headers["ETag"] = item.ETag;
            response.Headers["Last-Modified"] = item.LastModified.ToString("R");
            Send(response, status, body);
        }

        static void Send(HttpListenerResponse response, HttpStatusCode status, byte[] body = null)
        {
            body = body ?? new byte[0];
            response.StatusCode = (int)status;
            response.Headers["x-ms-request-id"] = Guid.NewGuid().ToString();
            // Sends a fixed version whatever x-ms-version the request asks for, whereas the
            // service answers with the version it used for that request.
            response.Headers["x-ms-version"] = "2018-03-28";
            response.ContentLength64 = body.Length;
            try
            {
                response.OutputStream.Write(body, 0, body.Length);
            }
            finally
            {
                response.Close();
            }
        }

        #endregion
    }
}
