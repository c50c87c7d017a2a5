// Stand-in for the game's own classes that the plug-in reaches: enemies, the jester, players, the
// round and items. The game's AI, networking and level are not rebuilt; a jester here does only
// what its callers need.
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class Item : UnityEngine.Object
{
    /// <summary>
    /// The prefab that comes with the item asset when it is loaded.
    /// </summary>
    public GameObject spawnPrefab = new();
}

public class StartOfRound
{
    public static StartOfRound Instance;

    public PlayerControllerB[] allPlayerScripts;
}

public static class WalkieTalkie
{
    /// <summary>
    /// No walkie-talkies exist here to carry the sound, so it plays on the source alone.
    /// </summary>
    public static void TransmitOneShotAudio(AudioSource audioSource, AudioClip clip)
    {
        audioSource.clip = clip;
        audioSource.Play();
    }
}

public class EnemyAI : NetworkBehaviour
{
    public bool isEnemyDead;
    public int currentBehaviourStateIndex;
    public float stunNormalizedTimer;
    public PlayerControllerB targetPlayer;
    public Animator creatureAnimator = new();
    public AudioSource creatureSFX = new();
    public NavMeshAgent agent = new();

    /// <summary>
    /// The per-frame work every enemy shares; here it counts a stun down until it ends.
    /// </summary>
    public virtual void Update()
    {
        if (stunNormalizedTimer > 0f)
        {
            stunNormalizedTimer -= Time.deltaTime;
        }
    }

    public void SwitchToBehaviourState(int stateIndex)
    {
        currentBehaviourStateIndex = stateIndex;
    }

    /// <summary>
    /// The stand-in level has no walls, so any position within range is in sight.
    /// </summary>
    public bool HasLineOfSightToPosition(Vector3 pos, float width, int range, float proximityAwareness)
    {
        return System.Numerics.Vector3.Distance(transform.position, pos) <= range;
    }
}

public class JesterAI : EnemyAI
{
    public AudioSource farAudio = new();
    public AudioClip popGoesTheWeaselTheme = new() { name = "popGoesTheWeasel" };
    public AudioClip popUpSFX = new() { name = "popUp" };
    public Collider mainCollider = new();
    public Transform headRigTarget = new();
    public Transform lookForwardTarget = new() { position = new Vector3(0f, 0f, 1f) };
    public float maxAnimSpeed = 1.25f;
    public float beginCrankingTimer;
    public float popUpTimer;

    // A new jester has been in no state yet, so its first frame is an entry to state 0.
    private int previousState = -1;
    private bool inKillAnimation;
    private bool targetingPlayer;
    private float noPlayersToChaseTimer;

    /// <summary>
    /// The game's own jester update; the plug-in's prefix runs in its place.
    /// </summary>
    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Starts a new cycle: closed box, no music, and this stand-in's own timers.
    /// </summary>
    private void SetJesterInitialValues()
    {
        beginCrankingTimer = 10f;
        popUpTimer = 30f;
        noPlayersToChaseTimer = 5f;
        creatureAnimator.SetBool("turningCrank", false);
        creatureAnimator.SetBool("poppedOut", false);
        farAudio.Pause();
    }

    /// <summary>
    /// The walk animation follows the agent's speed, up to the given cap.
    /// </summary>
    private void CalculateAnimationSpeed(float maxSpeed)
    {
        creatureAnimator.SetFloat("walkSpeed", Mathf.Clamp(agent.speed, 0f, maxSpeed));
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public bool isPlayerControlled;
        public bool isInsideFactory;
        public Camera gameplayCamera = new();
    }
}
