/*
 * Hands a random item to each active character at a fixed interval. A coroutine started in Start
 * wakes every SpawnIntervalSeconds and, on the master client only, calls SpawnARandomItem. That
 * method draws from the GUI's spawningRandomItemPool and passes each pick to Spawn with its
 * character. Spawn places the item in the backpack slot, an empty inventory slot or, if enabled, a
 * bag slot. Exceptions are caught and logged as warnings, so a failed cycle does not end the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Random = System.Random;
using HarmonyLib;

namespace ItemSpawner
{
    public class ItemSpawner : MonoBehaviour
    {
        public static ItemSpawner Instance { get; private set; } = null!;

        private static readonly Random random = new Random();

        /// <summary>
        /// Filled when the type is first initialized, so ItemDatabase.Instance must already exist
        /// by then.
        /// </summary>
        public static List<Item> randomItemPool = new List<Item>(ItemDatabase.Instance.Objects);

        void Start()
        {
            if (Instance == null) Instance = this;

            RandomItemGenerating.Plugin.Log.LogInfo("Starting to spawn items soon");
            StartCoroutine(SpawnRoutine());
        }

        //The main meat
        IEnumerator SpawnRoutine()
        {
            while (true)
            {
                try
                {
                    // Only the master client spawns, so each cycle runs once per room; the other
                    // clients just wait.
                    if (PhotonNetwork.LocalPlayer.IsMasterClient) SpawnARandomItem();
                }
                catch (Exception ex)
                {
                    RandomItemGenerating.Plugin.Log.LogWarning($"[ERROR] Spawning logic failed: {ex.Message}");
                }
                // The interval is reread on every pass, so a changed setting applies from the next
                // wait, including after a caught exception.
                yield return new WaitForSeconds(RandomItemGenerating.Plugin.SpawnIntervalSeconds);
            }
        }

        public void SpawnARandomItem()
        {
            try
            {
                Item item = null!;
                // An empty pool skips the whole cycle.
                if (RandomItemGeneratingGUI.RandomItemGeneratingGUI.spawningRandomItemPool.Length != 0)
                {
                    int randomIndex = 0;

                    // Drops null and inactive characters; dead and passed-out ones are filtered
                    // later in Spawn.
                    var alivePlayers = Character.AllCharacters.Where(plr => plr != null && plr.gameObject.activeSelf).ToList();

                    for (int i = 0; i < alivePlayers.Count; i++)
                    {
                        // With sameItemForAll off, three characters get three separate draws; with
                        // it on, the first draw is reused for all three.
                        if (i == 0 || !RandomItemGenerating.Plugin.sameItemForAll)
                        {
                            randomIndex = random.Next(0, RandomItemGeneratingGUI.RandomItemGeneratingGUI.spawningRandomItemPool.Length);
                            item = RandomItemGeneratingGUI.RandomItemGeneratingGUI.spawningRandomItemPool[randomIndex];
                        }
                        Spawn(item, alivePlayers[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                RandomItemGenerating.Plugin.Log.LogWarning($"Finding random item to spawn failed: {ex.Message}");
            }
        }

        public static void Spawn(Item item, Character player)
        {
            // Without a Photon connection and a local character nothing happens, and dead or fully
            // passed-out targets are skipped.
            if (PhotonNetwork.IsConnected && Character.localCharacter)
            {
                if (player.data.dead || player.data.fullyPassedOut) return;

                LootData component = item.GetComponent<LootData>();
                try
                {
                    //Add backpack check
                    if (item.gameObject.GetComponent<Backpack>() != null && player.player.backpackSlot.IsEmpty())
                    {
                        // A backpack item goes to AddItem when the backpack slot is empty;
                        // otherwise it falls through to the inventory search like any other item.
                        player.player.AddItem(item.itemID,
                            null,
                            out _);
                    }
                    else
                    {
                        bool itemSpawned = false;
                        // Only the first empty inventory slot is used, so at most one item is
                        // added per call.
                        for (int i = 0; i < player.player.itemSlots.Length; i++)
                        {
                            if (player.player.itemSlots[i].IsEmpty())
                            {
                                player.player.AddItem(item.itemID,
                                    null,
                                    out _);
                                itemSpawned = true;
                                player.refs.afflictions.UpdateWeight();
                                break;
                            }
                        }

                        //BackPack and FannyPack Support
                        if (RandomItemGenerating.Plugin.addToBackpackNext && !itemSpawned && !player.player.backpackSlot.IsEmpty())
                        {
                            // Reached when no inventory slot was free, the option is on and a bag
                            // is equipped.
                            player.player.backpackSlot.data.TryGetDataEntry(DataEntryKey.BackpackData, out BackpackData bpData);

                            string backpackName = player.player.backpackSlot.GetPrefabName();

                            if (backpackName == "Fannypack" || backpackName == "Backpack")
                            {
                                for (int i = 0; i < bpData.itemSlots.Length; i++)
                                {
                                    // A fannypack takes only slots 0 and 1, a backpack any slot.
                                    // For example, a fannypack with slots 0 and 1 full gets
                                    // nothing, even if a later slot is empty.
                                    if (bpData.itemSlots[i].IsEmpty() && ((i <= 1 && backpackName == "Fannypack") || backpackName == "Backpack"))
                                    {
                                        // The bag slot gets a new instance-data record with a
                                        // fresh Guid. It is registered with
                                        // ItemInstanceDataHandler before SetItem, because this
                                        // path bypasses AddItem.
                                        item.data = new ItemInstanceData(Guid.NewGuid());
                                        ItemInstanceDataHandler.AddInstanceData(item.data);
                                        bpData.itemSlots[i].SetItem(item, item.data);

                                        player.refs.afflictions.UpdateWeight();
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                RandomItemGenerating.Plugin.Log.LogWarning("BackpackData doesn't seem to exist here... hmm ");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    RandomItemGenerating.Plugin.Log.LogWarning($"Finding random item to spawn failed for item '{item?.name}':\n{e}");
                }
            }
        }
    }
}
