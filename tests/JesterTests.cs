/*
 * Runs a jester through the patched JesterAI.Update one frame at a time and checks what each
 * behaviour state does: the reset on entering state 0, the crank countdown, the music and pop-out
 * in state 1, the speed, head turn and chase timer in state 2, and the dead case. The constructor
 * builds a fresh jester and player for each test. The loaded plug-in, StartOfRound.Instance and
 * Time.deltaTime are shared by the whole process, so they are set again per test. Private jester
 * fields are read and written by reflection.
 */
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace SquishPlugin.Tests;

/// <summary>
/// Drives a jester owned by this client, targeting a controlled player inside the factory, through
/// the patched JesterAI.Update; each frame lasts an eighth of a second.
/// </summary>
public class JesterTests
{
    private const float Frame = 0.125f;
    private readonly PlayerControllerB player = new() { isPlayerControlled = true, isInsideFactory = true };
    private readonly JesterAI jester;

    public JesterTests()
    {
        // Reading the field runs Host's static initializer, so the plug-in is loaded and its
        // patches are in place before the first Update; every later test reuses that one load.
        _ = Host.StartLog;
        // Time.deltaTime is static and may be changed elsewhere, so each test sets it again.
        Time.deltaTime = Frame;
        StartOfRound.Instance = new StartOfRound { allPlayerScripts = [player] };
        // The jester stays at the origin, so the target's camera is 10 units away along x; the
        // tests expect that to be in sight.
        player.gameplayCamera.transform.position = new Vector3(10f, 0f, 0f);
        jester = new JesterAI { IsOwner = true, targetPlayer = player };
        Set("targetingPlayer", true);
    }

