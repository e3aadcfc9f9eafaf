/*
 * Drives the TV through its question box and checks which channels it offers and what each choice
 * opens. Each test starts a fresh world with World.Start, marks events as seen on the host, and
 * reads the open menu from Game1.activeClickableMenu.
 */
using StardewValley;
using StardewValley.Menus;
using StardewValley.Objects;
using System.Linq;
using Xunit;

namespace Tests
{
    public class BillboardTvTests
    {
        private static string[] Channels()
            => ((DialogueBox)Game1.activeClickableMenu).responses.Select(r => r.responseKey).ToArray();

        /// <summary>
        /// Clears the open menu first, since checkForAction shows the question only when no menu is
        /// open; returns whatever menu the answer left open, or null.
        /// </summary>
        private static IClickableMenu Pick(TV tv, string key)
        {
            Game1.activeClickableMenu = null;
            tv.checkForAction(Game1.player);
            ((DialogueBox)Game1.activeClickableMenu).answer(key);
            return Game1.activeClickableMenu;
        }

        [Fact]
        public void ChannelQuestionFollowsTheDay()
        {
            var (host, _) = World.Start();
            host.eventsSeen.Add("15389722");
            var tv = new TV();
            Assert.True(tv.checkForAction(host));
            // With this one event seen, the question lists these seven keys in this order.
            Assert.Equal(new[] { "Weather", "Fortune", "Livin'", "calendar", "billboard", "specialorders", "(Leave)" }, Channels());

            host.eventsSeen.Add("10040609");
            Game1.activeClickableMenu = null;
            tv.checkForAction(host);
            // The second event adds the Qi board right after the plain one; [^3..] takes the last
            // three keys.
            Assert.Equal(new[] { "specialorders", "specialordersqi", "(Leave)" }, Channels()[^3..]);
        }

        [Fact]
        public void ProbeOrOtherMenuShowsNoQuestion()
        {
            var (host, _) = World.Start();
            var tv = new TV();
            Assert.True(tv.checkForAction(host, justCheckingForActivity: true));
            Assert.Null(Game1.activeClickableMenu);

            var other = new SpecialOrdersBoard("");
            Game1.activeClickableMenu = other;
            Assert.True(tv.checkForAction(host));
            Assert.Same(other, Game1.activeClickableMenu);
        }

        [Fact]
        public void PickingAChannelOpensItsBoard()
        {
            var (host, _) = World.Start();
            host.eventsSeen.UnionWith(new[] { "15389722", "10040609" });
            var tv = new TV();
            // With no quest posted, opening the quest board must still give it a quest, and that
            // same quest becomes the day's.
            Game1.questOfTheDay = null;
            var billboard = Assert.IsType<Billboard>(Pick(tv, "billboard"));
            Assert.True(billboard.forQuests);
            Assert.NotNull(billboard.quest);
            Assert.Equal(Game1.questOfTheDay, billboard.quest);
            // A quest of the day already posted, and maybe accepted, stays on the board.
            Game1.questOfTheDay = "Slay monsters (accepted)";
            Assert.Equal("Slay monsters (accepted)", Assert.IsType<Billboard>(Pick(tv, "billboard")).quest);
            Assert.False(Assert.IsType<Billboard>(Pick(tv, "calendar")).forQuests);
            Assert.Equal("", Assert.IsType<SpecialOrdersBoard>(Pick(tv, "specialorders")).boardType);
            Assert.Equal("Qi", Assert.IsType<SpecialOrdersBoard>(Pick(tv, "specialordersqi")).boardType);

            // A channel with no board of its own opens nothing and is left to the TV, which
            // records the key.
            Assert.Null(Pick(tv, "Weather"));
            Assert.Equal("Weather", tv.channel);
        }
    }
}
