/*
 * Makes a pickup bob and spin, collects it when the player comes close or presses E nearby,
 * reports it to GameManager and plays a short grow-then-destroy effect.
 */
using UnityEngine;

public class ItemPickup : MonoBehaviour
{
    public string itemTag = "Item";
    public string displayName = "Item";
    public float pickupRadius = 1.6f;
    public float bobSpeed = 2f;
    public float bobAmount = 0.15f;
    public float spinSpeed = 90f;

    Vector3 basePos;
    float t;
    bool collected;

    void Awake()
    {
        // The bob oscillates around the position at Awake, so a pickup cannot be moved by setting
        // its position afterwards.
        basePos = transform.position;
    }

    void Update()
    {
        t += Time.deltaTime;
        // With bobAmount 0.15 the item moves between 0.15 below and 0.15 above basePos.
        transform.position = basePos + Vector3.up * (Mathf.Sin(t * bobSpeed) * bobAmount);
        transform.Rotate(0f, spinSpeed * Time.deltaTime, 0f);

        var player = GameObject.FindGameObjectWithTag("Player");
        if (player && Vector3.Distance(transform.position, player.transform.position) < pickupRadius)
        {
            Collect();
        }

        // E works out to pickupRadius + 0.8, which is 2.4 with the defaults.
        if (player && Input.GetKeyDown(KeyCode.E) &&
            Vector3.Distance(transform.position, player.transform.position) < pickupRadius + 0.8f)
        {
            Collect();
        }
    }

    void Collect()
    {
        // Update keeps running during the pop effect, so this guard keeps the item from being
        // counted twice.
        if (collected) return;
        collected = true;
        var gm = GameManager.Instance;
        if (gm) gm.OnItemPicked(this);
        StartCoroutine(PopRoutine());
    }

    System.Collections.IEnumerator PopRoutine()
    {
        float t = 0f;
        while (t < 0.25f)
        {
            t += Time.deltaTime;
            // The scale grows from 1 to about 1.5 over the 0.25 s before the object is destroyed.
            transform.localScale = Vector3.one * (1f + t * 2f);
            yield return null;
        }
        Destroy(gameObject);
    }
}
