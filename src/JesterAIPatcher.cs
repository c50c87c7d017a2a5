/*
 * Replaces JesterAI's per-frame update with a rewritten three-state loop of idle, cranking and
 * popped out. The loop reads and writes the enemy's private fields through cached reflection, then
 * runs the original EnemyAI.Update through EnemyAIPatch's reverse patch. A postfix on
 * initial-value setup sets the crank countdown to 49.5 s and turns off far-audio Doppler. Each
 * state does one-time entry work keyed on previousState, and state switches are made only by the
 * owning client.
 */
using HarmonyLib;
using UnityEngine;
using UnityEngine.AI;
using Unity.Netcode;
using System.Reflection;

namespace SquishPlugin;

[HarmonyPatch(typeof(JesterAI))]
internal class JesterAIPatcher
{
    /// <summary>
    /// Reflection handles to non-public JesterAI members, looked up once when the class initializes
    /// and shared by every Jester instance.
    /// </summary>
    private static MethodInfo CalculateAnimationSpeed = AccessTools.Method(typeof(JesterAI), "CalculateAnimationSpeed");
    private static MethodInfo SetJesterInitialValues = AccessTools.Method(typeof(JesterAI), "SetJesterInitialValues");
    private static MethodInfo BaseUpdate = AccessTools.Method(typeof(EnemyAI), "Update");
    private static FieldInfo previousState = AccessTools.Field(typeof(JesterAI), "previousState");
    private static FieldInfo inKillAnimation = AccessTools.Field(typeof(JesterAI), "inKillAnimation");
    private static FieldInfo targetingPlayer = AccessTools.Field(typeof(JesterAI), "targetingPlayer");
    private static FieldInfo noPlayersToChaseTimer = AccessTools.Field(typeof(JesterAI), "noPlayersToChaseTimer");
    private static FieldInfo popUpTimer = AccessTools.Field(typeof(JesterAI), "popUpTimer");

    [HarmonyPatch("SetJesterInitialValues")]
    [HarmonyPostfix]
    public static void PatchedSetJesterInitialValues(JesterAI __instance)
    {
        // Runs after the game's own setup, so this value overrides whatever the setup assigned; it
        // is also reapplied on each return to state 0.
        popUpTimer.SetValue(__instance, 49.5f);
        (__instance).farAudio.dopplerLevel = 0f;
    }

