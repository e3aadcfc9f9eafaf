// Stand-in for the mod loader's API (StardewModdingAPI): only the members the two mods call.
// The loader itself is not here; ModHost.cs plays its part.
using Newtonsoft.Json;
using System;

namespace StardewModdingAPI
{
    /// <summary>The base class of a mod; the host sets its members, then calls Entry.</summary>
    public abstract class Mod
    {
        public IModHelper Helper { get; internal set; }
        public IMonitor Monitor { get; internal set; }
        public IManifest ModManifest { get; internal set; }

        public abstract void Entry(IModHelper helper);
    }

    public interface IManifest
    {
        string UniqueID { get; }
    }

    public enum LogLevel { Trace, Debug, Info, Warn, Error, Alert }

    public interface IMonitor
    {
        void Log(string message, LogLevel level = LogLevel.Trace);
    }

    public interface IModHelper
    {
        Events.ModEvents Events { get; }
        IModRegistry ModRegistry { get; }
        IMultiplayerHelper Multiplayer { get; }
        T ReadConfig<T>() where T : class, new();
        void WriteConfig<T>(T config) where T : class, new();
    }

    public interface IModRegistry
    {
        /// <summary>Another installed mod's API as the caller's own interface, or null when that mod isn't installed.</summary>
        T GetApi<T>(string uniqueID) where T : class;
    }

    public interface IMultiplayerHelper
    {
        void SendMessage<TMessage>(TMessage message, string messageType, string[] modIDs = null);
    }

    /// <summary>The state of the game as the loader sees it; the host sets it.</summary>
    public static class Context
    {
        public static bool IsWorldReady { get; set; }
        public static bool IsMainPlayer { get; set; }
        public static bool IsMultiplayer { get; set; }
    }
}

namespace StardewModdingAPI.Events
{
    /// <summary>A mod's events; GameLoop and Multiplayer are the same object, and the host invokes the handlers.</summary>
    public class ModEvents
    {
        public ModEvents GameLoop => this;
        public ModEvents Multiplayer => this;
        public EventHandler<GameLaunchedEventArgs> GameLaunched;
        public EventHandler<SaveLoadedEventArgs> SaveLoaded;
        public EventHandler<DayEndingEventArgs> DayEnding;
        public EventHandler<ModMessageReceivedEventArgs> ModMessageReceived;
    }

    public class GameLaunchedEventArgs : EventArgs { }

    public class SaveLoadedEventArgs : EventArgs { }

    public class DayEndingEventArgs : EventArgs { }

    /// <summary>A mod message as it is queued and delivered: its data is JSON.</summary>
    public class ModMessageReceivedEventArgs : EventArgs
    {
        public string FromModID { get; set; }
        public long FromPlayerID { get; set; }
        public string Type { get; set; }
        public string Data { get; set; }
        public string[] ModIDs { get; set; }

        public T ReadAs<T>() => JsonConvert.DeserializeObject<T>(Data);
    }
}
