// Stands in for the game and BepInEx: makes the items named on the command line and two
// characters in a room this client hosts, loads the plug-in, shows its window, plays 60 seconds.
using System;
using System.Linq;
using Photon.Pun;
using RandomItemGenerating;
using UnityEngine;

// Each name becomes one item, its position the item id.
for (int i = 0; i < args.Length; i++)
{
    GameObject prefab = new GameObject(args[i]);
    Item item = prefab.AddComponent<Item>();
    item.itemID = (ushort)i;
    if (args[i] == "Backpack" || args[i] == "Fannypack") prefab.AddComponent<Backpack>();
    ItemDatabase.Instance.Objects.Add(item);
}

PhotonNetwork.IsConnected = true;
PhotonNetwork.LocalPlayer.IsMasterClient = true;
Character[] characters = { new GameObject("Player 1").AddComponent<Character>(), new GameObject("Player 2").AddComponent<Character>() };
Character.localCharacter = characters[0];

new GameObject("BepInEx_Manager").AddComponent<Plugin>();
Engine.Frame(0);
Engine.Frame(0, Plugin.toggleKey);
Console.WriteLine(string.Join(Environment.NewLine, Engine.Screen));

for (int second = 0; second < 60; second++) Engine.Frame(1);
foreach (Character character in characters)
{
    string hands = string.Join(", ", character.player.itemSlots.Select(slot => slot.GetPrefabName() ?? "-"));
    Console.WriteLine($"{character.name}: hands {hands}; backpack {character.player.backpackSlot.GetPrefabName() ?? "-"}");
}
