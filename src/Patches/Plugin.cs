/*
 * Serves as the BepInEx entry point and requires LethalLib. It loads the mod's asset bundle from
 * the folder holding its own assembly and registers a mug item from that bundle as scrap on every
 * level type. After that it applies all Harmony patches found in the assembly.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using LethalLib;
using GameNetcodeStuff;
using LethalLib.Modules;
using BepInEx.Configuration;
using System.Reflection;
using System.IO;
using BepInEx.Bootstrap;
using UnityEngine;
using System.Linq;
using static LethalLib.Modules.Levels;

namespace SquishPlugin.Patches;

[BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
[BepInDependency(LethalLib.Plugin.ModGUID, BepInDependency.DependencyFlags.HardDependency)]
public class Plugin : BaseUnityPlugin
{
    public static AssetBundle SquishAssetBundle;

    private ManualLogSource mls;

    private void Awake()
    {
        // Patching happens after registration, and a failed bundle load only returns early from
        // registerAssets, so the patches are still applied.
        registerAssets();

        Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly());
    }

    private void registerAssets()
    {
        var thisPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // The bundle file must sit next to the plugin DLL under exactly this name.
        SquishAssetBundle = AssetBundle.LoadFromFile(Path.Combine(thisPath, "SquishCompanyAssets"));

        if (SquishAssetBundle == null)
        {
            Logger.LogError("Could not load AssetBundle!");
            return;
        }

        var squishItem = SquishAssetBundle.LoadAsset<Item>("assets/models/squishmug/squishmug.asset");

        // Mixer Groups
        Utilities.FixMixerGroups(squishItem.spawnPrefab);

        // Network Prefab
        NetworkPrefabs.RegisterNetworkPrefab(squishItem.spawnPrefab);

        // The scrap is registered with a rarity of 30 for all level types.
        LethalLib.Modules.Items.RegisterScrap(squishItem, 30, LevelTypes.All);
        Logger.LogInfo("Registered SquishMug Scrap item.");

    }
}
