// Stand-in for LethalLib, the library that adds items to the game: it keeps what was registered,
// so that the game's side can read it back.
using UnityEngine;

namespace LethalLib
{
    public static class Plugin
    {
        public const string ModGUID = "evaisa.lethallib";
    }
}

namespace LethalLib.Modules
{
    public static class Utilities
    {
        /// <summary>
        /// Points the prefab's audio at the game's mixer groups; the stand-in engine has no mixer, so
        /// there is nothing to point.
        /// </summary>
        public static void FixMixerGroups(GameObject prefab) { }
    }

    public static class NetworkPrefabs
    {
        public static readonly List<GameObject> prefabs = new();

        public static void RegisterNetworkPrefab(GameObject prefab) => prefabs.Add(prefab);
    }

    public static class Levels
    {
        public enum LevelTypes { All = ~0 }
    }

    public record ScrapItem(Item item, int rarity, Levels.LevelTypes spawnLevels);

    public static class Items
    {
        public static readonly List<ScrapItem> scrapItems = new();

        public static void RegisterScrap(Item item, int rarity, Levels.LevelTypes levelFlags) => scrapItems.Add(new ScrapItem(item, rarity, levelFlags));
    }
}
