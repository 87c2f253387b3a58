using UnityEngine;

/// <summary>
/// DiscoveryPoint: a simple interactable that grants XP and logs its description when the player finds it.
/// Attach to any hidden object; player proximity triggers the discovery.
/// </summary>
public class DiscoveryPoint : MonoBehaviour
{
    public string description;
    public bool discovered;

    void OnTriggerEnter(Collider other)
    {
        // Only the first entry by a Player-tagged collider counts; without a PlayerProgression the
        // point is still marked found and the XP is lost.
        if (other.CompareTag("Player") && !discovered)
        {
            discovered = true;
            var pp = PlayerProgression.Instance;
            if (pp != null) pp.GainXP(20);
            Debug.Log("DiscoveryPoint: " + description);
        }
    }
}