    [HarmonyPatch("Update")]
    [HarmonyPrefix]
    public static bool JesterAIUpdate(JesterAI __instance)
    {
        // A dead Jester runs neither this logic nor the base EnemyAI update, because returning
        // false also skips the original method.
        if ((__instance).isEnemyDead)
        {
            return false;
        }
        // maxAnimSpeed is passed as the method's single argument, matching the parameter list the
        // invoke expects.
        CalculateAnimationSpeed.Invoke(__instance, new object?[] { __instance.maxAnimSpeed });
        switch ((__instance).currentBehaviourStateIndex)
        {
            case 0:
                // previousState lags currentBehaviourStateIndex by one frame, so this block runs
                // once, on the first frame after entering state 0.
                if ((int)previousState.GetValue(__instance) != 0)
                {
                    previousState.SetValue(__instance, 0);
                    // This undoes the trigger collider set on entering state 2.
                    __instance.mainCollider.isTrigger = false;
                    SetJesterInitialValues.Invoke(__instance, null);
                }
                // Non-owners only apply the entry effects above; the countdown and the switch to
                // cranking belong to the owner.
                if (!__instance.IsOwner)
                {
                    break;
                }
                if ((__instance).stunNormalizedTimer > 0f)
                {
                    // While stunned, the countdown drops 15 times faster; with a target also
                    // present it falls by 16 × deltaTime per frame.
                    __instance.beginCrankingTimer -= Time.deltaTime * 15f;
                }
                if ((__instance).targetPlayer != null)
                {
                    __instance.beginCrankingTimer -= Time.deltaTime;
                    if (__instance.beginCrankingTimer <= 0f)
                    {
                        (__instance).SwitchToBehaviourState(1);
                    }
                }
                break;
            case 1:
                // This is entry work for cranking: the animation starts, the theme begins playing
                // and the Jester stops moving.
                if ((int)previousState.GetValue(__instance) != 1)
                {
                    previousState.SetValue(__instance, 1);
                    (__instance).creatureAnimator.SetBool("turningCrank", value: true);
                    __instance.farAudio.clip = __instance.popGoesTheWeaselTheme;
                    __instance.farAudio.Play();
                    (__instance).agent.speed = 0f;
                }
                // A stun pauses the music and the crank animation, and because of the break it
                // also freezes popUpTimer for that frame.
                if ((__instance).stunNormalizedTimer > 0f)
                {
                    __instance.farAudio.Pause();
                    (__instance).creatureAnimator.SetFloat("CrankSpeedMultiplier", 0f);
                    break;
                }
                // This resumes audio that was paused by an earlier stun.
                if (!__instance.farAudio.isPlaying)
                {
                    __instance.farAudio.UnPause();
                }
                (__instance).creatureAnimator.SetFloat("CrankSpeedMultiplier", 1f);
                // This decrement runs on every client, but only the owner acts on it; with the
                // 49.5 s start, the pop happens after about 49.5 s of unstunned cranking.
                __instance.popUpTimer -= Time.deltaTime;
                if (__instance.popUpTimer <= 0f && __instance.IsOwner)
                {
                    (__instance).SwitchToBehaviourState(2);
                }
                break;
            case 2:
                // This is entry work for the popped-out state: the pop animation and sound play,
                // speed drops to 0 for a ramp-up, and the collider becomes a trigger.
                if ((int)previousState.GetValue(__instance) != 2)
                {
                    previousState.SetValue(__instance, 2);
                    (__instance).creatureAnimator.SetBool("poppedOut", value: true);
                    (__instance).creatureAnimator.SetFloat("CrankSpeedMultiplier", 1f);
                    WalkieTalkie.TransmitOneShotAudio((__instance).creatureSFX, __instance.popUpSFX);
                    (__instance).agent.speed = 0f;
                    __instance.mainCollider.isTrigger = true;
                    (__instance).agent.stoppingDistance = 0f;
                }
                // The head eases toward the target's camera when the owner has line of sight to
                // it, and otherwise toward lookForwardTarget, at a Lerp rate of 5 × deltaTime.
                if (__instance.IsOwner && (__instance).targetPlayer != null && (__instance).HasLineOfSightToPosition((__instance).targetPlayer.gameplayCamera.transform.position, 80f, 80, -1f))
                {
                    __instance.headRigTarget.rotation = Quaternion.Lerp(__instance.headRigTarget.rotation, Quaternion.LookRotation((__instance).targetPlayer.gameplayCamera.transform.position - __instance.headRigTarget.transform.position, Vector3.up), 5f * Time.deltaTime);
                }
                else
                {
                    __instance.headRigTarget.rotation = Quaternion.Lerp(__instance.headRigTarget.rotation, Quaternion.LookRotation(__instance.lookForwardTarget.position - __instance.headRigTarget.transform.position, Vector3.up), 5f * Time.deltaTime);
                }
                // Only the owner drives movement speed, stun animation and the give-up timer.
                if (!__instance.IsOwner)
                {
                    break;
                }
                // A Jester that is stunned or busy killing stands still; otherwise its speed
                // climbs 1.45 per second up to 18, so from 0 it reaches full speed after about
                // 12.4 s.
                if ((bool)inKillAnimation.GetValue(__instance) || (__instance).stunNormalizedTimer > 0f)
                {
                    (__instance).agent.speed = 0f;
                }
                else
                {
                    (__instance).agent.speed = Mathf.Clamp((__instance).agent.speed + Time.deltaTime * 1.45f, 0f, 18f);
                }
                (__instance).creatureAnimator.SetBool("stunned", (__instance).stunNormalizedTimer > 0f);
                // While the Jester is not targeting a player, it scans all player scripts for
                // anyone controlled and inside the factory.
                if (!(bool)targetingPlayer.GetValue(__instance))
                {
                    bool anyPlayerInside = false;
                    int i = 0;
                    while (i < StartOfRound.Instance.allPlayerScripts.Length)
                    {
                        if (StartOfRound.Instance.allPlayerScripts[i].isPlayerControlled && StartOfRound.Instance.allPlayerScripts[i].isInsideFactory)
                        {
                            anyPlayerInside = true;
                        }
                        i++;
                    }
                    // With nobody inside, the timer counts down and the Jester resets to state 0
                    // when it expires.
                    if (!anyPlayerInside)
                    {
                        noPlayersToChaseTimer.SetValue(__instance, (float)noPlayersToChaseTimer.GetValue(__instance) - Time.deltaTime);
                        if ((float)noPlayersToChaseTimer.GetValue(__instance) <= 0f)
                        {
                            (__instance).SwitchToBehaviourState(0);
                        }
                    }
                }
                else
                {
                    // Holding the timer at 5 while targeting means the reset comes 5 s after
                    // targeting stops, if the building stays empty.
                    noPlayersToChaseTimer.SetValue(__instance, 5f);
                }
                break;
        }
        // The base EnemyAI update still runs, because the original JesterAI.Update is skipped by
        // the false return below.
        EnemyAIPatch.Update(__instance);
        return false;
    }
}
