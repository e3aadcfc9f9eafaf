// Plain stand-in for the game (StardewValley): only the members the two mods call, plus the state
// the host and a run set. Menus are plain objects that keep what they were built with; nothing is
// drawn, and the game's strings are not here: a string's asset path stands for its text.
using Microsoft.Xna.Framework;
using StardewValley.Menus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace StardewValley
{
    public enum Season { Spring, Summer, Fall, Winter }

    public class WorldDate
    {
        public Season Season { get; set; }
        public int DayOfMonth { get; set; }
    }

    public class Stats
    {
        public uint DaysPlayed { get; set; }
        public Dictionary<string, uint> Values { get; set; } = new Dictionary<string, uint>();

        public uint Get(string key) => Values.TryGetValue(key, out uint value) ? value : 0U;
    }

    public class LocalizedContentManager
    {
        /// <summary>
        /// Returns the asset path itself as the text, where the game's content manager returns the
        /// loaded translated string.
        /// </summary>
        public string LoadString(string path) => path;
    }

    public class Game1
    {
        public static Farmer player;
        public static List<Farmer> farmers = new List<Farmer>();
        public static GameLocation currentLocation = new GameLocation();
        public static IClickableMenu activeClickableMenu;
        public static Season season;
        public static int dayOfMonth = 1;
        public static Stats stats = new Stats();
        public static LocalizedContentManager content = new LocalizedContentManager();
        public static string questOfTheDay;
        public static List<HUDMessage> hudMessages = new List<HUDMessage>();

        private static readonly string[] DayNames = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
        /// <summary>
        /// The game's quest of the day is a Quest object; this stub keeps only a text picked from
        /// these four, seeded with the days played.
        /// </summary>
        private static readonly string[] Quests = { "Deliver an item", "Gather resources", "Slay monsters", "Catch a fish" };

        public static WorldDate Date => new WorldDate { Season = season, DayOfMonth = dayOfMonth };

        /// <summary>Day 1 of a season is a Monday.</summary>
        public static string shortDayNameFromDayOfSeason(int dayOfSeason) => DayNames[(dayOfSeason - 1) % 7];

        /// <summary>Chooses the day's quest, which the quest billboard then holds.</summary>
        public static void RefreshQuestOfTheDay()
            => questOfTheDay = $"{Quests[new Random((int)stats.DaysPlayed).Next(Quests.Length)]} (day {stats.DaysPlayed})";

        public static IEnumerable<Farmer> getAllFarmers() => farmers;

        public static void addHUDMessage(HUDMessage message) => hudMessages.Add(message);
    }

    public class HUDMessage
    {
        public string message;
        public int whatType;

        public HUDMessage(string message, int whatType)
        {
            this.message = message;
            this.whatType = whatType;
        }
    }

    public class Character
    {
        public string Name { get; set; }
    }

    public class NPC : Character { }

    /// <summary>A farmer; each skill's level follows from its experience points.</summary>
    public class Farmer : Character
    {
        private static readonly int[] LevelPoints = { 100, 380, 770, 1300, 2150, 3300, 4800, 6900, 10000, 15000 };

        public long UniqueMultiplayerID { get; set; }
        public HashSet<string> mailReceived = new HashSet<string>();
        public HashSet<string> eventsSeen = new HashSet<string>();
        public int[] experiencePoints = new int[6];
        public List<Point> newLevels = new List<Point>();

        public int FarmingLevel => getEffectiveSkillLevel(0);
        public int FishingLevel => getEffectiveSkillLevel(1);
        public int ForagingLevel => getEffectiveSkillLevel(2);
        public int MiningLevel => getEffectiveSkillLevel(3);
        public int CombatLevel => getEffectiveSkillLevel(4);
        public int LuckLevel => getEffectiveSkillLevel(5);

        /// <summary>
        /// Levels here are counted from experience against these thresholds, so writing
        /// experiencePoints directly changes levels; in the game each skill's level is a stored
        /// field that gainExperience raises, and the effective level adds buffs.
        /// </summary>
        public int getEffectiveSkillLevel(int whichSkill) => LevelPoints.Count(points => experiencePoints[whichSkill] >= points);

        /// <summary>Adds the points, and a level-up notice for each level they reach.</summary>
        public void gainExperience(int which, int howMuch)
        {
            int level = getEffectiveSkillLevel(which);
            experiencePoints[which] += howMuch;
            while (level < getEffectiveSkillLevel(which))
                newLevels.Add(new Point(which, ++level));
        }
    }

    public class Response
    {
        public string responseKey;
        public string responseText;

        public Response(string responseKey, string responseText)
        {
            this.responseKey = responseKey;
            this.responseText = responseText;
        }
    }

    public class GameLocation
    {
        public delegate void afterQuestionBehavior(Farmer who, string whichAnswer);

        public void createQuestionDialogue(string question, Response[] answerChoices, afterQuestionBehavior afterDialogueBehavior, NPC speaker = null)
            => Game1.activeClickableMenu = new DialogueBox(question, answerChoices, afterDialogueBehavior);
    }
}

namespace StardewValley.Menus
{
    public abstract class IClickableMenu { }

    public class DialogueBox : IClickableMenu
    {
        public readonly string question;
        public readonly Response[] responses;
        private readonly GameLocation.afterQuestionBehavior afterQuestion;

        public DialogueBox(string question, Response[] responses, GameLocation.afterQuestionBehavior afterQuestion)
        {
            this.question = question;
            this.responses = responses;
            this.afterQuestion = afterQuestion;
        }

        /// <summary>Gives an answer as the player's click does: the box closes, then the answer goes to the question's behaviour.</summary>
        public void answer(string responseKey)
        {
            if (Game1.activeClickableMenu == this)
                Game1.activeClickableMenu = null;
            afterQuestion(Game1.player, responseKey);
        }
    }

    public class Billboard : IClickableMenu
    {
        public readonly bool forQuests;
        public readonly string quest;

        public Billboard(bool forQuests = false)
        {
            this.forQuests = forQuests;
            if (forQuests)
                quest = Game1.questOfTheDay;
        }
    }

    public class SpecialOrdersBoard : IClickableMenu
    {
        public readonly string boardType;

        public SpecialOrdersBoard(string boardType = "")
        {
            this.boardType = boardType;
        }
    }
}

namespace StardewValley.Objects
{
    public class TV
    {
        /// <summary>The last channel key the TV was given.</summary>
        public string channel;

        /// <summary>Always true; unless only probing, opens the channel question when no other menu is open.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool checkForAction(Farmer who, bool justCheckingForActivity = false)
        {
            if (!justCheckingForActivity && Game1.activeClickableMenu == null)
            {
                // Only these three choices are offered; the game also adds show channels on
                // certain days of the week.
                var choices = new[]
                {
                    new Response("Weather", Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13104")),
                    new Response("Fortune", Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13107")),
                    new Response("(Leave)", Game1.content.LoadString("Strings\\StringsFromCSFiles:Letter.cs.2072")),
                };
                Game1.currentLocation.createQuestionDialogue(Game1.content.LoadString("Strings\\StringsFromCSFiles:TV.cs.13109"), choices, selectChannel);
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void selectChannel(Farmer who, string answer)
        {
            channel = answer;
        }
    }
}
