// Stand-in for Unity's Netcode for GameObjects: no network, so ownership is whatever the host sets.
namespace Unity.Netcode;

public class NetworkBehaviour : UnityEngine.MonoBehaviour
{
    public bool IsOwner { get; set; }
}
