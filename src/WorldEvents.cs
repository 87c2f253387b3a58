/*
 * Every eventInterval seconds it picks one of four event names at random and raises
 * OnEventStarted. A coroutine then applies the event's effect to StoryManager or ShopClosed and
 * raises OnEventEnded ten seconds later. Awake keeps one static Instance. Within this class only a
 * merchant caravan clears ShopClosed, so a raid's closure outlasts its own event.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// WorldEvents: periodic Holloway events like goblin raids, travellers, strange occurrences.
/// Simple autonomous system that reacts to time passing.
/// </summary>
public class WorldEvents : MonoBehaviour
{
    public float eventInterval = 45f;

    public static WorldEvents Instance { get; private set; }
    public event Action<string> OnEventStarted;
    public event Action<string> OnEventEnded;
    float timer;

    // Shop closure during raids
    public bool ShopClosed;

    void Awake()
    {
        // This destroys the duplicate's whole GameObject, and returning keeps Instance pointing at
        // the first copy.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= eventInterval)
        {
            // Resetting to zero drops any overshoot: at 45.03 the next event still waits a full 45
            // seconds.
            timer = 0;
            TriggerRandomEvent();
        }
    }

    void TriggerRandomEvent()
    {
        string[] eventTypes = { "goblin_raid", "travellers_arrive", "strange_event", "merchant_caravan" };
        // The int overload excludes the maximum, giving indexes 0 to 3.
        string evt = eventTypes[UnityEngine.Random.Range(0, eventTypes.Length)];
        OnEventStarted?.Invoke(evt);
        StartCoroutine(RunEvent(evt));
    }

    IEnumerator RunEvent(string e)
    {
        StoryManager sm = StoryManager.Instance;
        // "strange_event" matches no case, so it only raises the start and end events.
        switch (e)
        {
            case "goblin_raid":
                if (sm != null && sm.HasFlag("goblins_cleared"))
                {
                    sm.ModifyVillageSafety(5);
                }
                else
                {
                    // The shop closes even when no StoryManager exists.
                    sm?.ModifyVillageSafety(-10);
                    ShopClosed = true;
                }
                break;
            case "travellers_arrive":
                sm?.GrowVillage();
                break;
            case "merchant_caravan":
                ShopClosed = false;
                break;
        }
        // With an interval under ten seconds, events overlap.
        yield return new WaitForSeconds(10);
        OnEventEnded?.Invoke(e);
    }
}
