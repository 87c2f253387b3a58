/*
 * Drives an enemy through patrol, chase and attack states and handles its death. Each frame Update
 * finds the Player-tagged object, picks the state from distance, then runs the matching behaviour,
 * which moves through MoveToward or FaceToward. The required Health component holds hit points:
 * its OnDied event is hooked in Awake and starts OnDeath, which stops the state machine, reports
 * the kill to GameManager.Instance and runs a sink-and-fade routine. Hits from the player come in
 * through IAttackable.TakeDamage, which forwards damage to Health, adds knockback, wakes a
 * patrolling enemy and flashes it red.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Health))]
public class EnemyAI : MonoBehaviour, IAttackable
{
    /// <summary>
    /// Dead is only entered from OnDeath; every other state is chosen by distance in Update.
    /// </summary>
    enum EnemyState { Patrol, Chase, Attack, Dead }

    [Header("Detection")]
    public float detectRadius = 12f;
    public float attackRange = 1.8f;
    public float attackDamage = 10f;
    public float attackCooldown = 1.2f;

    [Header("Movement")]
    public float walkSpeed = 2f;
    public float chaseSpeed = 3.5f;
    public float turnSpeed = 5f;

    [Header("Patrol")]
    public Transform[] waypoints;
    public float patrolWait = 1.5f;

    [Header("Senses")]
    public Transform head;

    Health health;
    Transform player;
    int wpIndex;
    /// <summary>
    /// Shared timer: Chase adds to it, Patrol uses it as the wait at a waypoint, and it is reset
    /// only on entering Chase and after each finished wait.
    /// </summary>
    float stateTime;
    float lastAttack;
    /// <summary>
    /// Null until the first hit; after that it holds the renderer colour seen at that hit.
    /// </summary>
    Color? flashBase;
    EnemyState state = EnemyState.Patrol;

    void Awake()
    {
        health = GetComponent<Health>();
        health.OnDied += OnDeath;
        if (head == null) head = transform;
    }

    /// <summary>
    /// Runs from Health.OnDied. Setting Dead first makes Update return at once, so no movement or
    /// attack runs while the body sinks.
    /// </summary>
    void OnDeath(Health h)
    {
        state = EnemyState.Dead;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb) rb.isKinematic = true;
        var gm = GameManager.Instance;
        if (gm) gm.OnEnemyKilled(gameObject);
        StartCoroutine(DeathRoutine());
    }

    /// <summary>
    /// Sinks 0.5 units per second and fades alpha linearly over 1.5 s, so the body drops about 0.75
    /// units before the object is deactivated.
    /// </summary>
    IEnumerator DeathRoutine()
    {
        float t = 0f;
        var rend = GetComponentInChildren<Renderer>();
        Color c = rend ? rend.material.color : Color.white;
        while (t < 1.5f)
        {
            t += Time.deltaTime;
            transform.position += Vector3.down * Time.deltaTime * 0.5f;
            if (rend)
            {
                c.a = 1f - (t / 1.5f);
                rend.material.color = c;
            }
            yield return null;
        }
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (state == EnemyState.Dead) return;

        // The player is looked up by tag until one is found, so an enemy spawned before the player
        // still finds it later.
        if (player == null)
        {
            var go = GameObject.FindGameObjectWithTag("Player");
            if (go) player = go.transform;
        }

        if (player == null) return;

        float dist = Vector3.Distance(transform.position, player.position);

        // Leaving a state needs a larger distance than entering it, so the enemy does not flicker
        // at the edge. With the defaults: chase starts under 12, patrol resumes beyond 18, attack
        // starts under 1.8 and chase resumes beyond 2.34.
        if (state == EnemyState.Patrol && dist < detectRadius)
        {
            state = EnemyState.Chase;
            stateTime = 0f;
        }
        else if (state == EnemyState.Chase)
        {
            stateTime += Time.deltaTime;
            if (dist < attackRange) state = EnemyState.Attack;
            else if (dist > detectRadius * 1.5f) state = EnemyState.Patrol;
        }
        else if (state == EnemyState.Attack)
        {
            if (dist > attackRange * 1.3f) state = EnemyState.Chase;
        }

        // Runs in the same frame as a transition, so a newly chasing enemy moves at once.
        switch (state)
        {
            case EnemyState.Patrol: Patrol(); break;
            case EnemyState.Chase: Chase(); break;
            case EnemyState.Attack: Attack(); break;
        }
    }

    /// <summary>
    /// Steps through waypoints in order with a pause at each; with no waypoints the enemy stands
    /// still.
    /// </summary>
    void Patrol()
    {
        if (waypoints == null || waypoints.Length == 0) return;
        Vector3 target = waypoints[wpIndex].position;
        Vector3 dir = target - transform.position;
        dir.y = 0;
        // Only horizontal distance counts, so a waypoint above or below the enemy can still be
        // reached.
        if (dir.magnitude > 0.5f)
        {
            MoveToward(dir.normalized, walkSpeed);
        }
        else
        {
            stateTime += Time.deltaTime;
            if (stateTime > patrolWait)
            {
                stateTime = 0f;
                // Wraps around, so with 3 waypoints the order is 0, 1, 2, 0.
                wpIndex = (wpIndex + 1) % waypoints.Length;
            }
        }
    }

    void Chase()
    {
        Vector3 dir = player.position - transform.position;
        dir.y = 0;
        MoveToward(dir.normalized, chaseSpeed);
    }

    void Attack()
    {
        FaceToward(player.position);
        // lastAttack starts at 0, so the first hit can land once Time.time passes attackCooldown;
        // after that hits come at most once per cooldown.
        if (Time.time - lastAttack > attackCooldown)
        {
            lastAttack = Time.time;
            var hp = player.GetComponentInParent<Health>();
            if (hp) hp.TakeDamage(attackDamage, transform.position);
        }
    }

    /// <summary>
    /// Turns toward the move direction before moving.
    /// </summary>
    void MoveToward(Vector3 dir, float speed)
    {
        FaceToward(transform.position + dir);
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb && !rb.isKinematic)
        {
            // Keeps the current vertical velocity so gravity still acts on a physics body.
            rb.velocity = new Vector3(dir.x * speed, rb.velocity.y, dir.z * speed);
        }
        else
        {
            transform.Translate(dir * speed * Time.deltaTime);
        }
    }

    void FaceToward(Vector3 worldPoint)
    {
        Vector3 dir = worldPoint - transform.position;
        dir.y = 0;
        // Skips the turn when the point is almost straight above or below, which would give
        // LookRotation a near-zero vector.
        if (dir.sqrMagnitude < 0.001f) return;
        Quaternion target = Quaternion.LookRotation(dir);
        // turnSpeed times deltaTime is the fraction of the turn done this frame, so the enemy
        // eases toward the target over several frames.
        transform.rotation = Quaternion.Slerp(transform.rotation, target, turnSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Health takes the damage first; if that kills the enemy, Health.Die has already made the body
    /// kinematic, so no knockback is applied.
    /// </summary>
    public void TakeDamage(float damage, Vector3 from)
    {
        health.TakeDamage(damage, from);
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb && !rb.isKinematic)
        {
            // A push of strength 3 away from the hit source, flattened only by the normalization,
            // not in height.
            Vector3 push = (transform.position - from).normalized * 3f;
            rb.AddForce(push);
        }
        // Being hit wakes a patrolling enemy even when the player is outside detectRadius.
        if (state == EnemyState.Patrol) state = EnemyState.Chase;
        Flash();
    }

    void Flash()
    {
        var rend = GetComponentInChildren<Renderer>();
        if (rend)
        {
            var m = rend.material;
            // The colour before the first flash, so a hit during a flash does not keep the red.
            Color orig = flashBase ??= m.color;
            StartCoroutine(FlashRoutine(m, orig));
        }
    }

    IEnumerator FlashRoutine(Material m, Color orig)
    {
        // Shows the hit tint for 0.12 s, then puts back the colour passed in.
        m.color = new Color(1f, 0.3f, 0.3f);
        yield return new WaitForSeconds(0.12f);
        m.color = orig;
    }
}
