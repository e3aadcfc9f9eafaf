namespace LevelUpTogether
{
    /// <summary>
    /// Configuration class for Level Up Together mod.
    /// Defines which skills to synchronize and additional options.
    /// </summary>
    public class ModConfig
    {
        /// <summary>Whether to sync Farming skill</summary>
        public bool SyncFarming { get; set; } = true;
        
        /// <summary>Whether to sync Mining skill</summary>
        public bool SyncMining { get; set; } = true;
        
        /// <summary>Whether to sync Foraging skill</summary>
        public bool SyncForaging { get; set; } = true;
        
        /// <summary>Whether to sync Fishing skill</summary>
        public bool SyncFishing { get; set; } = true;
        
        /// <summary>Whether to sync Combat skill</summary>
        public bool SyncCombat { get; set; } = true;
        
        /// <summary>Whether to sync Luck skill</summary>
        public bool SyncLuck { get; set; } = true;
        
        /// <summary>Whether the mod is enabled</summary>
        public bool ModEnabled { get; set; } = true;
        
        /// <summary>Whether to enable the mod in single-player mode for testing</summary>
        public bool EnableInSinglePlayer { get; set; } = false;
        
        /// <summary>Whether to show sync notifications to players</summary>
        public bool ShowSyncMessages { get; set; } = true;
    }
}
