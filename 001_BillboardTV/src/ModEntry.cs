using HarmonyLib;
using StardewModdingAPI;
using StardewValley;
using StardewValley.Menus;
using StardewValley.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BillboardTV
{
    public class ModEntry : Mod
    {
        public override void Entry(IModHelper helper)
        {
            var harmony = new Harmony(ModManifest.UniqueID);
            harmony.Patch(AccessTools.Method(typeof(TV), nameof(TV.checkForAction)), postfix: new HarmonyMethod(typeof(ModEntry), nameof(AddCustomChannelToMenu)));
            harmony.Patch(AccessTools.Method(typeof(TV), nameof(TV.selectChannel)), postfix: new HarmonyMethod(typeof(ModEntry), nameof(HandleCustomChannelLogic)));
        }

        /// <summary>
        /// Harmony postfix on TV.checkForAction; runs only when the original returned true for a
        /// real interaction, so probing calls with justCheckingForActivity leave the result
        /// untouched.
        /// </summary>
        public static void AddCustomChannelToMenu(TV __instance, Farmer who, bool justCheckingForActivity, ref bool __result)
        {
            if (!__result || justCheckingForActivity)
                return;

            // Closing the dialogue box the original opened makes room to rebuild the channel
            // question with the extra entries; any other open menu is left alone and no question
            // is shown.
            if (Game1.activeClickableMenu is DialogueBox)
                Game1.activeClickableMenu = null;

            if (Game1.activeClickableMenu == null)
            {
                // The day checks below compare against short English day names, so the vanilla
                // channel rules only match when this returns "Mon", "Thu", "Sun" or "Wed".
                string day = Game1.shortDayNameFromDayOfSeason(Game1.dayOfMonth);
                var choices = new List<Response>();
                choices.Add(new Response("Weather", Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13104")));
                choices.Add(new Response("Fortune", Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13107")));
                if (day == "Mon" || day == "Thu")
                    choices.Add(new Response("Livin'", Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13111")));
                if (day == "Sun" || (day == "Wed" && Game1.stats.DaysPlayed > 7))
                    choices.Add(new Response("The", Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13117")));
                // Season name is lowercased before comparing, so only the fall season on day 26
                // qualifies.
                if (Game1.Date.Season.ToString().ToLower() == "fall" && Game1.Date.DayOfMonth == 26 && Game1.stats.Get("childrenTurnedToDoves") != 0 && !who.mailReceived.Contains("cursed_doll"))
                    choices.Add(new Response("???", "???"));
                if (Game1.player.mailReceived.Contains("pamNewChannel"))
                    choices.Add(new Response("Fishing", Game1.content.LoadString("Strings\\StringsFromCSFiles:TV_Fishing_Channel")));
                
                // BUILT-IN TV CHANNEL: Calendar - Shows the vanilla calendar interface
                choices.Add(new Response("calendar", "Calendar"));
                
                // BUILT-IN TV CHANNEL: Billboard - Shows the vanilla Joja JobNet billboard
                choices.Add(new Response("billboard", "Billboard"));

                // BUILT-IN TV CHANNEL: Special Orders - Shows the vanilla Special Orders board
                if (Game1.player.eventsSeen.Contains("15389722"))
                    choices.Add(new Response("specialorders", "Special Orders"));

                // BUILT-IN TV CHANNEL: Qi Quests - Shows the vanilla Qi Special Orders board
                if (Game1.player.eventsSeen.Contains("10040609"))
                    choices.Add(new Response("specialordersqi", "Qi Quests"));

                // Leave is added last so it stays at the bottom of the list after any optional
                // channels.
                choices.Add(new Response("(Leave)", Game1.content.LoadString("Strings\\StringsFromCSFiles:Letter.cs.2072")));
                // Answers go to TV.selectChannel, so vanilla keys keep their normal behaviour and
                // the custom keys are handled by the postfix on that method.
                Game1.currentLocation.createQuestionDialogue(Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13109"), choices.ToArray(), __instance.selectChannel);
                __result = true;
            }                
        }

        /// <summary>
        /// Postfix on TV.selectChannel; vanilla does its own handling first, then only the custom
        /// answer keys open a menu here.
        /// </summary>
        public static void HandleCustomChannelLogic(TV __instance, Farmer who, string answer)
        {
            // BILLBOARD CHANNEL LOGIC: Refreshes the daily quest and shows the vanilla billboard
            if (answer == "billboard")
            {
                Game1.activeClickableMenu = null;
                // The quest of the day is refreshed before the board is built only when none is
                // posted, so a quest the player already accepted or finished is not replaced.
                if (Game1.questOfTheDay == null)
                    Game1.RefreshQuestOfTheDay();
                Game1.activeClickableMenu = new Billboard(forQuests: true);
            }

            // CALENDAR CHANNEL LOGIC: Shows the vanilla calendar
            if (answer == "calendar")
            {
                Game1.activeClickableMenu = null;
                Game1.activeClickableMenu = new Billboard(forQuests: false);
            }

            // SPECIAL ORDERS LOGIC: Shows the vanilla Special Orders board
            if (answer == "specialorders")
            {
                Game1.activeClickableMenu = new SpecialOrdersBoard("");
            }

            // QI QUESTS LOGIC: Shows the vanilla Qi Special Orders board
            if (answer == "specialordersqi")
            {
                Game1.activeClickableMenu = new SpecialOrdersBoard("Qi");
            }
        }
    }
}
