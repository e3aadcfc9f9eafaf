using GenericModConfigMenu;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Game state and Harmony patches are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Both mods, loaded once through the host with the config menu replacement installed; LevelUpTogether's config.json turns Sync Luck off.</summary>
    public static class World
    {
        public const string LevelUp = "LevelUpTogether";
        public static readonly ModHost Host = new ModHost();
        public static readonly ConfigMenu Menu = new ConfigMenu();
        public static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "Mods", LevelUp, "config.json");

        static World()
        {
            File.WriteAllText(ConfigPath, "{ \"SyncLuck\": false }");
            Host.Apis[ConfigMenu.UniqueID] = Menu;
            Host.Load(Path.Combine(AppContext.BaseDirectory, "Mods", "BillboardTV"));
            Host.Load(Path.GetDirectoryName(ConfigPath));
            Host.Raise(e => e.GameLaunched, new GameLaunchedEventArgs());
        }

        /// <summary>Loads a save of two farmers on a Thursday, with the host playing.</summary>
        public static (Farmer Host, Farmer Hand) Start(bool multiplayer = true)
        {
            var host = new Farmer { Name = "Host", UniqueMultiplayerID = 1 };
            var hand = new Farmer { Name = "Hand", UniqueMultiplayerID = 2 };
            Game1.farmers = new List<Farmer> { host, hand };
            Game1.player = host;
            Game1.dayOfMonth = 4;
            Game1.activeClickableMenu = null;
            Game1.hudMessages.Clear();
            Host.Messages.Clear();
            Host.Log.Clear();
            Context.IsWorldReady = Context.IsMainPlayer = true;
            Context.IsMultiplayer = multiplayer;
            Host.Raise(e => e.SaveLoaded, new SaveLoadedEventArgs());
            return (host, hand);
        }

        public static void EndDay() => Host.Raise(e => e.DayEnding, new DayEndingEventArgs());
    }
}
