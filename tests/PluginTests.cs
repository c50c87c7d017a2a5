/*
 * Loads the plug-in through the chainloader with console output captured, then checks what Awake
 * did: the mug registered as scrap, its prefab registered as a network prefab, and patches placed
 * on JesterAI. A second load, with the asset bundle file renamed away, checks the failure path.
 * Because the registration lists are static and shared, that load must add no entry, while the
 * prefix count grows by one.
 */
using BepInEx.Bootstrap;
using HarmonyLib;
using LethalLib.Modules;
using SquishPlugin;
using Xunit;

// The tests share the patched process, the round and the frame time, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SquishPlugin.Tests;

/// <summary>
/// Loads the plug-in once for all tests, as the start does, since Harmony patches a process once.
/// </summary>
internal static class Host
{
    /// <summary>
    /// The static initializer runs Load on first access, so the plug-in loads once however many
    /// tests read StartLog.
    /// </summary>
    public static readonly string StartLog = Load();

    public static string Load()
    {
        // The console is swapped for a StringWriter while loading so the plug-in's log lines can
        // be searched, then the old writer is put back.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Chainloader.LoadPlugins(typeof(PluginInfo).Assembly);
        Console.SetOut(console);
        return log.ToString();
    }
}

public class PluginTests
{
    private static int JesterUpdatePrefixes => Harmony.GetPatchInfo(AccessTools.Method(typeof(JesterAI), "Update")).Prefixes.Count;

    [Fact]
    public void Awake_registers_the_mug_as_scrap_and_applies_the_patches()
    {
        Assert.Contains("Registered SquishMug Scrap item.", Host.StartLog);
        Assert.DoesNotContain("Could not load AssetBundle!", Host.StartLog);
        var scrap = Assert.Single(Items.scrapItems);
        // The item's name is the asset path's file name without its extension.
        Assert.Equal(("squishmug", 30, Levels.LevelTypes.All), (scrap.item.name, scrap.rarity, scrap.spawnLevels));
        Assert.Equal(scrap.item.spawnPrefab, Assert.Single(NetworkPrefabs.prefabs));
        Assert.NotEqual(0, JesterUpdatePrefixes);
        Assert.NotEmpty(Harmony.GetPatchInfo(AccessTools.Method(typeof(JesterAI), "SetJesterInitialValues")).Postfixes);
    }

    [Fact]
    public void Without_the_bundle_Awake_logs_an_error_registers_nothing_and_still_patches()
    {
        // This forces the first load before the count is taken, so the load below is an extra one.
        _ = Host.StartLog;
        var prefixes = JesterUpdatePrefixes;
        var bundle = Path.Combine(Path.GetDirectoryName(typeof(PluginInfo).Assembly.Location), "SquishCompanyAssets");
        File.Move(bundle, bundle + ".away");
        string log;
        try
        {
            log = Host.Load();
        }
        finally
        {
            // The bundle is restored in finally, so any later load still finds it even if Load
            // throws.
            File.Move(bundle + ".away", bundle);
        }
        Assert.Contains("Could not load AssetBundle!", log);
        Assert.DoesNotContain("Registered", log);
        // Each list still holds a single entry, the one left by the first load.
        Assert.Single(Items.scrapItems);
        Assert.Single(NetworkPrefabs.prefabs);
        Assert.Equal(prefixes + 1, JesterUpdatePrefixes);
    }
}
