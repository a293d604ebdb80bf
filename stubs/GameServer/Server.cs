/*
 * A stand-in for the game's server: a small HTTP server on 127.0.0.1 that answers what the game's
 * ServerCommunications sends, shaped as its callers read the answers. Requests are form posts to
 * {Url}/{supplement}/{deviceId}; answers are {"result":"ok","content":...} or
 * {"result":"error","message":...,"content":...}; a request that only confirms answers an empty
 * content (joining a group answers the group, asking for or accepting help the request's id).
 * Players, groups and help requests live in memory; the manager messages, the ads, the in-app shop
 * list (and, if present, a game config) are read from json files in the data folder at each request,
 * so a run can change them. Ads are served as small HTML pages under /ads/{id}.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    public class Server
    {
        class Player
        {
            public int Id;
            public string Device, Token, Nickname, ShareToken;
            public int IconId, TopOfElement;
            public double Coin;
            public JsonNode GameInfo;
            public List<JsonObject> Bought = new List<JsonObject>();
        }

        class Group
        {
            public int Id, IconId;
            public string Name;
            public List<Player> Members = new List<Player>();
            public List<HelpRequest> Requests = new List<HelpRequest>();
        }

        class HelpRequest
        {
            public int Id, ElementId;
            public Player Player, AcceptedBy;
            public string Status = "Pending";
        }

        // Version answered by getVersion.
        public int AppVersion = 1;
        public string AppLink = string.Empty;
        public int ForceUpdate = 0;

        readonly HttpListener listener = new HttpListener();
        readonly string dataDirectory;
        readonly List<Player> players = new List<Player>();
        readonly List<Group> groups = new List<Group>();
        readonly Dictionary<string, int> adTurn = new Dictionary<string, int>();
        int nextId = 1;
        Task loop;

        public Server(int port, string dataDirectory = null)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            this.dataDirectory = dataDirectory ?? AppContext.BaseDirectory;
            listener.Prefixes.Add(Root + "/");
        }

        public int Port { get; }
        string Root => "http://127.0.0.1:" + Port;
        public string Url => Root + "/api";

        public void Start()
        {
            listener.Start();
            loop = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { break; }
                    Handle(context);
                }
            });
        }

        public void Stop()
        {
            listener.Close();
            loop?.Wait(1000);
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            int status = 200;
            string type = "application/json", text;
            byte[] body = null;
            try
            {
                if (parts.Length == 2 && parts[0] == "ads")
                {
                    text = AdPage(parts[1]);
                    type = "text/html; charset=utf-8";
                    if (text == null) { status = 404; text = "<html><body>No such ad.</body></html>"; }
                }
                else if (parts.Length == 2 && parts[0] == "media")
                {
                    // A 1x1 picture for image messages.
                    body = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
                    type = "image/png";
                    text = null;
                }
                else if (parts.Length == 3 && parts[0] == "api")
                {
                    string form;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        form = reader.ReadToEnd();
                    JsonObject answer = Answer(parts[1], parts[2], HttpUtility.ParseQueryString(form));
                    if (answer == null) { status = 404; answer = Error("Not found."); }
                    text = answer.ToJsonString();
                }
                else
                {
                    status = 404;
                    text = Error("Not found.").ToJsonString();
                }
            }
            catch (Exception e)
            {
                status = 500;
                type = "application/json";
                text = Error(e.Message).ToJsonString();
            }
            body ??= Encoding.UTF8.GetBytes(text);
            try
            {
                response.StatusCode = status;
                response.ContentType = type;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception) { }
        }

        static JsonObject Ok(JsonNode content = null) =>
            new JsonObject { ["result"] = "ok", ["content"] = content ?? "" };

        static JsonObject Error(string message, JsonNode content = null) =>
            new JsonObject { ["result"] = "error", ["message"] = message, ["content"] = content ?? new JsonObject() };

        static JsonObject Invalid(string field, string message) =>
            Error("The given data was invalid.", new JsonObject { [field] = new JsonArray(message) });

        static int Int(string text) => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;

        static readonly string[] Supplements =
        {
            "config", "register", "resetGame", "getVersion", "getMangerMassage", "setPlayerGameInfo", "getPlayerGameInfo",
            "getTopScore", "createGroup", "joinGroup", "getTopScoresGroups", "leaveGroup", "getMyGroupsInfo", "searchGroup",
            "getAdd", "saveBuyItem", "getShoppingListUser", "getShopList", "getShaireToken", "setNickname", "requestHelp",
            "acceptHelp", "removeHelp"
        };

        JsonObject Answer(string supplement, string device, NameValueCollection f)
        {
            if (supplement == "register")
                return Register(device, f);

            Player me = players.FirstOrDefault(p => !string.IsNullOrEmpty(f["token"]) && p.Token == f["token"]);
            if (me == null)
                return Array.IndexOf(Supplements, supplement) < 0 ? null : Error("Unauthenticated.");
            Group myGroup = groups.FirstOrDefault(g => g.Members.Contains(me));

            switch (supplement)
            {
                case "config":
                    {
                        var config = ReadFile("config.json");
                        return Ok(config == null ? null : new JsonObject { ["gameConfig"] = config });
                    }
                case "resetGame":
                    me.GameInfo = null;
                    me.Coin = 0;
                    me.TopOfElement = 0;
                    return Ok();
                case "getVersion":
                    return Ok(new JsonObject { ["app_version"] = AppVersion, ["link"] = AppLink, ["force_update"] = ForceUpdate });
                case "getMangerMassage":
                    return Ok(ReadFile("messages.json") ?? new JsonArray());
                case "setPlayerGameInfo":
                    me.GameInfo = ParseGameInfo(f["game_info"]);
                    double.TryParse(f["coin"], NumberStyles.Float, CultureInfo.InvariantCulture, out me.Coin);
                    me.TopOfElement = Int(f["top_of_element"]);
                    return Ok();
                case "getPlayerGameInfo":
                    return Ok(new JsonObject { ["profile"] = Profile(me), ["game_info"] = me.GameInfo?.DeepClone() ?? "" });
                case "getTopScore":
                    {
                        var ranked = players.OrderByDescending(p => p.Coin).ThenBy(p => p.Id).ToList();
                        var list = new JsonArray();
                        for (int i = 0; i < ranked.Count; i++)
                            if (i < 10 || ranked[i] == me)
                                list.Add(new JsonObject
                                {
                                    ["row"] = i + 1, ["icon_id"] = ranked[i].IconId, ["top_of_element"] = ranked[i].TopOfElement,
                                    ["nickname"] = ranked[i].Nickname, ["coin"] = ranked[i].Coin
                                });
                        return Ok(list);
                    }
                case "createGroup":
                    {
                        string name = (f["name"] ?? "").Trim();
                        if (name.Length == 0)
                            return Invalid("name", "The name field is required.");
                        if (groups.Any(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
                            return Invalid("name", "The name has already been taken.");
                        if (myGroup != null)
                            return Error("You are already in a group.");
                        var group = new Group { Id = nextId++, Name = name, IconId = Int(f["icon_id"]) };
                        group.Members.Add(me);
                        groups.Add(group);
                        return Ok(new JsonObject { ["id"] = group.Id, ["name"] = group.Name, ["icon_id"] = group.IconId });
                    }
                case "joinGroup":
                    {
                        var group = groups.FirstOrDefault(g => g.Id == Int(f["id"]));
                        if (group == null)
                            return Error("Group not found.");
                        if (myGroup != null)
                            return Error("You are already in a group.");
                        group.Members.Add(me);
                        return Ok(GroupRow(group));
                    }
                case "leaveGroup":
                    if (myGroup == null || myGroup.Id != Int(f["id"]))
                        return Error("Group not found.");
                    myGroup.Members.Remove(me);
                    myGroup.Requests.RemoveAll(r => r.Player == me);
                    if (myGroup.Members.Count == 0)
                        groups.Remove(myGroup);
                    return Ok();
                case "getTopScoresGroups":
                    {
                        var list = new JsonArray();
                        int row = 1;
                        foreach (var g in groups.OrderByDescending(g => g.Members.Sum(p => p.Coin)).ThenBy(g => g.Id).Take(10))
                        {
                            var item = GroupRow(g);
                            item["row"] = row++;
                            list.Add(item);
                        }
                        return Ok(list);
                    }
                case "getMyGroupsInfo":
                    {
                        if (myGroup == null)
                            return Error("Group not found.");
                        var members = new JsonArray();
                        foreach (var p in myGroup.Members)
                            members.Add(new JsonObject
                            {
                                ["pivot"] = new JsonObject { ["player_id"] = p.Id, ["group_id"] = myGroup.Id },
                                ["nickname"] = p.Nickname, ["icon_id"] = p.IconId, ["coin"] = p.Coin
                            });
                        var requests = new JsonArray();
                        foreach (var r in myGroup.Requests)
                            requests.Add(new JsonObject
                            {
                                ["id"] = r.Id, ["player_id"] = r.Player.Id, ["status"] = r.Status, ["element_id"] = r.ElementId,
                                ["accept_by"] = r.AcceptedBy?.Nickname ?? ""
                            });
                        var info = GroupRow(myGroup);
                        info["pivot"] = new JsonObject { ["player_id"] = me.Id, ["group_id"] = myGroup.Id };
                        info["players"] = members;
                        info["requests"] = requests;
                        return Ok(new JsonArray(info));
                    }
                case "searchGroup":
                    {
                        string value = f["value"] ?? "";
                        var list = new JsonArray();
                        foreach (var g in groups)
                            if (f["key"] == "id" ? g.Id.ToString(CultureInfo.InvariantCulture) == value
                                                 : g.Name.Contains(value, StringComparison.OrdinalIgnoreCase))
                                list.Add(GroupRow(g));
                        return list.Count == 0 ? Error("Group(s) not found.") : Ok(list);
                    }
                case "getAdd":
                    {
                        string kind = f["type_content_ad"] ?? "";
                        var ads = (ReadFile("ads.json") as JsonArray ?? new JsonArray())
                            .Where(a => (string)a?["type_content_ad"] == kind).ToList();
                        if (ads.Count == 0)
                            return Ok();
                        adTurn.TryGetValue(kind, out int turn);
                        adTurn[kind] = turn + 1;
                        var ad = ads[turn % ads.Count];
                        return Ok(new JsonObject
                        {
                            ["id"] = ad["id"]?.DeepClone(), ["type_content_ad"] = kind, ["link"] = Root + "/ads/" + ad["id"]
                        });
                    }
                case "saveBuyItem":
                    if (string.IsNullOrEmpty(f["item_id"]))
                        return Invalid("item_id", "The item id field is required.");
                    me.Bought.Add(new JsonObject { ["item_id"] = f["item_id"], ["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
                    return Ok();
                case "getShoppingListUser":
                    return Ok(new JsonArray(me.Bought.Select(b => (JsonNode)b.DeepClone()).ToArray()));
                case "getShopList":
                    return Ok(ReadFile("shop.json") ?? new JsonObject { ["inAppList"] = new JsonArray() });
                case "getShaireToken":
                    return Ok(new JsonObject { ["share_token"] = me.ShareToken });
                case "setNickname":
                    if (string.IsNullOrWhiteSpace(f["nickname"]))
                        return Invalid("nickname", "The nickname field is required.");
                    me.Nickname = f["nickname"];
                    me.IconId = Int(f["icon_id"]);
                    return Ok();
                case "requestHelp":
                    if (myGroup == null || myGroup.Id != Int(f["id"]))
                        return Error("Group not found.");
                    if (myGroup.Requests.Any(r => r.Player == me))
                        return Error("You have already asked for help.");
                    myGroup.Requests.Add(new HelpRequest { Id = nextId++, Player = me, ElementId = Int(f["element_id"]) });
                    return Ok(new JsonObject { ["id"] = myGroup.Requests[^1].Id });
                case "acceptHelp":
                    {
                        var request = myGroup?.Requests.FirstOrDefault(r => r.Id == Int(f["id"]));
                        if (request == null || request.Status != "Pending" || request.Player == me)
                            return Error("Request not found.");
                        request.Status = "Accepted";
                        request.AcceptedBy = me;
                        return Ok(new JsonObject { ["id"] = request.Id });
                    }
                case "removeHelp":
                    {
                        var request = myGroup?.Requests.FirstOrDefault(r => r.Id == Int(f["id"]));
                        if (request == null || request.Player != me || request.Status != "Accepted")
                            return Error("Request not found.");
                        myGroup.Requests.Remove(request);
                        return Ok();
                    }
            }
            return null;
        }

        JsonObject Register(string device, NameValueCollection f)
        {
            if (string.IsNullOrWhiteSpace(f["nickname"]))
                return Invalid("nickname", "The nickname field is required.");
            var me = players.FirstOrDefault(p => p.Device == device);
            if (me == null)
            {
                me = new Player
                {
                    Id = nextId++, Device = device, Token = Guid.NewGuid().ToString("N"), ShareToken = Guid.NewGuid().ToString("N").Substring(0, 8),
                    Nickname = f["nickname"], IconId = Int(f["icon_id"])
                };
                players.Add(me);
            }
            var config = ReadFile("config.json");
            return Ok(new JsonObject
            {
                ["token"] = me.Token,
                ["game_info"] = me.GameInfo?.DeepClone() ?? "",
                ["game_config"] = config == null ? "" : new JsonObject { ["gameConfig"] = config },
                ["profile"] = Profile(me)
            });
        }

        static JsonObject Profile(Player p) => new JsonObject { ["nickname"] = p.Nickname, ["icon_id"] = p.IconId };

        static JsonNode ParseGameInfo(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            try { return JsonNode.Parse(text); }
            catch (Exception) { return JsonValue.Create(text); }
        }

        static JsonObject GroupRow(Group g) => new JsonObject
        {
            ["id"] = g.Id, ["name"] = g.Name, ["icon_id"] = g.IconId,
            ["top_of_element"] = g.Members.Count == 0 ? 0 : g.Members.Max(p => p.TopOfElement),
            ["count_players"] = g.Members.Count, ["coin"] = g.Members.Sum(p => p.Coin)
        };

        // Reads a data file; a "link" starting with "/" in it is made an address on this server.
        JsonNode ReadFile(string name)
        {
            string path = Path.Combine(dataDirectory, name);
            if (!File.Exists(path))
                return null;
            var node = JsonNode.Parse(File.ReadAllText(path));
            MakeLinksAbsolute(node);
            return node;
        }

        void MakeLinksAbsolute(JsonNode node)
        {
            if (node is JsonArray array)
                foreach (var item in array)
                    MakeLinksAbsolute(item);
            else if (node is JsonObject obj)
                foreach (var key in obj.Select(p => p.Key).ToList())
                {
                    if (key == "link" && obj[key] is JsonValue v && v.TryGetValue(out string link) && link.StartsWith("/"))
                        obj[key] = Root + link;
                    else
                        MakeLinksAbsolute(obj[key]);
                }
        }

        string AdPage(string id)
        {
            var ad = (ReadFile("ads.json") as JsonArray ?? new JsonArray()).FirstOrDefault(a => a?["id"]?.ToString() == id);
            if (ad == null)
                return null;
            return "<html><head><title>" + WebUtility.HtmlEncode((string)ad["title"]) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode((string)ad["title"]) + "</h1><p>" + WebUtility.HtmlEncode((string)ad["text"]) + "</p></body></html>";
        }
    }
}
