/*
 * Each frame picks a routine state from the hour, taken from DayNightCycle or fixed at noon when
 * none exists, and from the routineType string. Only the Move state causes action, walking the NPC
 * round its waypoints in a loop.
 */
using UnityEngine;

public class NPCRoutine : MonoBehaviour
{
    public string routineType = "villager"; // "merchant", "guard", "villager"
    public Transform[] waypoints;
    public float moveSpeed = 1.5f;
    public float idleTime = 3f;
    public float workHoursStart = 8f;
    public float workHoursEnd = 18f;

    int wpIndex;
    float stateTimer;
    RoutineState state = RoutineState.Idle;

    enum RoutineState { Idle, Move, Work, Socialize, Sleep }

    void Update()
    {
        var day = DayNightCycle.Instance;
        // For example, timeOfDay 0.75 gives hour 18.
        float hour = day != null ? day.timeOfDay * 24f : 12f;

        RoutineState target;
        // Sleep takes priority for every type outside 6 to 22, so guards stop patrolling at night.
        // Merchants use the editable work hours; any other type uses the fixed 7 to 19 window.
        if (hour < 6f || hour > 22f) target = RoutineState.Sleep;
        else if (routineType == "merchant")
            target = (hour >= workHoursStart && hour < workHoursEnd) ? RoutineState.Work : RoutineState.Idle;
        else if (routineType == "guard")
            target = RoutineState.Move; // always patrolling
        else
            target = (hour >= 7f && hour < 19f) ? RoutineState.Work : RoutineState.Idle;

        // The state is recomputed from scratch every frame and keeps no memory of the previous
        // one.
        state = target;

        if (state == RoutineState.Move && waypoints != null && waypoints.Length > 0)
        {
            var dir = waypoints[wpIndex].position - transform.position;
            // Zeroing y keeps height differences out of both the arrival distance and the facing
            // direction.
            dir.y = 0;
            if (dir.magnitude > 0.5f)
            {
                transform.Translate(dir.normalized * moveSpeed * Time.deltaTime, Space.World);
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), 5f * Time.deltaTime);
            }
            else
            {
                stateTimer += Time.deltaTime;
                // After arriving within 0.5 units, the NPC waits just over a second before moving
                // on. The modulo wraps the route, so with three waypoints index 2 goes back to 0.
                if (stateTimer > 1f) { stateTimer = 0f; wpIndex = (wpIndex + 1) % waypoints.Length; }
            }
        }
    }
}