    private void Frames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            jester.Update();
        }
    }

    /// <summary>
    /// Switching alone runs no entry code; the following frame sees a new state and runs its entry,
    /// so a test can read entry results right after Enter.
    /// </summary>
    private void Enter(int state)
    {
        jester.SwitchToBehaviourState(state);
        Frames(1);
    }

    private object Get(string field) => AccessTools.Field(typeof(JesterAI), field).GetValue(jester);

    private void Set(string field, object value) => AccessTools.Field(typeof(JesterAI), field).SetValue(jester, value);

    [Fact]
    public void Each_entry_to_state_0_resets_with_a_49_5_second_pop_up_timer_zero_doppler_and_a_solid_collider()
    {
        // The very first frame is also an entry to state 0, so the reset values are there already.
        Frames(1);
        Assert.Equal((49.5f, 0f), (jester.popUpTimer, jester.farAudio.dopplerLevel));
        Enter(2);
        jester.popUpTimer = 3f;
        jester.farAudio.dopplerLevel = 1f;
        // The values spoiled in state 2 come back on re-entry, which shows the reset runs on every
        // entry, not only the first.
        Enter(0);
        Assert.Equal((49.5f, 0f, false), (jester.popUpTimer, jester.farAudio.dopplerLevel, jester.mainCollider.isTrigger));
        Assert.Equal(false, jester.creatureAnimator.parameters["poppedOut"]);
    }

    [Fact]
    public void State_0_counts_the_crank_down_with_a_target_and_switches_to_1()
    {
        Frames(1);
        jester.beginCrankingTimer = 2f;
        // One frame takes 0.125 off, leaving 1.875; 14 more frames leave 0.125, still in state 0,
        // and the 16th frame, two seconds in all, reaches zero and switches to 1.
        Frames(1);
        Assert.Equal(2f - Frame, jester.beginCrankingTimer);
        Frames(14);
        Assert.Equal(0, jester.currentBehaviourStateIndex);
        Frames(1);
        Assert.Equal(1, jester.currentBehaviourStateIndex);
    }

    [Fact]
    public void State_0_counts_15_times_faster_when_stunned_and_not_at_all_without_target_or_ownership()
    {
        Frames(1);
        jester.beginCrankingTimer = 10f;
        jester.stunNormalizedTimer = 1f;
        Frames(1);
        // One stunned frame takes 16 frames' worth off: 10 - 16 × 0.125 = 8.
        Assert.Equal(10f - 16 * Frame, jester.beginCrankingTimer);
        jester.stunNormalizedTimer = 0f;
        jester.targetPlayer = null;
        Frames(1);
        jester.targetPlayer = player;
        jester.IsOwner = false;
        Frames(1);
        // Neither the frame without a target nor the frame without ownership moved the timer from
        // 8.
        Assert.Equal(10f - 16 * Frame, jester.beginCrankingTimer);
    }

    [Fact]
    public void State_1_plays_the_theme_pauses_it_while_stunned_and_only_the_owner_pops_out()
    {
        Frames(1);
        Enter(1);
        Assert.Equal((true, jester.popGoesTheWeaselTheme, 0f, 49.5f - Frame), (jester.farAudio.isPlaying, jester.farAudio.clip, jester.agent.speed, jester.popUpTimer));
        Assert.Equal(true, jester.creatureAnimator.parameters["turningCrank"]);
        // A stun of two frames' length covers the next two frames, so of the following three only
        // the last counts the pop-up timer down.
        jester.stunNormalizedTimer = 2 * Frame;
        Frames(1);
        Assert.Equal((false, 0f, 49.5f - Frame), (jester.farAudio.isPlaying, jester.creatureAnimator.parameters["CrankSpeedMultiplier"], jester.popUpTimer));
        Frames(2);
        Assert.Equal((true, 1f, 49.5f - 2 * Frame), (jester.farAudio.isPlaying, jester.creatureAnimator.parameters["CrankSpeedMultiplier"], jester.popUpTimer));
        jester.popUpTimer = Frame;
        jester.IsOwner = false;
        // A non-owner counts the timer past zero to -0.125 but stays in state 1; the next owner
        // frame makes the switch.
        Frames(2);
        Assert.Equal((1, -Frame), (jester.currentBehaviourStateIndex, jester.popUpTimer));
        jester.IsOwner = true;
        Frames(1);
        Assert.Equal(2, jester.currentBehaviourStateIndex);
    }

    [Fact]
    public void State_2_pops_out_and_speeds_up_by_1_45_a_second_up_to_18_but_not_while_stunned_or_killing()
    {
        Frames(1);
        Enter(2);
        Assert.Equal((true, 0f, jester.popUpSFX, true), (jester.mainCollider.isTrigger, jester.agent.stoppingDistance, jester.creatureSFX.clip, jester.creatureSFX.isPlaying));
        Assert.Equal(true, jester.creatureAnimator.parameters["poppedOut"]);
        // The entry frame plus seven more make eight frames, one second, which gives 1.45.
        Frames(7);
        Assert.Equal(1.45f, jester.agent.speed, 3);
        // 108 frames are 13.5 seconds, which would give 19.575, so the speed stops at the cap of
        // 18.
        Frames(100);
        Assert.Equal(18f, jester.agent.speed);
        jester.stunNormalizedTimer = 1f;
        Frames(1);
        Assert.Equal((0f, true), (jester.agent.speed, jester.creatureAnimator.parameters["stunned"]));
        jester.stunNormalizedTimer = 0f;
        Set("inKillAnimation", true);
        Frames(1);
        Assert.Equal(0f, jester.agent.speed);
    }

    [Fact]
    public void State_2_turns_the_head_to_the_targets_camera_in_sight_else_forward()
    {
        Frames(1);
        Enter(2);
        // Thirty frames give the head time to settle on the direction (1, 0, 0) from the origin to
        // the camera.
        Frames(30);
        AssertRotation(Quaternion.LookRotation(new Vector3(1f, 0f, 0f), Vector3.up));
        // At 81 units the camera counts as out of sight, so the head is expected to face
        // lookForwardTarget at (0, 0, 1).
        player.gameplayCamera.transform.position = new Vector3(81f, 0f, 0f);
        Frames(30);
        AssertRotation(Quaternion.LookRotation(new Vector3(0f, 0f, 1f), Vector3.up));
    }

    private void AssertRotation(Quaternion expected)
    {
        var actual = jester.headRigTarget.rotation;
        // Each component is compared within 1e-4, since both rotations come from float math.
        Assert.All(new[] { actual.x - expected.x, actual.y - expected.y, actual.z - expected.z, actual.w - expected.w }, d => Assert.InRange(d, -1e-4f, 1e-4f));
    }

    [Fact]
    public void State_2_refills_the_chase_timer_while_targeting_and_returns_to_0_after_5_seconds_with_no_controlled_player_inside()
    {
        Frames(1);
        Enter(2);
        Set("noPlayersToChaseTimer", 1f);
        Frames(1);
        // While targeting, one frame refills the timer from 1 back to 5.
        Assert.Equal(5f, Get("noPlayersToChaseTimer"));
        Set("targetingPlayer", false);
        Frames(1);
        // With no target but a controlled player inside, the timer is still held at 5.
        Assert.Equal(5f, Get("noPlayersToChaseTimer"));
        player.isInsideFactory = false;
        // The added player is inside but not controlled, so no controlled player remains inside
        // and the countdown starts.
        StartOfRound.Instance.allPlayerScripts = [player, new PlayerControllerB { isInsideFactory = true }];
        // Five seconds are 40 frames: after 39 the timer is still 0.125 above zero, and the 40th
        // ends it.
        Frames(39);
        Assert.Equal(2, jester.currentBehaviourStateIndex);
        Frames(1);
        Assert.Equal(0, jester.currentBehaviourStateIndex);
    }

    [Fact]
    public void A_dead_jester_changes_nothing_and_a_live_one_runs_the_original_enemy_update()
    {
        jester.isEnemyDead = true;
        jester.stunNormalizedTimer = 1f;
        Frames(1);
        // A dead jester skips even the base update: previousState stays -1, there is no reset to
        // 49.5, and the stun is not counted down.
        Assert.Equal((-1, 0f, 1f), (Get("previousState"), jester.popUpTimer, jester.stunNormalizedTimer));
        jester.isEnemyDead = false;
        Frames(1);
        Assert.Equal((0, 49.5f, 1f - Frame), (Get("previousState"), jester.popUpTimer, jester.stunNormalizedTimer));
    }
}
