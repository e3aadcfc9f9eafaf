using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LevelUpTogether
{
    /// <summary>
    /// Main mod class for Level Up Together.
    /// Synchronizes skill levels between all players in a Stardew Valley multiplayer session.
    /// When one player levels up a skill, all other players automatically receive the same level.
    /// </summary>
    public class ModEntry : Mod
    {
        /// <summary>Static monitor for logging</summary>
        public static IMonitor SMonitor;
        
        /// <summary>Static helper for SMAPI operations</summary>
        public static IModHelper SHelper;
        
        /// <summary>Mod configuration instance</summary>
        public static ModConfig Config;
        
        /// <summary>Tracks skill data for all players</summary>
        private readonly Dictionary<long, PlayerSkillData> playerSkillData = new Dictionary<long, PlayerSkillData>();
        
        /// <summary>
        /// Entry point for the mod. Called by SMAPI when the mod is loaded.
        /// </summary>
        /// <param name="helper">Provides access to SMAPI features.</param>
        public override void Entry(IModHelper helper)
        {
            // Load mod configuration from file
            Config = Helper.ReadConfig<ModConfig>();
            // The static copies let code outside this instance reach the log, helper and settings;
            // Config is already loaded before any event handler below can fire.
            SMonitor = Monitor;
            SHelper = helper;
            
            // Subscribe to game events for skill synchronization
            helper.Events.GameLoop.DayEnding += OnDayEnding;
            // Clearing on each save load keeps records from one save from carrying into another.
            helper.Events.GameLoop.SaveLoaded += OnSaveLoaded;
            helper.Events.Multiplayer.ModMessageReceived += OnModMessageReceived;
            helper.Events.GameLoop.GameLaunched += OnGameLaunched;
        }
        
        /// <summary>
        /// Registers with the Generic Mod Config Menu for in-game configuration.
        /// </summary>
        private void OnGameLaunched(object sender, GameLaunchedEventArgs e)
        {
            // Register with Generic Mod Config Menu
            var configMenu = Helper.ModRegistry.GetApi<IGenericModConfigMenuApi>("spacechase0.GenericModConfigMenu");
            // The config menu is optional; without it, settings change only through the config
            // file.
            if (configMenu == null) return;
            
            // Reset swaps in a new ModConfig object. Every getter and setter below reads the
            // static Config field on each call, so they follow the new instance rather than
            // holding the old one.
            configMenu.Register(
                mod: ModManifest,
                reset: () => Config = new ModConfig(),
                save: () => Helper.WriteConfig(Config)
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.ModEnabled,
                setValue: value => Config.ModEnabled = value,
                name: () => "Enable Mod"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.SyncFarming,
                setValue: value => Config.SyncFarming = value,
                name: () => "Sync Farming"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.SyncMining,
                setValue: value => Config.SyncMining = value,
                name: () => "Sync Mining"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.SyncForaging,
                setValue: value => Config.SyncForaging = value,
                name: () => "Sync Foraging"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.SyncFishing,
                setValue: value => Config.SyncFishing = value,
                name: () => "Sync Fishing"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.SyncCombat,
                setValue: value => Config.SyncCombat = value,
                name: () => "Sync Combat"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.SyncLuck,
                setValue: value => Config.SyncLuck = value,
                name: () => "Sync Luck"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.EnableInSinglePlayer,
                setValue: value => Config.EnableInSinglePlayer = value,
                name: () => "Enable in Single Player"
            );
            
            configMenu.AddBoolOption(
                mod: ModManifest,
                getValue: () => Config.ShowSyncMessages,
                setValue: value => Config.ShowSyncMessages = value,
                name: () => "Show Sync Messages"
            );
        }
        
        /// <summary>
        /// Called when a save file is loaded.
        /// Clears the skill tracking dictionary for the new save.
        /// </summary>
        private void OnSaveLoaded(object sender, SaveLoadedEventArgs e)
        {
            // A save loaded in the same session starts with an empty record set.
            playerSkillData.Clear();
        }
        
        /// <summary>
        /// Called at the end of each day (before transitioning to the next day).
        /// This is when we sync all player skills to the same level.
        /// Only the host processes this to avoid duplicate syncing.
        /// </summary>
        private void OnDayEnding(object sender, DayEndingEventArgs e)
        {
            // Errors are logged instead of thrown, so a failed sync does not interrupt the end of
            // the day.
            try
            {
                // The settings checked here are the host's, because only the host goes on to
                // collect and send data.
                if (!ShouldProcessSync()) return;
                
                // Only host should process the sync to avoid duplicate processing
                if (Context.IsMainPlayer)
                {
                    // Farmhands never collect; they only apply what the host sends through
                    // OnModMessageReceived.
                    CollectAndSyncPlayerData();
                }
            }
            catch (Exception ex)
            {
                Monitor.Log($"Error in OnDayEnding: {ex}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Checks if skill synchronization should be processed.
        /// Conditions: mod enabled, world ready, has access to player, and (multiplayer or testing enabled in single-player)
        /// </summary>
        private bool ShouldProcessSync()
        {
            if (!Config.ModEnabled) return false;
            if (!Context.IsWorldReady) return false;
            if (Game1.player == null) return false;
            // Single-player runs only when testing is switched on, and BroadcastSkillSync then
            // sends nothing.
            if (!Context.IsMultiplayer && !Config.EnableInSinglePlayer) return false;
            return true;
        }
        
        /// <summary>
        /// Collects skill data from all players, finds the maximum for each skill,
        /// and applies/broadcasts this maximum to all players.
        /// </summary>
        private void CollectAndSyncPlayerData()
        {
            // Get all players in the game
            var allPlayers = Game1.getAllFarmers().ToList();
            // Maps each skill index to the entry of the player with the most XP in that skill. The
            // host is among allPlayers, so its own values count too.
            var maxSkillData = new Dictionary<int, SkillLevelData>();
            
            // Find the maximum skill level and XP across all players
            foreach (var player in allPlayers)
            {
                var playerSkillInfo = GetPlayerSkillData(player);
                foreach (var skillPair in playerSkillInfo.Skills)
                {
                    // The comparison uses XP, not Level. On equal XP the first player's entry
                    // stays, because only a strictly greater value replaces it.
                    if (!maxSkillData.ContainsKey(skillPair.Key) || 
                        skillPair.Value.ExperiencePoints > maxSkillData[skillPair.Key].ExperiencePoints)
                    {
                        maxSkillData[skillPair.Key] = skillPair.Value;
                    }
                }
            }
            
            // Apply the max skill levels to the current player and notify all other players
            ApplySkillSync(maxSkillData);
            // The host applies locally first and then sends the same maxima to everyone else.
            BroadcastSkillSync(maxSkillData);
        }
        
        /// <summary>
        /// Extracts skill level and XP data for a specific player based on configuration.
        /// Only includes enabled skills in the returned data.
        /// </summary>
        private PlayerSkillData GetPlayerSkillData(Farmer player)
        {
            // Skills switched off in the config get no entry, so they are never compared, applied
            // or sent.
            var skillData = new Dictionary<int, SkillLevelData>();
            
            // Collect data for each enabled skill type
            if (Config.SyncFarming)
                skillData[0] = new SkillLevelData { ExperiencePoints = player.experiencePoints[0], Level = player.FarmingLevel };
            
            if (Config.SyncMining)
                skillData[3] = new SkillLevelData { ExperiencePoints = player.experiencePoints[3], Level = player.MiningLevel };
            
            if (Config.SyncForaging)
                skillData[2] = new SkillLevelData { ExperiencePoints = player.experiencePoints[2], Level = player.ForagingLevel };
            
            if (Config.SyncFishing)
                skillData[1] = new SkillLevelData { ExperiencePoints = player.experiencePoints[1], Level = player.FishingLevel };
            
            if (Config.SyncCombat)
                skillData[4] = new SkillLevelData { ExperiencePoints = player.experiencePoints[4], Level = player.CombatLevel };
            
            if (Config.SyncLuck)
                skillData[5] = new SkillLevelData { ExperiencePoints = player.experiencePoints[5], Level = player.LuckLevel };
            
            return new PlayerSkillData
            {
                PlayerId = player.UniqueMultiplayerID,
                PlayerName = player.Name,
                Skills = skillData
            };
        }
        
        /// <summary>
        /// Applies synchronized skill levels to the current player.
        /// Grants experience to skills where other players are ahead.
        /// Shows a notification listing the skills that were updated.
        /// </summary>
        /// <param name="maxSkillData">Dictionary of skill index to skill level data to apply</param>
        private void ApplySkillSync(Dictionary<int, SkillLevelData> maxSkillData)
        {
            // This runs on the host for its own player and on each farmhand when a message
            // arrives. It applies every skill in the dictionary, whatever the receiver's own
            // config says.
            var localPlayer = Game1.player;
            var updatedSkills = new List<string>();
            
            // Check each skill and grant experience if needed
            foreach (var skillPair in maxSkillData)
            {
                var skillIndex = skillPair.Key;
                var skillData = skillPair.Value;
                
                var currentXP = localPlayer.experiencePoints[skillIndex];
                
                // If current XP is less than synced XP, grant the difference
                if (currentXP < skillData.ExperiencePoints)
                {
                    // Only the difference is granted. For example, 1200 current and 2500 max gives
                    // 1300, which brings the total to 2500. Level is carried in the data but not
                    // read here; levels come from gainExperience.
                    var xpToGain = skillData.ExperiencePoints - currentXP;
                    localPlayer.gainExperience(skillIndex, xpToGain);
                    
                    // Remove level-up notification to prevent duplicate messages, except at levels
                    // 5 and 10, where the level-up menu offers the player a profession
                    var levelPoint = new Microsoft.Xna.Framework.Point(skillIndex, localPlayer.getEffectiveSkillLevel(skillIndex));
                    if (levelPoint.Y != 5 && levelPoint.Y != 10 && localPlayer.newLevels != null && localPlayer.newLevels.Contains(levelPoint))
                    {
                        localPlayer.newLevels.Remove(levelPoint);
                    }
                    
                    // The name is added whenever XP was granted, even if no level was crossed.
                    updatedSkills.Add(GetSkillName(skillIndex));
                }
            }
            
            // Notify the player about which skills were updated
            if (updatedSkills.Any() && Config.ShowSyncMessages)
            {
                var message = $"Skills synchronized: {string.Join(", ", updatedSkills)}";
                Game1.addHUDMessage(new HUDMessage(message, 2));
            }
        }
        
        /// <summary>
        /// Sends the maximum skill data to all other players via SMAPI's multiplayer API.
        /// Only sends in multiplayer sessions.
        /// </summary>
        /// <param name="maxSkillData">Dictionary of skill index to skill level data to broadcast</param>
        private void BroadcastSkillSync(Dictionary<int, SkillLevelData> maxSkillData)
        {
            // Sending needs peers, so a single-player test run returns here.
            if (!Context.IsMultiplayer) return;
            
            // The receiving side calls ReadAs<SkillSyncData>, so this type must stay in step with
            // it.
            var syncData = new SkillSyncData
            {
                MaxSkillData = maxSkillData
            };
            
            // Send skill data to all other players in the multiplayer session
            Helper.Multiplayer.SendMessage(syncData, "SkillSync", modIDs: new[] { ModManifest.UniqueID });
        }
        
        /// <summary>
        /// Handles incoming skill sync messages from other players.
        /// Applies the received skill data to the local player.
        /// </summary>
        private void OnModMessageReceived(object sender, ModMessageReceivedEventArgs e)
        {
            try
            {
                // Messages from other mods are ignored; only this mod's own ID is accepted.
                if (e.FromModID != ModManifest.UniqueID) return;
                
                // The type string must match the "SkillSync" name used in BroadcastSkillSync.
                if (e.Type == "SkillSync")
                {
                    // A payload that cannot be read throws, and the catch below logs it without
                    // affecting the game.
                    var syncData = e.ReadAs<SkillSyncData>();
                    ApplySkillSync(syncData.MaxSkillData);
                }
            }
            catch (Exception ex)
            {
                Monitor.Log($"Error processing mod message: {ex}", LogLevel.Error);
            }
        }
        
        /// <summary>
        /// Converts a skill index to its corresponding name for user-facing messages.
        /// </summary>
        /// <param name="skillIndex">The internal skill index (0-5)</param>
        /// <returns>The skill name as a string</returns>
        private string GetSkillName(int skillIndex)
        {
            // This mapping must stay in step with the indices in GetPlayerSkillData; any other
            // index shows as "Unknown".
            return skillIndex switch
            {
                0 => "Farming",
                3 => "Mining",
                2 => "Foraging",
                1 => "Fishing",
                4 => "Combat",
                5 => "Luck",
                _ => "Unknown"
            };
        }
    }
    
    /// <summary>
    /// Represents skill data for a single player.
    /// Contains the player's ID, name, and their level/XP for each skill.
    /// </summary>
    public class PlayerSkillData
    {
        /// <summary>Unique multiplayer ID for the player</summary>
        public long PlayerId { get; set; }
        
        /// <summary>Display name of the player</summary>
        public string PlayerName { get; set; }
        
        /// <summary>Dictionary mapping skill indices (0-5) to their level and XP data</summary>
        public Dictionary<int, SkillLevelData> Skills { get; set; } = new Dictionary<int, SkillLevelData>();
    }
    
    /// <summary>
    /// Represents the experience points and level for a single skill.
    /// </summary>
    public class SkillLevelData
    {
        /// <summary>Total experience points earned in this skill</summary>
        public int ExperiencePoints { get; set; }
        
        /// <summary>Current level of the skill (0-10)</summary>
        public int Level { get; set; }
    }
    
    /// <summary>
    /// Message structure used to transmit skill synchronization data between players.
    /// </summary>
    public class SkillSyncData
    {
        /// <summary>Dictionary mapping skill indices to maximum level and XP data</summary>
        public Dictionary<int, SkillLevelData> MaxSkillData { get; set; } = new Dictionary<int, SkillLevelData>();
    }
}
