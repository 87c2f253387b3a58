/*
 * Keeps an integer hit-point count, raises events on changes and death, and turns off the collider
 * and physics on death until Respawn restores them.
 */
using UnityEngine;
using System;

public class Health : MonoBehaviour
{
    public int maxHealth = 100;
    public int health;
    bool dead;

    public event Action<Health, int> OnHealthChanged;
    public event Action<Health> OnDied;

    void Awake()
    {
        health = maxHealth;
    }

    /// <summary>
    /// The float amount is truncated, so 10.9 damage removes 10; health never goes below 0.
    /// </summary>
    public void TakeDamage(float amount, Vector3 from)
    {
        if (dead) return;
        health = Mathf.Max(0, health - (int)amount);
        OnHealthChanged?.Invoke(this, health);
        if (health <= 0) Die();
    }

    public void Heal(float amount)
    {
        if (dead) return;
        // Healing is ignored while dead, so only Respawn can bring a dead object back.
        health = Mathf.Clamp(health + (int)amount, 0, maxHealth);
        OnHealthChanged?.Invoke(this, health);
    }

    void Die()
    {
        // The guard keeps OnDied from being raised twice for one death.
        if (dead) return;
        dead = true;
        // Listeners run before the collider is disabled and the body made kinematic.
        OnDied?.Invoke(this);
        var col = GetComponent<Collider>();
        if (col) col.enabled = false;
        var rb = GetComponent<Rigidbody>();
        if (rb) rb.isKinematic = true;
    }

    public bool IsDead => dead;

    public void Respawn()
    {
        dead = false;
        health = maxHealth;
        var col = GetComponent<Collider>();
        if (col) col.enabled = true;
        var rb = GetComponent<Rigidbody>();
        if (rb) rb.isKinematic = false;
        OnHealthChanged?.Invoke(this, health);
    }
}
