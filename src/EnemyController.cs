/*
 * Holds an enemy's hit points and reacts to hits. TakeDamage lowers them, refreshes an optional
 * boss hit bar, and either starts death or freezes the enemy for a knockback slide or a stun.
 * While frozen, ShouldUpdate is false; movement scripts such as Floater check this, and Update
 * here runs the timer that sets it back to true. A death goes to the boss when boss is set,
 * otherwise to the summoning CrystalBossSlave.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteAnimationController))]
public class EnemyController : MonoBehaviour
{
    public bool SetupInStart = false;
    public int hitPoints = 1;

    enum DamageType
    {
        Knockback,
        Stun,
        Immune
    }

    [SerializeField]
    private bool invincible = false;
    [SerializeField]
    private DamageType damageType = DamageType.Knockback;
    [SerializeField]
    private float knockbackDistance = 0.5f;
    [SerializeField]
    private float knockbackTime = 0.5f;
    [SerializeField]
    private float stunTime = 1.5f;

    private float elapsedTime = 0;
    private Vector2 knockbackStart = Vector2.zero;
    private Vector2 knockbackEnd = Vector2.right;
    public bool isDying = false;
    public bool ShouldUpdate = true;
    private SpriteAnimationController animationController;
    public CrystalBossSlave summonedBy;
    public CrystalBoss boss;
    [SerializeField]
    private BossHitBar bossHitBar;

    // Start is called before the first frame update
    void Start()
    {
        animationController = GetComponent<SpriteAnimationController>();
        if( bossHitBar != null )
        {
            bossHitBar.maxHitPoints = hitPoints;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Does work only while frozen and while the level allows updates.
        if( ShouldUpdate || !LevelController.DoUpdates )
        {
            return;
        }

        elapsedTime += Time.deltaTime;
        // Vector2.Lerp clamps its factor at 1, so the enemy rests at knockbackEnd on the frame
        // that ends the slide.
        if( damageType == DamageType.Knockback)
        {
            // player took damage and we're not updating
            transform.position = Vector2.Lerp( knockbackStart, knockbackEnd, elapsedTime / knockbackTime );
            if( elapsedTime > knockbackTime )
            {
                elapsedTime = 0;
                ShouldUpdate = true;
            }
        }
        else
        {
            if( elapsedTime > stunTime )
            {
                elapsedTime = 0;
                ShouldUpdate = true;
            }
        }
    }

    /// <summary>
    /// Only for an enemy with a boss: skips the invincibility and layer checks and applies no
    /// knockback, clamps at zero and calls boss.Die on reaching it.
    /// </summary>
    public void ForceBossDamage( int amount )
    {
        if ( boss == null )
        {
            return;
        }

        hitPoints -= amount;
        if ( hitPoints < 0 )
        {
            hitPoints = 0;
        }
        if( bossHitBar != null )
        {
            bossHitBar.Display();
        }
        if ( hitPoints <= 0 )
        {
            if ( boss != null )
            {
                isDying = true;
                boss.Die();
            }
            else
            {
                animationController.SetAnimation( "Die" );
                isDying = true;
                if( summonedBy != null )
                {
                    summonedBy.SummonedDeath( this );
                }
            }
        }
    }

    public void TakeDamage( int amount, Vector2 direction, int layer = -1 )
    {
        bool canDamage = true;
        if( boss != null )
        {
            // The boss decides from the layer of the hit whether the damage counts.
            canDamage = boss.canDamage( layer );
        }
        if ( !invincible && canDamage )
        {
            hitPoints -= amount;
        }
        if( hitPoints < 0 )
        {
            hitPoints = 0;
        }
        if( bossHitBar != null )
        {
            bossHitBar.Display();
        }
        // A dying enemy still loses hit points and shows the bar, but is not killed or pushed
        // again.
        if( isDying )
        {
            return;
        }

        if ( hitPoints <= 0 )
        {
            // A boss-linked enemy hands its death to the boss and skips knockback; any other enemy
            // plays Die, tells its summoner, and still gets the knockback or stun below.
            if ( boss != null )
            {
                isDying = true;
                boss.Die();
                return;
            }
            else
            {
                animationController.SetAnimation( "Die" );
                isDying = true;
                if ( summonedBy != null )
                {
                    summonedBy.SummonedDeath( this );
                }
            }
        }

        switch ( damageType )
        {
            case DamageType.Knockback:
                elapsedTime = 0;
                ShouldUpdate = false;
                knockbackStart = transform.position;
                // With a unit direction and the default 0.5, the extra 1.5 factor moves the enemy
                // 0.75 units. Immune matches no case, so it is never frozen.
                knockbackEnd = knockbackStart +  direction * knockbackDistance * 1.5f;
                break;
            case DamageType.Stun:
                elapsedTime = 0;
                ShouldUpdate = false;
                break;
        }
    }

    /// <summary>
    /// Starts a slide by a given offset whatever the hit points; Update still picks slide or stun
    /// by damageType.
    /// </summary>
    public void Knockback( Vector2 distance )
    {
        knockbackStart = transform.position;
        knockbackEnd = knockbackStart + distance;
        elapsedTime = 0;
        ShouldUpdate = false;
    }
}
