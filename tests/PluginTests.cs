/*
 * Drives the plug-in through the frame loop of Engine: a fixed item database is built once, each
 * test loads the plug-in afresh as host, adds characters and plays frames of set lengths, then
 * reads hands, worn packs, the item pool, the settings and the text the window drew. SpawnerTests
 * set the pool by hand after the first frame, and WindowTests click controls by their text.
 */
using System.Linq;
using Photon.Pun;
using RandomItemGenerating;
using UnityEngine;
using Xunit;
using Gui = RandomItemGeneratingGUI.RandomItemGeneratingGUI;

// ItemSpawner reads the item database once per process, so all tests share one and run in turn.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game's and the loader's part: a room this client hosts, the plug-in loaded afresh each test.
static class Game
{
    /// <summary>
    /// Runs once, on first use of Game; ids follow list position, so the two Pawns share a name but
    /// not an id, giving the duplicate filter a repeat to drop.
    /// </summary>
    static Game()
    {
        string[] names = { "Rope", "Flare", "Skull", "ScoutsHonor", "GoldenGrapplingHook", "Cheat Compass 1", "Backpack", "Fannypack", "Pawn", "Pawn" };
        for (int i = 0; i < names.Length; i++)
        {
            GameObject prefab = new GameObject(names[i]);
            // The Backpack component is what Player.AddItem checks to put Backpack and Fannypack
            // into the backpack slot.
            if (names[i].EndsWith("pack")) prefab.AddComponent<Backpack>();
            Item item = prefab.AddComponent<Item>();
            item.itemID = (ushort)i;
            ItemDatabase.Instance.Objects.Add(item);
        }
    }

    /// <summary>
    /// Takes the first match, so "Pawn" gives the lower id; an unknown name makes First throw.
    /// </summary>
    public static Item[] Items(params string[] names) => names.Select(name => ItemDatabase.Instance.Objects.First(item => item.name == name)).ToArray();

    public static void Load()
    {
        // Dropping the last test's behaviours and coroutines keeps them from ticking and lets
        // FindObjectOfType find only this load's spawner; the clock is not reset, so every timing
        // is relative.
        Engine.Reset();
        Character.AllCharacters.Clear();
        PhotonNetwork.IsConnected = true;
        PhotonNetwork.LocalPlayer.IsMasterClient = true;
        // Adding the component runs Plugin's Awake at once, while each behaviour's Start waits for
        // the next Frame.
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    public static Character AddCharacter(params string[] holding)
    {
        Character character = new GameObject("Player").AddComponent<Character>();
        Character.localCharacter ??= character;
        // Null data makes AddItem create fresh data, plus a BackpackData entry for a pack; three
        // Ropes fill every hand slot.
        foreach (Item item in Items(holding)) character.player.AddItem(item.itemID, null, out _);
        return character;
    }

    public static string[] Hands(Character character) => Names(character.player.itemSlots);

    public static string[] Pack(Character character)
    {
        // Needs a worn pack: with the backpack slot empty its data is null and this throws.
        character.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackData, out BackpackData pack);
        return Names(pack.itemSlots);
    }

    private static string[] Names(ItemSlot[] slots) => slots.Select(slot => slot.GetPrefabName()).ToArray();
}

public class PluginTests
{
    [Fact]
    public void LoadingBindsTheSettingsAndCreatesTheHostObject()
    {
        Game.Load();

        GameObject host = Object.FindObjectOfType<ItemSpawner.ItemSpawner>().gameObject;
        Assert.Equal("ItemSpawnerHost", host.name);
        Assert.NotNull(host.GetComponent<Gui>());
        Assert.Equal(KeyCode.F1, Plugin.toggleKey);
        Assert.Equal(30, Plugin.SpawnIntervalSeconds);
        Assert.False(Plugin.sameItemForAll || Plugin.addToBackpackNext);
        Assert.True(Plugin.removeDuplicateChessPieces && Plugin.removeProblematicItems);
        // Only the start of the default list is checked; WindowTests show that it ends with
        // ClimbingChalk.
        Assert.StartsWith("ScoutsHonor;Skull;Cheat Compass 1;", Plugin.disabledItems);
    }
}

public class SpawnerTests
{
    private static readonly string[] emptyHands = new string[3];

    public SpawnerTests()
    {
        // The first frame starts the spawner; its first tick finds no characters yet.
        Game.Load();
        Engine.Frame(0);
    }

