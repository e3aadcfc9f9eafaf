// Stand-in for the mod loader's host part: loads a mod from its folder, raises its events, hands
// it other mods' APIs and carries its messages to the other players' games.
using Newtonsoft.Json;
using StardewModdingAPI.Events;
using StardewValley;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace StardewModdingAPI
{
    public class Manifest : IManifest
    {
        public string Name { get; set; }
        public string UniqueID { get; set; }
        public string EntryDll { get; set; }
    }

    public class ModHost
    {
        public readonly List<Mod> Mods = new List<Mod>();

        /// <summary>Installed mods' API objects by unique ID, for GetApi.</summary>
        public readonly Dictionary<string, object> Apis = new Dictionary<string, object>();

        /// <summary>Messages sent and not delivered yet.</summary>
        public readonly List<ModMessageReceivedEventArgs> Messages = new List<ModMessageReceivedEventArgs>();

        /// <summary>Every line the mods logged.</summary>
        public readonly List<string> Log = new List<string>();

        /// <summary>Reads the folder's manifest.json, creates the mod's entry class (its assembly deployed beside the host), sets its members and calls Entry.</summary>
        public void Load(string folder)
        {
            var manifest = JsonConvert.DeserializeObject<Manifest>(File.ReadAllText(Path.Combine(folder, "manifest.json")));
            var type = Assembly.Load(Path.GetFileNameWithoutExtension(manifest.EntryDll)).GetTypes().Single(t => t.IsSubclassOf(typeof(Mod)));
            var mod = (Mod)Activator.CreateInstance(type);
            var helper = new ModHelper(this, manifest, folder);
            mod.Helper = helper;
            mod.Monitor = helper;
            mod.ModManifest = manifest;
            mod.Entry(helper);
            Mods.Add(mod);
        }

        /// <summary>Invokes the chosen event of each mod, or of those whose unique IDs are given.</summary>
        public void Raise<TArgs>(Func<ModEvents, EventHandler<TArgs>> handler, TArgs args, string[] modIDs = null)
        {
            foreach (var mod in Mods.Where(m => modIDs == null || modIDs.Contains(m.ModManifest.UniqueID)))
                handler(mod.Helper.Events)?.Invoke(mod, args);
        }

        /// <summary>Delivers each queued message to every other farmer's game, as that farmer on a farmhand.</summary>
        public void Deliver()
        {
            var (player, isMainPlayer) = (Game1.player, Context.IsMainPlayer);
            foreach (var message in Messages)
            {
                foreach (var farmer in Game1.getAllFarmers().Where(f => f.UniqueMultiplayerID != message.FromPlayerID))
                {
                    Game1.player = farmer;
                    Context.IsMainPlayer = false;
                    Raise(e => e.ModMessageReceived, message, message.ModIDs);
                }
            }
            Messages.Clear();
            (Game1.player, Context.IsMainPlayer) = (player, isMainPlayer);
        }
    }

    /// <summary>One mod's helper and monitor.</summary>
    public class ModHelper : IModHelper, IModRegistry, IMultiplayerHelper, IMonitor
    {
        private readonly ModHost host;
        private readonly Manifest manifest;
        private readonly string configPath;

        public ModHelper(ModHost host, Manifest manifest, string folder)
        {
            this.host = host;
            this.manifest = manifest;
            configPath = Path.Combine(folder, "config.json");
        }

        public ModEvents Events { get; } = new ModEvents();
        public IModRegistry ModRegistry => this;
        public IMultiplayerHelper Multiplayer => this;

        public T ReadConfig<T>() where T : class, new()
        {
            if (!File.Exists(configPath))
                WriteConfig(new T());
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(configPath));
        }

        public void WriteConfig<T>(T config) where T : class, new()
            => File.WriteAllText(configPath, JsonConvert.SerializeObject(config, Formatting.Indented));

        public T GetApi<T>(string uniqueID) where T : class
        {
            if (!host.Apis.TryGetValue(uniqueID, out var api))
                return null;
            var proxy = DispatchProxy.Create<T, ApiProxy>();
            ((ApiProxy)(object)proxy).Target = api;
            return proxy;
        }

        public void SendMessage<TMessage>(TMessage message, string messageType, string[] modIDs = null)
            => host.Messages.Add(new ModMessageReceivedEventArgs { FromModID = manifest.UniqueID, FromPlayerID = Game1.player.UniqueMultiplayerID, Type = messageType, Data = JsonConvert.SerializeObject(message), ModIDs = modIDs });

        public void Log(string message, LogLevel level = LogLevel.Trace)
        {
            string line = $"[{manifest.Name}] {level}: {message}";
            host.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    /// <summary>Hands a call on the caller's interface to the API object's method of the same name and parameters.</summary>
    public class ApiProxy : DispatchProxy
    {
        public object Target;

        protected override object Invoke(MethodInfo method, object[] args)
            => Target.GetType().GetMethod(method.Name, method.GetParameters().Select(p => p.ParameterType).ToArray()).Invoke(Target, args);
    }
}
