using StardewModdingAPI;
using System;

namespace LevelUpTogether
{
    /// <summary>
    /// Interface for Generic Mod Config Menu API.
    /// </summary>
    public interface IGenericModConfigMenuApi
    {
        /// <summary>
        /// SMAPI maps this interface onto the menu mod's API by member signature, so names and
        /// parameter lists must match it.
        /// </summary>
        void Register(IManifest mod, Action reset, Action save, bool titleScreenOnly = false);
        void AddBoolOption(IManifest mod, Func<bool> getValue, Action<bool> setValue, Func<string> name, Func<string> tooltip = null, string fieldId = null);
    }
}
