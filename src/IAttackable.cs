using UnityEngine;

/// <summary>Simple interface so any script can deal damage.</summary>
public interface IAttackable
{
    /// <summary>
    /// Implementers receive the damage amount plus a Vector3 tied to the source.
    /// </summary>
    void TakeDamage(float damage, Vector3 from);
}
