/*
 * Reports the player entering this trigger to GameManager as reaching the gate.
 */
using UnityEngine;

public class GateTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            var gm = GameManager.Instance;
            if (gm) gm.OnPlayerReached("Gate");
        }
    }
}
