/*
 * Loads as a BepInEx plugin. Awake first binds every setting, then publishes Instance and Log. It
 * then creates a persistent GameObject carrying the ItemSpawner and GUI components and applies
 * Harmony patches. The settings sit in private ConfigEntry fields, and other classes reach them
 * through static properties that go through Instance. Those properties therefore work only after
 * Awake has run, and writing one writes the bound config value.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using ItemSpawner;
using Photon.Pun;
using RandomItemGeneratingGUI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static UnityEngine.GraphicsBuffer;
namespace RandomItemGenerating;


/// <summary>
/// The GUID and version here repeat Id and Version below, so they have to be changed together.
/// </summary>
[BepInPlugin("com.Zalnevo.RandomItemGenerating", "RandomItemGenerating", "1.1.2")]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Per-instance entries; other classes can reach them only through the static properties below.
    /// </summary>
    private ConfigEntry<int> configSpawnIntervalSeconds;
    private ConfigEntry<bool> configSameItemForAll;
    private ConfigEntry<bool> configRemoveDuplicateChessPieces;
    private ConfigEntry<bool> configRemoveProblematicItems;
    private ConfigEntry<bool> configAddToBackpackNext; 
    private ConfigEntry<string> configDisabledItems;
    private ConfigEntry<KeyCode> configToggleKey;

    public const string Id = "com.Zalnevo.RandomItemGenerating";

    public static string Name => "RandomItemGenerating";

    public static string Version => "1.1.2";

    public static int SpawnIntervalSeconds
    {
        // Values written here go through the 5–300 range attached in Awake, which BepInEx clamps,
        // so setting 2 stores 5.
        get => Instance.configSpawnIntervalSeconds.Value;
        set => Instance.configSpawnIntervalSeconds.Value = value;
    }

    public static bool sameItemForAll
    {
        get => Instance.configSameItemForAll.Value;
        set => Instance.configSameItemForAll.Value = value;
    }

    public static bool removeDuplicateChessPieces
    {
        get => Instance.configRemoveDuplicateChessPieces.Value;
        set => Instance.configRemoveDuplicateChessPieces.Value = value;
    }

    public static bool removeProblematicItems
    {
        get => Instance.configRemoveProblematicItems.Value;
        set => Instance.configRemoveProblematicItems.Value = value;
    }

    public static bool addToBackpackNext
    {
        get => Instance.configAddToBackpackNext.Value;
        set => Instance.configAddToBackpackNext.Value = value;
    }
    public static string disabledItems
    {
        get => Instance.configDisabledItems.Value;
        set => Instance.configDisabledItems.Value = value;
    }

    /// <summary>
    /// Has no setter, so unlike the other settings it cannot be changed through Plugin.
    /// </summary>
    public static KeyCode toggleKey
    {
        get => Instance.configToggleKey.Value;
    }

    /// <summary>
    /// A static handle on the inherited instance Logger, so other classes can log without a
    /// Plugin reference.
    /// </summary>
    internal static ManualLogSource Log { get; private set; } = null!;

    public static Plugin Instance { get; private set; }=null!;

    private void Awake()
    {
        // Section and key strings are what identify saved values in the config file. Renaming one,
        // even a key that differs from its property name, leaves existing users back on the
        // default.
        configToggleKey = Config.Bind<KeyCode>(
        "General",                                         // Section
       "ToggleKey",                               // Key
        KeyCode.F1,                                     // Default
        "The button to toggle the Configuration GUI."       // Description
        );

        // Defaults to 30 seconds. The range check also clamps out-of-range values that come from
        // the file.
        configSpawnIntervalSeconds = Config.Bind(
            "General",                                     // Section
            "SpawnTimerSeconds",                           // Key
            30,                                            // Default
            new ConfigDescription(                          // (Optional) Validation
                "The interval (in seconds) between item spawns.",
                new AcceptableValueRange<int>(5, 300)
            )
        );

        // Read by SpawnARandomItem to reuse the first character's draw for everyone in a cycle.
        configSameItemForAll = Config.Bind<bool>(
        "General",                             // Section
        "SameItemForAll",                      // Key
        false,                                 // Default value
        "If true, all players receive the same item ID for the current spawn cycle."  // Description
        );

        configRemoveDuplicateChessPieces = Config.Bind<bool>(
        "General",                             // Section
        "Filter&DisableUnusedDuplicateItems",  // Key
         true,                                 // Default value
        "If true, this will filter and remove all duplicate chess pieces from the random spawn item pool"  // Description
        );

        configRemoveProblematicItems = Config.Bind<bool>(
        "General",                               // Section
        "ExlcudeProblematicItems",              // Key
        true,                                   // Default value
        "If true, this will filter and remove the Skull, Golden Grappling Hook, and Scouts Honor from random spawn item pool"  // Description
        );

        configAddToBackpackNext = Config.Bind<bool>(
        "General",                             // Section
        "AddToBackpackAndFannypack",                      // Key
        false,                                 // Default value
        "If true, Items will also spawn in empty backpack or fannypack slots"  // Description
        );

        // The default is a single string with item names separated by semicolons.
        configDisabledItems = Config.Bind(
        "General",                             // Section
        "DisabledItems",                              // Key
        "ScoutsHonor;Skull;Cheat Compass 1;Cheat Compass;Warp Compass;ScoutmasterSoul;RitualDagger;Passport;ClimbingChalk",                           // Default
        "A list of all the items that are disabled"      // Description
        );

        // BepInEx stuff

        Instance = this;
        // Instance and Log are both set before the host components are created, so the spawner's
        // Start can log and read settings.
        Log = Logger;
        Log.LogInfo($"Plugin {Name} is loaded!");

        // Create host GameObject
        GameObject host = new GameObject("ItemSpawnerHost");

        // Add both MonoBehaviours
        host.AddComponent<ItemSpawner.ItemSpawner>();
        host.AddComponent<RandomItemGeneratingGUI.RandomItemGeneratingGUI>();
        // Keeps the host across scene loads, so the spawn coroutine and GUI are not destroyed on a
        // scene change.
        DontDestroyOnLoad(host);

        var harmony = new Harmony(Id);
        // PatchAll applies every Harmony patch class found in this assembly under this plugin's
        // Id.
        harmony.PatchAll();
    }
}
