/*
 * Exposes the original EnemyAI.Update as a static call through a Harmony reverse patch, so a
 * derived enemy's patch can still run the base logic.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;
using UnityEngine.AI;
using Unity.Netcode;

namespace SquishPlugin;

[HarmonyPatch(typeof(EnemyAI), "Update")]
internal class EnemyAIPatch
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    [HarmonyReversePatch(HarmonyReversePatchType.Original)]
    public static void Update(EnemyAI instance)
    {
        instance.Update();
    }
}
