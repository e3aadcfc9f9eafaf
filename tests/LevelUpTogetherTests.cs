/*
 * Checks Level Up Together through the shared World: its options in the config menu, how the
 * host's day end syncs experience, and how a farmhand takes the synced values from a mod message.
 * Menu changes persist across tests, so each test that changes an option sets it back. Experience
 * indexes follow Farmer's skill order: farming, fishing, foraging, mining, combat, luck.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using System.IO;
using System.Linq;
using Xunit;
using static Tests.World;

namespace Tests
{
    public class LevelUpTogetherTests
    {
        [Fact]
        public void OptionsComeFromConfigAndTheMenu()
        {
            var options = Menu.Options(LevelUp);
            Assert.Equal(new[] { "Enable Mod", "Sync Farming", "Sync Mining", "Sync Foraging", "Sync Fishing", "Sync Combat", "Sync Luck", "Enable in Single Player", "Show Sync Messages" }, options.Select(o => o.Name));
            // Sync Luck is off because World writes that into config.json before loading the mod.
            Assert.False(options.Single(o => o.Name == "Sync Luck").Value);

            Menu.Set(LevelUp, "Sync Mining", false);
            Menu.Save(LevelUp);
            // Save writes the config under the field name SyncMining, not the menu's label.
            Assert.False((bool)JObject.Parse(File.ReadAllText(ConfigPath))["SyncMining"]);

            Menu.Reset(LevelUp);
            // Reset restores the defaults: every option on except Enable in Single Player, Sync
            // Luck included.
            Assert.Equal(new[] { true, true, true, true, true, true, true, false, true }, Menu.Options(LevelUp).Select(o => o.Value));

            // Back to the config.json the other tests load with.
            Menu.Set(LevelUp, "Sync Luck", false);
            Menu.Save(LevelUp);
        }

        [Fact]
        public void HostDayEndSyncsTheHighestExperience()
        {
            var (host, hand) = Start();
            host.experiencePoints[3] = 120;
            host.experiencePoints[4] = 1300;
            hand.experiencePoints[0] = 150;
            hand.experiencePoints[4] = 2150;
            hand.experiencePoints[5] = 500;
            // The host ends with the highest points per skill: farming 150 from the hand, mining
            // 120 its own, combat 2150 from the hand; luck stays 0 since Sync Luck is off, so the
            // hand's 500 is not copied.
            EndDay();

            Assert.Equal(new[] { 150, 0, 0, 120, 2150, 0 }, host.experiencePoints);
            Assert.Equal(1, host.FarmingLevel);
            // Farming's level 1 notice is dropped; Combat's level 5 stays for its profession choice.
            Assert.Equal(new[] { new Point(4, 5) }, host.newLevels);
            // The notice names only the skills whose points the host gained, so Mining is left
            // out.
            Assert.Equal("Skills synchronized: Farming, Combat", Assert.Single(Game1.hudMessages).message);
            var message = Assert.Single(Host.Messages);
            Assert.Equal((LevelUp, "SkillSync"), (message.FromModID, message.Type));
        }

        [Fact]
        public void DayEndChangesNothingWhereItShouldNot()
        {
            // In single player the mod changes nothing unless Enable in Single Player is on, and
            // even then it queues no message.
            Assert.Equal(0, HostFarmingAfterDayEnd(multiplayer: false));
            Menu.Set(LevelUp, "Enable in Single Player", true);
            Assert.Equal(150, HostFarmingAfterDayEnd(multiplayer: false));
            Assert.Empty(Host.Messages);
            Menu.Set(LevelUp, "Enable in Single Player", false);

            Menu.Set(LevelUp, "Enable Mod", false);
            Assert.Equal(0, HostFarmingAfterDayEnd(multiplayer: true));
            Menu.Set(LevelUp, "Enable Mod", true);

            // A farmhand's own day end.
            var (host, hand) = Start();
            hand.experiencePoints[0] = 150;
            Game1.player = hand;
            Context.IsMainPlayer = false;
            EndDay();
            Assert.Equal(0, host.experiencePoints[0]);
            Assert.Empty(Host.Messages);
        }

        private static int HostFarmingAfterDayEnd(bool multiplayer)
        {
            var (host, hand) = Start(multiplayer);
            hand.experiencePoints[0] = 150;
            EndDay();
            return host.experiencePoints[0];
        }

        [Fact]
        public void FarmhandTakesTheSyncedSkills()
        {
            var (host, hand) = Start();
            host.experiencePoints[1] = 150;
            EndDay();
            Host.Deliver();
            // 150 fishing points reach level 1; Deliver plays the hand as Game1.player while
            // delivering and puts the host back after.
            Assert.Equal(1, hand.FishingLevel);
            Assert.Same(host, Game1.player);
        }

        [Fact]
        public void FarmhandIgnoresOtherModsAndUnreadableMessages()
        {
            var (host, hand) = Start();
            host.experiencePoints[1] = 150;
            EndDay();
            // A message relabelled as coming from another mod must be ignored by the farmhand.
            Host.Messages.Single().FromModID = "Other.Mod";
            Host.Deliver();
            Assert.Equal(0, hand.experiencePoints[1]);

            Host.Messages.Add(new ModMessageReceivedEventArgs { FromModID = LevelUp, FromPlayerID = host.UniqueMultiplayerID, Type = "SkillSync", Data = "not json" });
            Host.Deliver();
            // Data that isn't JSON makes the handler log an error rather than throw out of
            // Deliver.
            Assert.Contains(Host.Log, line => line.StartsWith("[Level Up Together] Error: Error processing mod message"));
        }
    }
}
