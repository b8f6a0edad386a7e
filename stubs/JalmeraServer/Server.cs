// Stand-in for the JALMERA API server, which cannot be had here. It answers every route that the
// clients of JALMERA.ServerApi.Client call: updates and news from a data folder, and a plain
// in-memory stand-in for accounts, sessions and the theme store. The licence routes always refuse.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using JALMERA.ServerApi.Data;
using Newtonsoft.Json;

namespace JalmeraServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataFolder;
        private readonly object _lock = new object();
        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly List<Theme> _themes = new List<Theme>();
        private readonly List<ThemeVersion> _themeVersions = new List<ThemeVersion>();

        public Server(string prefix, string dataFolder)
        {
            _listener.Prefixes.Add(prefix);
            _dataFolder = dataFolder;
        }

        /// <summary>
        /// The theme files uploaded, by theme version id.
        /// </summary>
        public Dictionary<int, byte[]> ThemeFiles { get; } = new Dictionary<int, byte[]>();

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

        private void Listen()
        {
            while (_listener.IsListening)
            {
                try
                {
                    var context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
                object answer;
                lock (_lock)
                {
                    answer = path == "api/updates/update_by_id" ? (object)UpdateZip(context.Request.QueryString) : Answer(path, context.Request);
                }

                if (answer == null)
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                // Refusals answer 200 too, since the clients read the body only from a 200 answer.
                response.ContentType = answer is byte[] ? "application/zip" : "application/json";
                var bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                response.Close();
            }
        }

        private object Answer(string path, HttpListenerRequest request)
        {
            var query = request.QueryString;
            var account = Authenticated(request);
            switch (path)
            {
                case "api/updates/launcherversion":
                    return Ok(Read<LauncherUpdateVersion>("launcher.json"));
                case "api/updates/versions":
                    var versions = Versions(query);
                    versions.ForEach(v => v.FileSizeBytes = Zip(v.Id).Length);
                    return Ok(versions);
                case "api/news/feed":
                    var limit = int.TryParse(query["limit"], out var count) ? count : 10;
                    return Ok(Read<List<NewsItem>>("news.json").OrderByDescending(n => n.Date).Take(limit).ToList());
                case "api/status/check":
                    return ApiResponse.Ok();
                case "api/account/register":
                    return Register(request.Headers["username"], request.Headers["password"], query["fullname"]);
                case "api/account/login":
                    return Login(request.Headers["username"], request.Headers["password"], query["mac"]);
                case "api/account/confirm_machine":
                    if (account == null || string.IsNullOrWhiteSpace(query["key"]))
                    {
                        return ApiResponse.Error("The machine could not be confirmed.");
                    }

                    account.Machines.Add(query["mac"] ?? string.Empty);
                    return Ok(account.ToLogin(request.Headers["token"]));
                case "api/sessions/heartbeat":
                    return account != null ? ApiResponse.Ok() : ApiResponse.Error("No open session.");
                case "api/sessions/close":
                    return account != null && _tokens.Remove(request.Headers["token"]) ? ApiResponse.Ok() : ApiResponse.Error("No open session.");
                case "api/licenses":
                case "api/licenses/add_license":
                    return ApiResponse.Error("The licence server refuses every request.", "Licences cannot be checked here.");
            }

            if (!path.StartsWith("api/store/"))
            {
                return null;
            }

            if (account == null)
            {
                return ApiResponse.Error("Sign in first.");
            }

            switch (path)
            {
                case "api/store/themes":
                    return Ok(_themes.ToList());
                case "api/store/create":
                    var theme = new Theme { Id = _themes.Count + 1, Name = query["themeName"], Description = query["description"] };
                    var version = new ThemeVersion { Id = _themeVersions.Count + 1, ThemeId = theme.Id, Version = query["version"] };
                    _themes.Add(theme);
                    _themeVersions.Add(version);
                    return Ok(version);
                case "api/store/upload":
                    var parts = ReadMultipart(request);
                    var themeFile = JsonConvert.DeserializeObject<ThemeFile>(Encoding.UTF8.GetString(parts["themeFileJson"]));
                    if (_themeVersions.All(v => v.Id != themeFile.ThemeVersionId))
                    {
                        return ApiResponse.Error("No such theme version.");
                    }

                    ThemeFiles[themeFile.ThemeVersionId] = parts["bytes"];
                    return ApiResponse.Ok();
            }

            return null;
        }

        #region Accounts

        private ApiResponse Register(string email, string password, string fullName)
        {
            if (_accounts.Any(a => a.User.Email == email))
            {
                return ApiResponse.Error("This email is registered already.");
            }

            var account = new Account
            {
                User = new User { Id = _accounts.Count + 1, UserName = email, Email = email },
                Password = password,
                FullName = fullName,
            };
            _accounts.Add(account);
            return Ok(account.User);
        }

        /// <summary>
        /// The first login from a machine fails but carries the login data, so that the client asks
        /// for the machine to be confirmed with its token.
        /// </summary>
        private ApiResponse Login(string email, string password, string mac)
        {
            var account = _accounts.FirstOrDefault(a => a.User.Email == email && a.Password == password);
            if (account == null)
            {
                return ApiResponse.Error("Wrong email or password.");
            }

            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = account;
            var answer = Ok(account.ToLogin(token));
            if (!account.Machines.Contains(mac ?? string.Empty))
            {
                answer.Succeeded = false;
                answer.ErrorMessage = answer.ErrorUserFriendly = "This machine needs to be confirmed.";
            }

            return answer;
        }

        private Account Authenticated(HttpListenerRequest request)
        {
            var token = request.Headers["token"];
            return token != null && _tokens.TryGetValue(token, out var account) ? account : null;
        }

        private sealed class Account
        {
            public User User { get; set; }

            public string Password { get; set; }

            public string FullName { get; set; }

            public HashSet<string> Machines { get; } = new HashSet<string>();

            public UserLogin ToLogin(string token) => new UserLogin { UserId = User.Id, UserName = User.UserName, Email = User.Email, LoginToken = token };
        }

        #endregion

        #region Updates

        /// <summary>
        /// The versions whose highest channel is one of the channels asked for.
        /// </summary>
        private List<UpdateVersion> Versions(System.Collections.Specialized.NameValueCollection query)
        {
            var channels = (UpdateChannels)int.Parse(query["channels"] ?? "0");
            return Read<List<UpdateVersion>>("versions.json").Where(v => (v.HighestChannel & channels) != 0).ToList();
        }

        private byte[] UpdateZip(System.Collections.Specialized.NameValueCollection query)
        {
            return Versions(query).Any(v => v.Id.ToString() == query["versionId"]) ? Zip(int.Parse(query["versionId"])) : null;
        }

        private byte[] Zip(int versionId)
        {
            var folder = Path.Combine(_dataFolder, "versions", versionId.ToString());
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        zip.CreateEntryFromFile(file, file.Substring(folder.Length + 1).Replace('\\', '/'));
                    }
                }

                return stream.ToArray();
            }
        }

        #endregion

        private T Read<T>(string fileName) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(_dataFolder, fileName)));

        private static ApiResponse<T> Ok<T>(T data) => new ApiResponse<T> { Succeeded = true, Data = data };

        /// <summary>
        /// The parts of a multipart form by name; Latin-1 keeps every byte of a file part as it is.
        /// </summary>
        private static Dictionary<string, byte[]> ReadMultipart(HttpListenerRequest request)
        {
            var latin1 = Encoding.GetEncoding(28591);
            var boundary = "--" + Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value;
            string body;
            using (var reader = new StreamReader(request.InputStream, latin1))
            {
                body = reader.ReadToEnd();
            }

            var parts = new Dictionary<string, byte[]>();
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = Regex.Match(part, "name=\"?([^\";\r\n]+)");
                if (headerEnd < 0 || !name.Success || name.Index > headerEnd)
                {
                    continue;
                }

                var content = part.Substring(headerEnd + 4);
                parts[name.Groups[1].Value] = latin1.GetBytes(content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content);
            }

            return parts;
        }
    }
}
