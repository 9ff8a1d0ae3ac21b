/*
 * Holds current and maximum health, takes damage, and raises an int-valued event.
 */
using System;

public interface IDamageable
{
    int CurrentHealth { get; set; }

    int MaximumHealth { get; set; }

    void TakeDamage(int amount);

    event Action<int> HealthUpdateHandler;
}
