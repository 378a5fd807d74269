// Stand-in for the operator-panel runtime engine (MvRTE) behind MvDesigntimeLib. It keeps the
// applications in memory as a tree of objects (applications, screens, panel devices, tag manager,
// ...) addressed by paths such as /Applications/1/Screens/2/PanelDevices/3, and answers the
// bridge's commands (Add, Insert, Enum, Remove, GetProperty, SetProperty, GetPropertyBlock,
// Block, MoveSubElement, sessions, Save) from that tree in the JSON shapes the bridge reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MvDesigntimeLib
{
    public class Node
    {
        public int Id;
        public string Type;
        public Dictionary<string, JToken> Props = new Dictionary<string, JToken>();
        public List<Node> Items = new List<Node>();
        public Dictionary<string, Node> Named = new Dictionary<string, Node>();
    }

    public class Engine
    {
        public static readonly Engine Instance = new Engine();

        private readonly object m_Lock = new object();
        private readonly Node m_Root = new Node { Type = "Root" };
        private readonly HashSet<string> m_Sessions = new HashSet<string>();
        private int m_NextId = 1;
        private string m_Comms = string.Empty;

        // Defaults of the objects the engine creates, by the collection they are added to.
        private static readonly Dictionary<string, string> s_Defaults = new Dictionary<string, string>
        {
            { "Applications", "{'ApplicationName':'','PlatformType':'','AppEngineMode':0,'AppStatus':0,'Modified':false,'Valid':false,'PreviouslySaved':false,'EngineMajorVersion':1,'EngineMinorVersion':0,'SecuredDesign':false}" },
            { "Screens", "{'Name':'','ScreenNum':0,'AbsX':0,'AbsY':0,'AbsWidth':640,'AbsHeight':480,'BackColor':0}" },
            { "PanelDevices", "{'Name':'','AbsX':0,'AbsY':0,'AbsWidth':100,'AbsHeight':40}" },
            { "ExternalTags", "{'Alias':'','Description':'','type':2,'MaxValue':0,'MinValue':0,'DeviceName':'','ValueSource':'','AccessType':0,'UpdateRate':0,'EnableLinearScaling':false,'Scalor.Input_1':0,'Scalor.Input_2':0,'Scalor.Output_1':0,'Scalor.Output_2':0}" },
            { "MemoryTags", "{'Alias':'','Description':'','type':2,'MaxValue':0,'MinValue':0,'Retentive':false,'InitialValue':0,'AccessType':0}" },
            { "Products", "{'ProductName':'','RecipeFileName':'','StatusTag':''}" },
            { "Ingredients", "{'IngredientName':'','MaxValue':0,'MinValue':0,'Tag':'','DataType':0}" },
            { "Recipes", "{'RecipeName':''}" },
            { "AlarmConfigSpec", "{'TriggerAddress':'','TriggDataType':1,'EdgeDetect':0,'TriggerValue':0,'DeadBandType':1,'DeadBandLevel':0,'AlarmMessage':'','AckRequired':true,'DispReq':true,'Log':true,'BackColor':0,'ForeColor':0}" },
            // Sub-objects an application has from the start (created on first use).
            { "ApplicationConfigService", "{'IsSetTerminalOnFirstLoad':false,'ValueIntensity':100,'ValueContrast':50,'ValueSSModeConfig':0,'ValueSSTimeout':10,'ValueKeyRepeatRate':10,'ValueKeyRepeatDelay':375,'ValueNetworkDevName':'','ValueUSBIPAddress':'','ValueUSBIPSubnet':'','ValueUSBIPDefaultGateway':'','ValueStaticIPDhcp':true,'ValueStaticIPAddress':'','ValueStaticIPSubnet':'','ValueStaticIPDefaultGateway':''}" },
            // The validator validates nothing itself: a run is complete at once, with no messages.
            { "Validator", "{'ValidationTypeFilter':0,'Target':'','ValidationProgress':100,'ValidationStage':0}" },
            { "GlobalAlarmSetting", "{'HistoryPowerCycle':false,'HistorySize':50}" },
            { "DesigntimeSettings", "{'ScreenDefaultFontSize':12,'ScreenDefaultBackgroundColor':0,'DefaultFontName':'Arial','DefaultFontAlign':0,'DefaultFontBold':false,'DefaultFontItalic':false,'DefaultFontUnderline':false,'DefaultFontColor':0}" },
        };

        // Prefix of the unique name an object gets when it is added without one.
        private static readonly Dictionary<string, string[]> s_Naming = new Dictionary<string, string[]>
        {
            { "Applications", new[] { "ApplicationName", "Application" } },
            { "Screens", new[] { "Name", "Screen" } },
            { "PanelDevices", new[] { "Name", "Device" } },
            { "ExternalTags", new[] { "Alias", "Tag" } },
            { "MemoryTags", new[] { "Alias", "MemoryTag" } },
            { "Products", new[] { "ProductName", "Recipe" } },
            { "Ingredients", new[] { "IngredientName", "Ingredient" } },
            { "Recipes", new[] { "RecipeName", "DataSet" } },
        };

        public Engine()
        {
            // The engine's own properties: the monitor it draws on.
            m_Root.Props["MonitorWidth"] = 1024;
            m_Root.Props["MonitorHeight"] = 768;
        }

        public string Process(string path, string qry, string request)
        {
            lock (m_Lock)
            {
                try
                {
                    // The communication setting: SetComms sends the setting's JSON text as it stands
                    // inside ["..."] (so not as JSON) and wants an empty answer; GetComms gives it back.
                    Dictionary<string, string> q = ParseQuery(qry);
                    string cmd;
                    q.TryGetValue("Cmd", out cmd);
                    if (cmd == "SetComms")
                    {
                        m_Comms = request.Substring(2, request.Length - 4);
                        return string.Empty;
                    }
                    if (cmd == "GetComms")
                        return m_Comms;
                    return Dispatch(path ?? string.Empty, q, string.IsNullOrEmpty(request) ? null : JToken.Parse(request));
                }
                catch (Exception ex)
                {
                    return Error(ex.Message);
                }
            }
        }

        private static Dictionary<string, string> ParseQuery(string qry)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in (qry ?? string.Empty).Split('&'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0)
                    result[part.Substring(0, eq)] = Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return result;
        }

        private static string Error(string message)
        {
            return new JObject(new JProperty("error", message)).ToString(Formatting.None);
        }

        private static string Ok()
        {
            return "{\"result\":0}";
        }

        private string Dispatch(string path, Dictionary<string, string> q, JToken req)
        {
            string cmd;
            q.TryGetValue("Cmd", out cmd);
            switch (cmd)
            {
                case "RequestSessionKey":
                    string key = Guid.NewGuid().ToString("N");
                    m_Sessions.Add(key);
                    return new JObject(new JProperty("sessionKey", key)).ToString(Formatting.None);
                case "EndSession":
                    string endKey;
                    q.TryGetValue("key", out endKey);
                    return new JObject(new JProperty("sessionEndStatus", endKey != null && m_Sessions.Remove(endKey) ? "ended" : "unknown")).ToString(Formatting.None);
                case "MetaObjects":
                    return "{\"metaObjects\":[]}";
                case "Shutdown":
                    return Ok();
                case "Add":
                case "Insert":
                    return Add(Resolve(path, true), path, req);
                case "Enum":
                    return Enum(Resolve(path, true));
                case "Remove":
                    return Remove(path, req);
                case "GetProperty":
                    return GetProperty(Resolve(path, true), req);
                case "SetProperty":
                    return SetProperty(Resolve(path, true), req, path);
                case "GetPropertyBlock":
                    return GetPropertyBlock(Resolve(path, true), req);
                case "MoveSubElement":
                    return Move(Resolve(path, true), req);
                case "Block":
                    return Block(path, q, req);
                case "GetImage":
                    return Snapshot(path, Resolve(path, false));
                default:
                    return Error("unknown command " + cmd);
            }
        }

        /// <summary>Walks the path: a number picks an item by id, a name a sub-object.</summary>
        private Node Resolve(string path, bool create)
        {
            Node node = m_Root;
            foreach (string seg in path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                Node next;
                if (int.TryParse(seg, out id))
                    next = node.Items.FirstOrDefault(n => n.Id == id);
                else if (!node.Named.TryGetValue(seg, out next) && create)
                {
                    node.Named[seg] = next = new Node { Type = seg };
                    string defaults;
                    if (s_Defaults.TryGetValue(seg, out defaults))
                        foreach (var p in JObject.Parse(defaults).Properties())
                            next.Props[p.Name] = p.Value.DeepClone();
                }
                if (next == null)
                    throw new InvalidOperationException("no object at " + path);
                node = next;
            }
            return node;
        }

        private static string CollectionName(string path)
        {
            string[] segs = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return segs.Length > 0 ? segs[segs.Length - 1] : string.Empty;
        }

        private string Add(Node collection, string path, JToken req)
        {
            string coll = CollectionName(path);
            var node = new Node { Id = m_NextId++, Type = (string)req[0] };
            if (string.IsNullOrEmpty(node.Type))
                node.Type = coll.TrimEnd('s');
            string defaults;
            if (s_Defaults.TryGetValue(coll, out defaults))
                foreach (var p in JObject.Parse(defaults).Properties())
                    node.Props[p.Name] = p.Value.DeepClone();
            SetValues(node, req.Count() > 1 ? req[1] as JArray : null, req.Count() > 2 ? req[2] as JArray : null);
            if (node.Props.ContainsKey("LCID"))
            {
                // Locale preferences are keyed by their locale id.
                node.Id = (int)node.Props["LCID"];
                if (collection.Items.Any(i => i.Id == node.Id))
                    return Error("locale " + node.Id + " exists");
            }
            string[] naming;
            if (s_Naming.TryGetValue(coll, out naming) && string.IsNullOrEmpty((string)node.Props[naming[0]]))
            {
                int n = collection.Items.Count + 1;
                while (collection.Items.Any(i => (string)i.Props[naming[0]] == naming[1] + n))
                    n++;
                node.Props[naming[0]] = naming[1] + n;
            }
            if (NameTaken(path, node))
                return Error("name " + node.Props[naming[0]] + " exists");
            if (coll == "Screens" && (int)node.Props["ScreenNum"] == 0)
                node.Props["ScreenNum"] = Enumerable.Range(1, collection.Items.Count + 1).First(n => !collection.Items.Any(i => (int)i.Props["ScreenNum"] == n));
            collection.Items.Add(node);
            MarkModified(path);
            if (coll == "Applications")
            {
                // A new application is made for the platform set on the engine, and starts with
                // its first screen as the startup screen.
                JToken platform;
                if (m_Root.Props.TryGetValue("PlatformType", out platform))
                    node.Props["PlatformType"] = platform.DeepClone();
                string screens = path.TrimEnd('/') + "/" + node.Id + "/Screens";
                Add(Resolve(screens, true), screens, new JArray("Screen"));
                node.Props["StartupScreenNumber"] = 1;
            }
            return Devices(new[] { node });
        }

        private static string Devices(IEnumerable<Node> nodes)
        {
            // An object created with a DeviceType (a panel device) is listed by it.
            var arr = new JArray(nodes.Select(n => new JObject(new JProperty("devId", n.Id),
                new JProperty("devType", n.Props.ContainsKey("DeviceType") ? n.Props["DeviceType"].DeepClone() : n.Type))));
            return new JObject(new JProperty("devices", arr)).ToString(Formatting.None);
        }

        /// <summary>The items of a collection; endIndex is their count.</summary>
        private string Enum(Node collection)
        {
            JObject answer = JObject.Parse(Devices(collection.Items));
            answer["endIndex"] = collection.Items.Count;
            return answer.ToString(Formatting.None);
        }

        private string Remove(string path, JToken req)
        {
            string[] segs = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            int id = int.Parse(segs[segs.Length - 1]);
            Node parent = Resolve(string.Join("/", segs.Take(segs.Length - 1)), false);
            if (parent.Items.RemoveAll(n => n.Id == id) == 0)
                return Error("no object at " + path);
            MarkModified(path);
            return Ok();
        }

        private static JToken Value(Node node, string name)
        {
            JToken value;
            if (node.Props.TryGetValue(name, out value))
                return value.DeepClone();
            if (name == "Count")
                return node.Items.Count;
            // A recipe (product) counts its ingredients and its data sets (Recipes).
            Node children;
            if (name == "IngredientCount")
                return node.Named.TryGetValue("Ingredients", out children) ? children.Items.Count : 0;
            if (name == "DataColumnCount")
                return node.Named.TryGetValue("Recipes", out children) ? children.Items.Count : 0;
            // The engine itself is the one engine process that runs.
            if (name == "RTEProcessCount" && node.Type == "Root")
                return 1;
            return JValue.CreateNull();
        }

        private string GetProperty(Node node, JToken req)
        {
            JArray names = (JArray)req[0];
            var vals = new JArray(names.Select(n => Value(node, (string)n)));
            return new JObject(new JProperty("propvals", vals)).ToString(Formatting.None);
        }

        private static void SetValues(Node node, JArray names, JArray values)
        {
            if (names == null || values == null)
                return;
            for (int i = 0; i < names.Count && i < values.Count; i++)
                node.Props[(string)names[i]] = values[i].DeepClone();
        }

        /// <summary>
        /// A name is unique among the objects that the owner of the collection at path keeps under
        /// the same name property (external and memory tags share one list of names).
        /// </summary>
        private bool NameTaken(string path, Node node)
        {
            string[] naming;
            JToken name;
            if (!s_Naming.TryGetValue(CollectionName(path), out naming) || !node.Props.TryGetValue(naming[0], out name) || string.IsNullOrEmpty((string)name))
                return false;
            string[] segs = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            Node owner = Resolve(string.Join("/", segs.Take(segs.Length - 1)), false);
            return owner.Named.Where(c => s_Naming.ContainsKey(c.Key) && s_Naming[c.Key][0] == naming[0])
                .SelectMany(c => c.Value.Items).Any(i => i != node && (string)i.Props[naming[0]] == (string)name);
        }

        private string SetProperty(Node node, JToken req, string path = null)
        {
            JArray names = (JArray)req[0];
            JArray values = (JArray)req[1];
            int save = names.Select(n => (string)n).ToList().IndexOf("Save");
            if (save >= 0)
            {
                string file = (string)values[save];
                if (!string.IsNullOrEmpty(file))
                    File.WriteAllText(file, ToJson(node).ToString(Formatting.Indented));
                node.Props["Modified"] = false;
                node.Props["PreviouslySaved"] = true;
                return Ok();
            }
            var old = node.Props.ToDictionary(p => p.Key, p => p.Value);
            SetValues(node, names, values);
            int last;
            string[] segs = (path ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (segs.Length > 1 && int.TryParse(segs[segs.Length - 1], out last) && NameTaken(string.Join("/", segs.Take(segs.Length - 1)), node))
            {
                node.Props = old;
                return Error("name exists");
            }
            if (!names.Any(n => (string)n == "Modified"))
                node.Props["Modified"] = true;
            return Ok();
        }

        private string GetPropertyBlock(Node collection, JToken req)
        {
            var ids = ((JArray)req[0]).Select(t => (int)t);
            var names = ((JArray)req[1]).Select(t => (string)t).ToList();
            var block = new JArray(ids.Select(id =>
            {
                Node n = collection.Items.First(i => i.Id == id);
                return new JArray(names.Select(name => Value(n, name)));
            }));
            return new JObject(new JProperty("valBlock", block)).ToString(Formatting.None);
        }

        private string Move(Node collection, JToken req)
        {
            // [[ids to move], referenceId]: the moved items go right after the reference item.
            var ids = ((JArray)req[0]).Select(t => (int)t).ToList();
            var moved = collection.Items.Where(n => ids.Contains(n.Id)).ToList();
            collection.Items.RemoveAll(n => ids.Contains(n.Id));
            int refIndex = req.Count() > 1 && req[1].Type == JTokenType.Integer ? collection.Items.FindIndex(n => n.Id == (int)req[1]) : -1;
            collection.Items.InsertRange(refIndex + 1, moved);
            return Ok();
        }

        private string Block(string path, Dictionary<string, string> q, JToken req)
        {
            // [{"params":[],"blockRequests":[{"subElem":id,"cmdData":request}, ...]}]: one
            // command of the given type for each sub-element of the collection at path, answered
            // as {"blockResponses":[{"subElem":id,"cmdData":answer}, ...]}.
            string type;
            q.TryGetValue("Type", out type);
            var answers = new JArray();
            foreach (JToken item in (JArray)req[0]["blockRequests"])
            {
                string itemPath = path + "/" + (string)item["subElem"];
                JToken itemReq = item["cmdData"];
                string answer;
                switch (type)
                {
                    case "Add": answer = Add(Resolve(path, true), path, itemReq); break;
                    case "Remove": answer = Remove(itemPath, itemReq); break;
                    case "SetProperty": answer = SetProperty(Resolve(itemPath, false), itemReq, itemPath); break;
                    case "GetProperty": answer = GetProperty(Resolve(itemPath, false), itemReq); break;
                    case "GetObject": answer = ToJson(Resolve(itemPath, false)).ToString(Formatting.None); break;
                    case "SetObject": FromJson(Resolve(itemPath, false), (JObject)itemReq[0]); answer = Ok(); break;
                    default: return Error("unknown block type " + type);
                }
                // Each answer comes back as the cmdData of its sub-element; an error shows at both levels.
                JObject data = JObject.Parse(answer);
                var response = new JObject(new JProperty("subElem", item["subElem"]), new JProperty("cmdData", data));
                if (data["error"] != null)
                    response["error"] = data["error"].DeepClone();
                answers.Add(response);
            }
            return new JObject(new JProperty("blockResponses", answers)).ToString(Formatting.None);
        }

        /// <summary>
        /// Draws an object as the runtime shows it (here a plain frame of its size) into the www
        /// cache of the runtime's install folder (opaque, as Mono's GDI+ reads no 64-bit pixels)
        /// and answers the picture's path below www.
        /// </summary>
        private static string Snapshot(string path, Node node)
        {
            string install = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\AB\MVR\ApplicationConfigInfo", "InstallLocation", null);
            if (string.IsNullOrEmpty(install))
                install = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\MileDex\PanelView Component DesignStation\PVcRuntime";
            string name = "Cache/" + string.Join("_", path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).Skip(2)) + "_.png";
            string file = Path.Combine(Path.Combine(install, "www"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            JToken w, h;
            int width = node.Props.TryGetValue("AbsWidth", out w) && (int)w > 0 ? (int)w : 1;
            int height = node.Props.TryGetValue("AbsHeight", out h) && (int)h > 0 ? (int)h : 1;
            using (var picture = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (var g = System.Drawing.Graphics.FromImage(picture))
                {
                    g.Clear(System.Drawing.Color.White);
                    g.DrawRectangle(System.Drawing.Pens.Black, 0, 0, width - 1, height - 1);
                }
                picture.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            return name;
        }

        private void MarkModified(string path)
        {
            string[] segs = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            int id;
            if (segs.Length > 1 && segs[0] == "Applications" && int.TryParse(segs[1], out id))
            {
                Node app = m_Root.Named["Applications"].Items.FirstOrDefault(n => n.Id == id);
                if (app != null)
                    app.Props["Modified"] = true;
            }
        }

        private static JObject ToJson(Node node)
        {
            return new JObject(
                new JProperty("id", node.Id),
                new JProperty("type", node.Type),
                new JProperty("props", new JObject(node.Props.Select(p => new JProperty(p.Key, p.Value)))),
                new JProperty("items", new JArray(node.Items.Select(ToJson))),
                new JProperty("named", new JObject(node.Named.Select(p => new JProperty(p.Key, ToJson(p.Value))))));
        }

        private void FromJson(Node node, JObject json)
        {
            JObject props = (JObject)(json["props"] ?? json);
            foreach (var p in props.Properties())
                node.Props[p.Name] = p.Value.DeepClone();
        }
    }
}
