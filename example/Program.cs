// Plays the loader's and the game's part for both mods on a save file (example/save.json unless a
// path is given): loads the mods with the config menu replacement installed, then plays the day of
// the save's host.
using GenericModConfigMenu;
using Newtonsoft.Json;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Menus;
using StardewValley.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

const string LevelUp = "LevelUpTogether";
var host = new ModHost();
var menu = new ConfigMenu();
// The menu goes into the host's API table before any mod loads or GameLaunched is raised, so a mod
// that asks GetApi for this unique ID gets this object rather than null.
host.Apis[ConfigMenu.UniqueID] = menu;
foreach (string mod in new[] { "BillboardTV", LevelUp })
    host.Load(Path.Combine(AppContext.BaseDirectory, "Mods", mod));
// Options below looks up the mod's page by ID and throws when none is registered, so the listing
// has to come after GameLaunched.
host.Raise(e => e.GameLaunched, new GameLaunchedEventArgs());
Console.WriteLine("Config menu, Level Up Together:");
foreach (var (name, value) in menu.Options(LevelUp))
    Console.WriteLine($"  {name}: {value}");

// A path given as the first argument replaces save.json beside the program; the save's first
// farmer becomes the player, so Farmers must not be empty.
var save = JsonConvert.DeserializeObject<Save>(File.ReadAllText(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "save.json")));
(Game1.season, Game1.dayOfMonth, Game1.stats, Game1.farmers, Game1.player) = (save.Season, save.DayOfMonth, save.Stats, save.Farmers, save.Farmers[0]);
(Context.IsWorldReady, Context.IsMainPlayer, Context.IsMultiplayer) = (true, true, save.Multiplayer);
Console.WriteLine($"\n{save.Season} {save.DayOfMonth} ({Game1.shortDayNameFromDayOfSeason(save.DayOfMonth)}), day {save.Stats.DaysPlayed}, {(save.Multiplayer ? "multiplayer" : "single player")}");

// Each option is set by its menu label through the setter the mod registered, and Set throws
// unless exactly one option has that label; menu.Save then runs the mod's save callback once, as
// the menu's save button would.
foreach (var (name, value) in save.Options)
{
    menu.Set(LevelUp, name, value);
    Console.WriteLine($"Config menu: {name} set to {value}");
}
menu.Save(LevelUp);
host.Raise(e => e.SaveLoaded, new SaveLoadedEventArgs());

var tv = new TV();
// With no menu open, checkForAction opens the channel question as a DialogueBox, which the cast
// below relies on.
tv.checkForAction(Game1.player);
var question = (DialogueBox)Game1.activeClickableMenu;
Console.WriteLine($"\n{Game1.player.Name} uses the TV: {question.question}");
foreach (var response in question.responses)
    Console.WriteLine($"  {response.responseKey}: {response.responseText}");
// answer closes the box before the TV's answer handler runs, so any menu open afterward was opened
// by that handler.
question.answer(save.Channel);
var open = Game1.activeClickableMenu;
Console.WriteLine($"Picked {save.Channel}: " + (open == null ? $"no menu, the TV shows {tv.channel}" : $"{open.GetType().Name} {JsonConvert.SerializeObject(open)}"));

Console.WriteLine("\nDay ends.");
// DayEnding handlers may queue mod messages; Deliver raises each one as every other farmer playing
// a farmhand and restores the player afterward, so the second listing shows what the messages
// changed.
host.Raise(e => e.DayEnding, new DayEndingEventArgs());
foreach (var message in Game1.hudMessages)
    Console.WriteLine($"HUD: {message.message}");
PrintFarmers();
Console.WriteLine($"\nDelivering {host.Messages.Count} mod message(s) to the farmhands.");
host.Deliver();
PrintFarmers();

static void PrintFarmers()
{
    Console.WriteLine("Farmer: levels / experience (farming fishing foraging mining combat luck)");
    foreach (var farmer in Game1.getAllFarmers())
        Console.WriteLine($"  {farmer.Name} ({farmer.UniqueMultiplayerID}): {string.Join(" ", Enumerable.Range(0, 6).Select(farmer.getEffectiveSkillLevel))} / {string.Join(" ", farmer.experiencePoints)}");
}

class Save
{
    public Season Season { get; set; }
    public int DayOfMonth { get; set; }
    public Stats Stats { get; set; }
    public bool Multiplayer { get; set; }
    public List<Farmer> Farmers { get; set; }
    public Dictionary<string, bool> Options { get; set; }
    public string Channel { get; set; }
}
