// A small working replacement of the config menu mod (unique ID spacechase0.GenericModConfigMenu):
// it keeps each mod's options, and a caller lists, sets, saves and resets them as a player does in
// its menu. Nothing is drawn.
using StardewModdingAPI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericModConfigMenu
{
    public class ConfigMenu
    {
        public const string UniqueID = "spacechase0.GenericModConfigMenu";

        private class Page
        {
            public Action Reset;
            public Action Save;
            public List<(Func<string> Name, Func<bool> Get, Action<bool> Set)> Options = new List<(Func<string>, Func<bool>, Action<bool>)>();
        }

        private readonly Dictionary<string, Page> pages = new Dictionary<string, Page>();

        public void Register(IManifest mod, Action reset, Action save, bool titleScreenOnly = false)
            => pages[mod.UniqueID] = new Page { Reset = reset, Save = save };

        public void AddBoolOption(IManifest mod, Func<bool> getValue, Action<bool> setValue, Func<string> name, Func<string> tooltip = null, string fieldId = null)
            => pages[mod.UniqueID].Options.Add((name, getValue, setValue));

        /// <summary>The mod's options with their current values, in the order they were added.</summary>
        public List<(string Name, bool Value)> Options(string modID)
            => pages[modID].Options.Select(o => (o.Name(), o.Get())).ToList();

        public void Set(string modID, string name, bool value)
            => pages[modID].Options.Single(o => o.Name() == name).Set(value);

        public void Save(string modID) => pages[modID].Save();

        public void Reset(string modID) => pages[modID].Reset();
    }
}
