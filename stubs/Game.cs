// Stand-in for the game's own classes, which can't be had here: items, characters and their
// inventories, only the members that the plug-in calls and the host part sets up.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
    public ushort itemID;
    public ItemInstanceData data;
}

public class Backpack : MonoBehaviour { }

public class LootData : MonoBehaviour { }

public class ItemDatabase
{
    public static ItemDatabase Instance { get; } = new ItemDatabase();

    public List<Item> Objects = new List<Item>();
}

public class Character : MonoBehaviour
{
    public static List<Character> AllCharacters = new List<Character>();
    public static Character localCharacter;

    public CharacterData data = new CharacterData();
    public Player player = new Player();
    public CharacterRefs refs = new CharacterRefs();

    void Awake()
    {
        AllCharacters.Add(this);
    }
}

public class CharacterData
{
    public bool dead;
    public bool fullyPassedOut;
}

public class CharacterRefs
{
    public CharacterAfflictions afflictions = new CharacterAfflictions();
}

public class CharacterAfflictions
{
    // Nothing here reads the carried weight.
    public void UpdateWeight() { }
}

public class Player
{
    public ItemSlot[] itemSlots = { new ItemSlot(), new ItemSlot(), new ItemSlot() };
    public ItemSlot backpackSlot = new ItemSlot();

    /// <summary>
    /// Puts the item with this id into the empty backpack slot when it is a backpack, else into
    /// the first empty hand slot; false when there is none. A backpack's data holds its slots.
    /// </summary>
    public bool AddItem(ushort itemID, ItemInstanceData instanceData, out ItemSlot slot)
    {
        Item item = ItemDatabase.Instance.Objects.Find(candidate => candidate.itemID == itemID);
        bool isBackpack = item.GetComponent<Backpack>() != null;
        slot = isBackpack && backpackSlot.IsEmpty() ? backpackSlot : Array.Find(itemSlots, candidate => candidate.IsEmpty());
        if (slot == null) return false;

        ItemInstanceData data = instanceData ?? new ItemInstanceData(Guid.NewGuid());
        if (isBackpack) data.data[DataEntryKey.BackpackData] = new BackpackData();
        ItemInstanceDataHandler.AddInstanceData(data);
        slot.SetItem(item, data);
        return true;
    }
}

public class ItemSlot
{
    public Item prefab;
    public ItemInstanceData data;

    public bool IsEmpty() => prefab == null;

    public void SetItem(Item itemPrefab, ItemInstanceData instanceData)
    {
        prefab = itemPrefab;
        data = instanceData;
    }

    public string GetPrefabName() => prefab?.name;
}

public enum DataEntryKey
{
    BackpackData
}

public class BackpackData
{
    public ItemSlot[] itemSlots = { new ItemSlot(), new ItemSlot(), new ItemSlot(), new ItemSlot() };
}

public class ItemInstanceData
{
    public Guid guid;
    public Dictionary<DataEntryKey, object> data = new Dictionary<DataEntryKey, object>();

    public ItemInstanceData(Guid guid)
    {
        this.guid = guid;
    }

    public bool TryGetDataEntry<T>(DataEntryKey key, out T value)
    {
        data.TryGetValue(key, out object entry);
        value = entry is T found ? found : default;
        return entry is T;
    }
}

public static class ItemInstanceDataHandler
{
    private static readonly List<ItemInstanceData> instances = new List<ItemInstanceData>();

    public static void AddInstanceData(ItemInstanceData instanceData) => instances.Add(instanceData);
}
