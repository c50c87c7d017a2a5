// The host's part, as BepInEx and the game would do it: load the plug-in, then spawn a jester that
// targets a player inside the factory and run its frames until the player has left and it has
// gone back to its box.
using BepInEx.Bootstrap;
using GameNetcodeStuff;
using HarmonyLib;
using LethalLib.Modules;
using UnityEngine;

Chainloader.LoadPlugins(typeof(SquishPlugin.PluginInfo).Assembly);
foreach (var scrap in Items.scrapItems)
{
    Console.WriteLine($"Scrap item: {scrap.item.name}, weight {scrap.rarity}, level types {scrap.spawnLevels}, network prefab registered: {NetworkPrefabs.prefabs.Contains(scrap.item.spawnPrefab)}");
}

var player = new PlayerControllerB { isPlayerControlled = true, isInsideFactory = true };
player.gameplayCamera.transform.position = new Vector3(0f, 1.5f, 10f);
StartOfRound.Instance = new StartOfRound { allPlayerScripts = [player] };
var jester = new JesterAI { IsOwner = true, targetPlayer = player };
// The game's AI sets this when it picks a target.
var targetingPlayer = AccessTools.Field(typeof(JesterAI), "targetingPlayer");
targetingPlayer.SetValue(jester, true);

Time.deltaTime = 0.125f;
var state = -1;
for (var time = 0f; time < 120f; time += Time.deltaTime)
{
    // A state's entry runs on the first frame after the switch to it.
    var entering = jester.currentBehaviourStateIndex != state;
    state = jester.currentBehaviourStateIndex;
    jester.Update();
    if (entering)
    {
        Console.WriteLine($"{time,6:0.000}s state {state}: pop-up timer {jester.popUpTimer:0.00}, crank timer {jester.beginCrankingTimer:0.00}, speed {jester.agent.speed:0.00}, trigger {jester.mainCollider.isTrigger}, music {jester.farAudio.isPlaying}");
        if (state == 0 && !player.isInsideFactory)
        {
            break;
        }
    }
    if (state == 2 && player.isInsideFactory && jester.agent.speed >= 18f)
    {
        Console.WriteLine($"{time,6:0.000}s full speed {jester.agent.speed:0.00}; the player leaves the factory");
        player.isInsideFactory = false;
        jester.targetPlayer = null;
        targetingPlayer.SetValue(jester, false);
    }
}
