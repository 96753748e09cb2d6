// Stand-in for the puzzle web service, on HttpListener. It serves the configurations, the pack
// list with its hash and the photos from its data folder, gives user ids on log-on, keeps the
// play histories it is sent in memory and answers pack statistics computed from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PuzzleService
{
    public class PuzzleServiceHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _data;
        private readonly List<JObject> _histories = new List<JObject>();
        private readonly Dictionary<string, int> _users = new Dictionary<string, int>();

        public PuzzleServiceHost(string url, string dataFolder)
        {
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            _data = dataFolder;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    lock (_histories)
                    {
                        Answer(context);
                    }
                }
                catch (Exception e)
                {
                    Write(context, 500, Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var method = context.Request.HttpMethod;
            Console.WriteLine("Puzzle service: " + method + " " + context.Request.Url.AbsolutePath);
            var route = string.Join("/", parts.Select(p => p.All(char.IsLetter) ? p : "{}"));
            switch (method + " " + route)
            {
                case "GET configurations":
                    Json(context, JToken.Parse(File.ReadAllText(DataFile("configurations.json"))));
                    return;
                case "GET packinfos/hash":
                    Json(context, new JValue(PacksHash()));
                    return;
                case "GET packinfos":
                    Json(context, new JObject { ["Hash"] = PacksHash(), ["Packs"] = Packs() });
                    return;
                case "GET images/{}":
                    Photo(context, int.Parse(parts[1]), "images");
                    return;
                case "GET images/{}/thumbnail":
                    Photo(context, int.Parse(parts[1]), "thumbnails");
                    return;
                case "POST users/logon":
                    var user = JObject.Parse(Form(context)["userAsJson"]);
                    var key = user.Value<string>("SocialType") + ":" + user.Value<string>("SocialId");
                    if (!_users.ContainsKey(key))
                    {
                        _users[key] = _users.Count + 1;
                    }
                    Write(context, 200, Encoding.UTF8.GetBytes(_users[key].ToString()));
                    return;
                case "POST playhistories":
                    _histories.AddRange(JArray.Parse(Form(context)["data"]).Cast<JObject>());
                    Json(context, new JValue(true));
                    return;
                case "GET statistics/users/{}":
                    Json(context, Statistics(h => h.Value<int?>("UserId") == int.Parse(parts[2])));
                    return;
                case "GET statistics/installations/{}":
                    Json(context, Statistics(h => string.Equals(h.Value<string>("InstallationId"), parts[2], StringComparison.OrdinalIgnoreCase)));
                    return;
            }
            Write(context, 404, Encoding.UTF8.GetBytes("Not found"));
        }

        private string DataFile(string name)
        {
            return Path.Combine(_data, name);
        }

        private string PacksHash()
        {
            using (var sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(DataFile("packs.json")))).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// The packs of packs.json with each photo's file sizes; a pack's SpecialDaysLeft becomes a
        /// special price that ends that many days from now.
        /// </summary>
        private JArray Packs()
        {
            var packs = JArray.Parse(File.ReadAllText(DataFile("packs.json")));
            foreach (JObject pack in packs)
            {
                var daysLeft = pack.Value<int?>("SpecialDaysLeft");
                if (daysLeft != null)
                {
                    pack.Remove("SpecialDaysLeft");
                    pack["SpecialPriceFrom"] = DateTime.UtcNow.AddDays(-1);
                    pack["SpecialPriceTo"] = DateTime.UtcNow.AddDays(daysLeft.Value).AddHours(-1);
                }
                foreach (JObject image in pack["Images"])
                {
                    image["ImageFileSize"] = new FileInfo(Path.Combine(_data, "images", image.Value<string>("FileName"))).Length;
                    image["ThumbnailFileSize"] = new FileInfo(Path.Combine(_data, "thumbnails", image.Value<string>("FileName"))).Length;
                }
            }
            return packs;
        }

        private void Photo(HttpListenerContext context, int id, string folder)
        {
            var image = Packs().SelectMany(p => p["Images"]).FirstOrDefault(i => i.Value<int>("Id") == id);
            if (image == null)
            {
                Write(context, 404, Encoding.UTF8.GetBytes("No such photo"));
                return;
            }
            Write(context, 200, File.ReadAllBytes(Path.Combine(_data, folder, image.Value<string>("FileName"))));
        }

        /// <summary>
        /// Per pack: the games played, the games solved and each solved photo with its most pieces;
        /// per own photo: its most pieces.
        /// </summary>
        private JObject Statistics(Func<JObject, bool> owned)
        {
            var histories = _histories.Where(owned).ToList();
            var solved = histories.Where(h => h["CompletedOn"] != null && h["CompletedOn"].Type != JTokenType.Null).ToList();
            var packs = histories.Where(h => h.Value<int?>("RemotePackId") != null).GroupBy(h => h.Value<int>("RemotePackId"))
                .Select(pack => new JObject
                {
                    ["PackId"] = pack.Key,
                    ["TotalPlayed"] = pack.Count(),
                    ["TotalSolved"] = solved.Count(h => h.Value<int?>("RemotePackId") == pack.Key),
                    ["PhotoHistorySuccesses"] = new JArray(solved.Where(h => h.Value<int?>("RemotePackId") == pack.Key)
                        .GroupBy(h => h.Value<int>("RemoteImageId"))
                        .Select(photo => Best(photo, "PhotoId", photo.Key)))
                });
            var locals = solved.Where(h => h.Value<int?>("RemotePackId") == null && h.Value<string>("LocalImageUri") != null)
                .GroupBy(h => h.Value<string>("LocalImageUri"))
                .Select(photo => Best(photo, "LocalImageUri", photo.Key));
            return new JObject { ["PhotoPacksHistories"] = new JArray(packs), ["LocalImagesHistories"] = new JArray(locals) };
        }

        private static JObject Best(IEnumerable<JObject> games, string idName, JToken id)
        {
            var best = games.OrderByDescending(h => h.Value<int>("NumberOfPieces")).First();
            return new JObject
            {
                [idName] = id,
                ["NumberOfPieces"] = best["NumberOfPieces"],
                ["PieceRotation"] = best["Rotation"]
            };
        }

        private static Dictionary<string, string> Form(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd().Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                    .ToDictionary(p => Decode(p[0]), p => p.Length > 1 ? Decode(p[1]) : string.Empty);
            }
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static void Json(HttpListenerContext context, JToken body)
        {
            context.Response.ContentType = "application/json";
            Write(context, 200, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
        }

        private static void Write(HttpListenerContext context, int status, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