    [Fact]
    public void EachTickGivesEveryAliveCharacterOneItemOnTheMasterClientOnly()
    {
        Character first = Game.AddCharacter(), second = Game.AddCharacter(), dead = Game.AddCharacter(), passedOut = Game.AddCharacter();
        dead.data.dead = true;
        passedOut.data.fullyPassedOut = true;
        // The window's Start built its pool in the first frame and rebuilds only on window
        // changes, so a pool set now is kept.
        Gui.spawningRandomItemPool = Game.Items("Rope");

        // The first tick ran at load, so ticks come 30 seconds apart: nothing at 29, a Rope at 30
        // and another at 60.
        Engine.Frame(29);
        Assert.Equal(emptyHands, Game.Hands(first));
        Engine.Frame(1);
        Engine.Frame(30);
        Assert.Equal(new[] { "Rope", "Rope", null }, Game.Hands(first));
        Assert.Equal(new[] { "Rope", "Rope", null }, Game.Hands(second));
        Assert.Equal(emptyHands, Game.Hands(dead));
        Assert.Equal(emptyHands, Game.Hands(passedOut));

        // Nothing off the master client, nor from an empty pool.
        PhotonNetwork.LocalPlayer.IsMasterClient = false;
        Engine.Frame(30);
        PhotonNetwork.LocalPlayer.IsMasterClient = true;
        Gui.spawningRandomItemPool = new Item[0];
        Engine.Frame(30);
        Assert.Equal(new[] { "Rope", "Rope", null }, Game.Hands(first));
    }

    [Fact]
    public void SameItemForAllGivesEveryoneTheItemRolledOnce()
    {
        Character[] characters = { Game.AddCharacter(), Game.AddCharacter(), Game.AddCharacter() };
        // Setting the pool directly lets Skull in past the filters; with no pack in it, three
        // ticks fill exactly the three hand slots.
        Gui.spawningRandomItemPool = Game.Items("Rope", "Flare", "Skull", "Pawn");
        Plugin.sameItemForAll = true;

        for (int tick = 0; tick < 3; tick++) Engine.Frame(30);

        Assert.All(characters, character => Assert.Equal(Game.Hands(characters[0]), Game.Hands(character)));
    }

    [Fact]
    public void ABackpackIsWornAndFullHandsFillAWornBackpackOrTheFannypacksFirstTwoSlots()
    {
        Character empty = Game.AddCharacter();
        Character withBackpack = Game.AddCharacter("Rope", "Rope", "Rope", "Backpack");
        Character withFannypack = Game.AddCharacter("Rope", "Rope", "Rope", "Fannypack");
        // With only Backpack in the pool, the empty character wears the first one, while full
        // hands and a worn pack take nothing until addToBackpackNext is on.
        Gui.spawningRandomItemPool = Game.Items("Backpack");

        Engine.Frame(30);
        Assert.Equal("Backpack", empty.player.backpackSlot.GetPrefabName());
        Assert.Equal(emptyHands, Game.Hands(empty));
        Assert.Equal(new string[4], Game.Pack(withBackpack));

        Plugin.addToBackpackNext = true;
        for (int tick = 0; tick < 4; tick++) Engine.Frame(30);
        Assert.Equal(Enumerable.Repeat("Backpack", 4), Game.Pack(withBackpack));
        // Every BackpackData here has four slots, yet the Fannypack holds two, so that limit comes
        // from the plug-in.
        Assert.Equal(new[] { "Backpack", "Backpack", null, null }, Game.Pack(withFannypack));
    }
}

public class WindowTests
{
    private static string[] Pool() => Gui.spawningRandomItemPool.Select(item => item.name).ToArray();

    [Fact]
    public void ThePoolLeavesOutDisabledProblematicAndRepeatedNamesWhileTheirFiltersAreOn()
    {
        Game.Load();
        // Set before the first frame, so the window's Start builds from this list instead of the
        // defaults.
        Plugin.disabledItems = "Cheat Compass 1;Flare";

        Engine.Frame(0);
        Assert.Equal(new[] { "Rope", "Backpack", "Fannypack", "Pawn" }, Pool());

        string[] unfiltered = { "Rope", "Skull", "ScoutsHonor", "GoldenGrapplingHook", "Backpack", "Fannypack", "Pawn", "Pawn" };
        // Update shows the window before OnGUI draws it, so the key and the click work in one
        // frame; seven names remain, the second Pawn still cut.
        Engine.Frame(0, KeyCode.F1, "Exclude problematic items");
        Assert.Equal(unfiltered.Take(7), Pool());
        Engine.Frame(0, KeyCode.None, "Filter duplicate items");
        Assert.Equal(unfiltered, Pool());
    }

    [Fact]
    public void TheToggleKeyShowsTheWindowWhereAnItemToggleDisablesTheItem()
    {
        Game.Load();
        Engine.Frame(0);
        Assert.Empty(Engine.Screen);

        Engine.Frame(0, KeyCode.F1);
        Assert.Contains("[x] Rope", Engine.Screen);
        Assert.Contains("[ ] Skull", Engine.Screen);

        Engine.Frame(0, KeyCode.None, "Rope");
        // The string is rejoined from the split list, so default names missing from the database,
        // such as ClimbingChalk, stay and Rope goes last.
        Assert.EndsWith(";ClimbingChalk;Rope", Plugin.disabledItems);
        Assert.DoesNotContain("Rope", Pool());

        Engine.Frame(0, KeyCode.None, "Rope");
        Assert.EndsWith(";ClimbingChalk", Plugin.disabledItems);
        Assert.Contains("Rope", Pool());

        Engine.Frame(0, KeyCode.F1);
        // F1 hides the window in Update, before OnGUI, so this frame draws nothing.
        Assert.Empty(Engine.Screen);
    }
}
