/*
 * Loads an asset bundle from the plugin's DLL folder on startup, takes one scrap Item from it, and
 * registers it as a network prefab and as scrap on all level types. The log source is created
 * first because registerAssets logs through it.
 */
using BepInEx;
using BepInEx.Logging;
using LethalLib.Modules;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace SquishPlugin
{
    public class Plugin : BaseUnityPlugin
    {
        public static AssetBundle SquishAssetBundle;
        private ManualLogSource mls;

        private void Awake()
        {
            mls = BepInEx.Logging.Logger.CreateLogSource("SquishCompany");
            registerAssets();
        }

        private void registerAssets()
        {
            string dllFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            SquishAssetBundle = AssetBundle.LoadFromFile(Path.Combine(dllFolderPath, "squishmug"));
            if (SquishAssetBundle == null)
            {
                mls.LogError("Could not load AssetBundle!");
                // Without the bundle there is no item to register, so all registration is skipped.
                return;
            }

            Item SquishItem = SquishAssetBundle.LoadAsset<Item>("assets/models/squishmug/squishmug.asset");

            Utilities.FixMixerGroups(SquishItem.spawnPrefab);
            NetworkPrefabs.RegisterNetworkPrefab(SquishItem.spawnPrefab);
            // 30 is the rarity weight that LethalLib uses for this scrap.
            Items.RegisterScrap(SquishItem, 30, Levels.LevelTypes.All);

            mls.LogInfo("Registered SquishMug Scrap item.");
        }
    }
}
