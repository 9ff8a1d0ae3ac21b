/*
 * Fireball ability: BeginActive and StartActive raise the active flag behind Ongoing, and
 * CompleteActive clears it. EndActive spawns a FireballProjectile and hands it this component's
 * damage, launch arc and bounce settings.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Fireball : MonoBehaviour, IActive
{
    [TabGroup("Fireball Projectile"), SerializeField] private int fireballDamage = default;
    [TabGroup("Fireball Projectile"), SerializeField] private FireballProjectile fireballProjectile = default;
    [TabGroup("Fireball Projectile"), SerializeField] private Transform spawnPosition = default;

    [TabGroup("Launch Details"), SerializeField] private float launchDistance = default;
    [TabGroup("Launch Details"), SerializeField] private float launchHeight = default;
    [TabGroup("Launch Details"), SerializeField] private float launchDuration = default;
    /// <summary>
    /// The curves are sampled with progress from 0 to 1, and the result is scaled by the matching
    /// height to give the vertical offset.
    /// </summary>
    [TabGroup("Launch Details"), SerializeField] private AnimationCurve launchCurve = default;

    [TabGroup("Bounce Details"), SerializeField] private float bounceDistance = default;
    [TabGroup("Bounce Details"), SerializeField] private float bounceHeight = default;
    [TabGroup("Bounce Details"), SerializeField] private float bounceDuration = default;
    [TabGroup("Bounce Details"), SerializeField] private AnimationCurve bounceCurve = default;

    [SerializeField] private Sprite icon = default;

    private bool active;

    public bool usesOffset;
    public Sprite Icon => icon;
    public bool Toggle => false;

    public bool Ongoing => active;

    public void CompleteActive()
    {
        active = false;
    }

    public void EndActive()
    {
        LaunchFireball();
    }

    /// <summary>
    /// The projectile is created at spawnPosition as a child of this object, but its arc is
    /// measured from the origin passed in. That origin is half a unit below this object when
    /// usesOffset is set, and spawnPosition itself otherwise. When the two differ horizontally, the
    /// projectile starts partway along its launch.
    /// </summary>
    public void LaunchFireball()
    {
        Instantiate(fireballProjectile, 
            spawnPosition.position, 
            Quaternion.identity, transform)    
            .Initialize(
            usesOffset ? (Vector2)transform.position - Vector2.up * 0.5f : (Vector2)spawnPosition.position, 
            fireballDamage, 
            launchDistance, 
            launchHeight, 
            launchDuration, 
            launchCurve, 
            bounceDistance, 
            bounceHeight, 
            bounceDuration, 
            bounceCurve);
    }

    public void StartActive()
    {
        active = true;
    }

    public void BeginActive()
    {
        active = true;
    }
}
