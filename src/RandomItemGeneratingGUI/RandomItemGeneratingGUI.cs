using System;
using System.Collections.Generic;
using System.Linq;
using RandomItemGenerating;
using UnityEngine;

namespace RandomItemGeneratingGUI
{
    /// <summary>
    /// Configuration window, shown and hidden with Plugin.toggleKey: edits the settings and keeps
    /// the filtered pool that the spawner draws from.
    /// </summary>
    public class RandomItemGeneratingGUI : MonoBehaviour
    {
        /// <summary>
        /// The items the spawner gives out; empty until the window starts.
        /// </summary>
        public static Item[] spawningRandomItemPool = new Item[0];

        // Left out by ExlcudeProblematicItems, named as in the DisabledItems defaults.
        private static readonly string[] problematicItems = { "Skull", "GoldenGrapplingHook", "ScoutsHonor" };

        private bool showWindow;
        private Rect windowRect = new Rect(20, 20, 400, 600);
        private Vector2 scrollPosition;

        void Start()
        {
            BuildPool();
        }

        void Update()
        {
            if (Input.GetKeyDown(Plugin.toggleKey)) showWindow = !showWindow;
        }

        void OnGUI()
        {
            if (showWindow) windowRect = GUILayout.Window(0, windowRect, DrawWindow, "RandomItemGenerating");
        }

        private void DrawWindow(int id)
        {
            GUILayout.Label($"Spawn timer: {Plugin.SpawnIntervalSeconds} seconds");
            Plugin.SpawnIntervalSeconds = (int)GUILayout.HorizontalSlider(Plugin.SpawnIntervalSeconds, 5, 300);
            Plugin.sameItemForAll = GUILayout.Toggle(Plugin.sameItemForAll, "Same item for all");
            Plugin.addToBackpackNext = GUILayout.Toggle(Plugin.addToBackpackNext, "Add to backpack and fannypack");

            bool removeDuplicates = GUILayout.Toggle(Plugin.removeDuplicateChessPieces, "Filter duplicate items");
            bool removeProblematic = GUILayout.Toggle(Plugin.removeProblematicItems, "Exclude problematic items");
            bool poolChanged = removeDuplicates != Plugin.removeDuplicateChessPieces || removeProblematic != Plugin.removeProblematicItems;
            Plugin.removeDuplicateChessPieces = removeDuplicates;
            Plugin.removeProblematicItems = removeProblematic;

            // One toggle per item name, on while the name is not disabled.
            List<string> disabled = DisabledNames();
            bool disabledChanged = false;
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            foreach (string name in ItemSpawner.ItemSpawner.randomItemPool.Select(item => item.name).Distinct())
            {
                bool enabled = !disabled.Contains(name);
                if (GUILayout.Toggle(enabled, name) == enabled) continue;
                if (enabled) disabled.Add(name);
                else disabled.Remove(name);
                disabledChanged = true;
            }
            GUILayout.EndScrollView();

            if (disabledChanged) Plugin.disabledItems = string.Join(";", disabled);
            if (poolChanged || disabledChanged) BuildPool();
        }

        // DisabledItems is split on semicolons only, so names keep their spaces.
        private static List<string> DisabledNames() =>
            Plugin.disabledItems.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();

        /// <summary>
        /// Every item in the game, less the disabled names, and as asked the problematic and repeated ones.
        /// </summary>
        private static void BuildPool()
        {
            List<string> excluded = DisabledNames();
            if (Plugin.removeProblematicItems) excluded.AddRange(problematicItems);
            HashSet<string> seen = new HashSet<string>();
            spawningRandomItemPool = ItemSpawner.ItemSpawner.randomItemPool
                .Where(item => !excluded.Contains(item.name) && (seen.Add(item.name) || !Plugin.removeDuplicateChessPieces))
                .ToArray();
            Plugin.Log.LogInfo($"Random item pool holds {spawningRandomItemPool.Length} items");
        }
    }
}
