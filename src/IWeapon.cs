/// <summary>
/// Damage and range values plus primary and alternate attack entry points.
/// </summary>
public interface IWeapon
{
    int Damage { get; }

    int Range { get; }

    void OnAttack();

    void OnAltAttack();
}
