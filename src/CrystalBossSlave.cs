/*
 * Drives a boss enemy through a state machine. Public calls such as FireShards, Summon, EnterFinal
 * and TransformBack set a state, start an animation and reset elapsedTime. Update then hands each
 * frame to the handler for the current state, which waits out its timer and moves to the next
 * state. The summon sequence picks enemies and spawn points into toSpawn, opens portals there,
 * creates the enemies into spawned and closes the portals. It then waits until each summoned enemy
 * has reported its death through SummonedDeath. The final sequence repeats that portal cycle
 * whenever fewer than numEnemiesDuringFinal summoned enemies remain.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent( typeof( SpriteAnimationController ) )]
public class CrystalBossSlave : MonoBehaviour
{
    [SerializeField]
    GameObject shardPrefab;

    [SerializeField]
    int shardsPerSide = 1;

    [SerializeField]
    float shardDegreeSpacing = 7.5f;

    [SerializeField]
    float shardOffset = 1.5f;

    [SerializeField]
    GameObject portalPrefab;

    Transform player;
    SpriteAnimationController animationController;

    [HideInInspector]
    public List<SpawnList> spawnList;

    [SerializeField]
    State state;

    float elapsedTime;
    /// <summary>
    /// Number of enemies ChooseSummon drew for the current normal summon wave.
    /// </summary>
    int numSummoned;

    /// <summary>
    /// Added to the transform position each frame to give center, the point shards are aimed from
    /// and spawned around; a boss at (0,0) has center (2,3).
    /// </summary>
    Vector2 centerOffset = new Vector2( 2, 3 );
    Vector2 center = Vector2.zero;

    /// <summary>
    /// Enemies this boss created that have not yet reported their death; as it empties,
    /// SummonInvincible returns to Idle and FinalForm summons replacements.
    /// </summary>
    List<EnemyController> spawned = new List<EnemyController>();
    /// <summary>
    /// Prefab and position pairs filled by ChooseSummonCreatePortal and read later by SummonChosen,
    /// so enemies appear exactly where the portals were opened.
    /// </summary>
    List<ToSpawn> toSpawn = new List<ToSpawn>();
    List<SpriteAnimationController> portals = new List<SpriteAnimationController>();

    [SerializeField]
    private float ShardTelegraphTime = 1.0f;
    [SerializeField]
    private float SummonTransformTime = 0.6f;
    [SerializeField]
    private int minSummoned = 5;
    [SerializeField]
    private int maxSummoned = 10;
    [SerializeField]
    private float summonPortalTime = 1.2f;
    [SerializeField]
    private float closePortalTime = 1.0f;
    [SerializeField]
    private float finalTransformTime = 1.5f;
    [SerializeField]
    private int numEnemiesDuringFinal = 3;

    enum State
    {
        Idle,
        TelegraphShard,
        FireShard,
        SummonTransform,
        SummonPortal,
        ChooseSummon,
        Summon,
        ClosePortal,
        SummonInvincible,
        FinalTransform,
        FinalForm,
        FinalSummonPortal,
        FinalSummon,
        FinalSummonClose,
        TransformBack,
        Die
    }

    private struct ToSpawn
    {
        public Vector3 position;
        public GameObject prefab;
    }

    private void Start()
    {
        player = FindObjectOfType<PlayerController>().transform;
        animationController = GetComponent<SpriteAnimationController>();
    }

    private void Update()
    {
        // Recomputed every frame so shard aiming follows the boss if it moves.
        center = (Vector2)transform.position + centerOffset;

        elapsedTime += Time.deltaTime;

        switch ( state )
        {
            case State.Idle: break;
            case State.TelegraphShard:
                TelegraphShards();
                break;
            case State.FireShard:
                DoFireShards();
                break;
            case State.SummonTransform:
                SummonTransform();
                break;
            case State.SummonPortal:
                SummonPortal();
                break;
            case State.ChooseSummon:
                ChooseSummon();
                break;
            case State.ClosePortal:
                ClosePortals();
                break;
            case State.Summon:
                DoSummon();
                break;
            case State.SummonInvincible:
                SummonInvincible();
                break;
            case State.FinalTransform:
                FinalTransform();
                break;
            case State.FinalForm:
                FinalForm();
                break;
            case State.FinalSummonClose:
                FinalSummonClose();
                break;
            case State.FinalSummonPortal:
                FinalSummonPortal();
                break;
            case State.TransformBack:
                DoTransformBack();
                break;
            default: break;
        }
    }

    /// <summary>
    /// False for the whole normal summon sequence, from SummonTransform to SummonInvincible; the
    /// shard, final-form and idle states return true.
    /// </summary>
    public bool CanHarm()
    {
        return ( state != State.Summon ) && ( state != State.SummonInvincible ) && ( state != State.SummonTransform )
            && ( state != State.ChooseSummon ) && ( state != State.ClosePortal ) && (state != State.SummonPortal );
    }

    /// <summary>
    /// Walks spawned from the end because a kill through TakeDamage calls SummonedDeath, which
    /// removes that enemy from the list; a forward index would skip entries. Each enemy gets 10000
    /// damage with no push direction.
    /// </summary>
    public void Die()
    {
        // kill the babies
        for( int i = spawned.Count - 1; i >= 0; i-- )
        {
            spawned[i].TakeDamage( 10000, Vector2.zero, -1 );
        }
        spawned.Clear();
        gameObject.SetActive( false );
        Destroy( gameObject );
    }

    public void SetFinal2()
    {
    }

    public void SetFinal3()
    {
    }

    /// <summary>
    /// Starts the final sequence: FinalTransform waits finalTransformTime while the Transform
    /// animation plays, then FinalForm takes over.
    /// </summary>
    public void EnterFinal()
    {
        elapsedTime = 0;
        animationController.SetAnimation( "Transform" );
        state = State.FinalTransform;
    }

    void FinalTransform()
    {
        if ( elapsedTime < finalTransformTime )
        {
            return;
        }
        elapsedTime = 0;
        state = State.FinalForm;
    }

    /// <summary>
    /// Runs every frame in the final form. When summoned enemies drop below numEnemiesDuringFinal,
    /// it opens portals for just the shortfall (3 required and 1 alive opens 2). It then loops
    /// through FinalSummonPortal and FinalSummonClose back here.
    /// </summary>
    void FinalForm()
    {
        if ( spawned.Count < numEnemiesDuringFinal )
        {
            ChooseSummonCreatePortal( numEnemiesDuringFinal - spawned.Count );
            state = State.FinalSummonPortal;
            elapsedTime = 0;
        }
    }

    void FinalSummonPortal()
    {
        if ( elapsedTime < summonPortalTime )
        {
            return;
        }
        SummonChosen();
        elapsedTime = 0;
        state = State.FinalSummonClose;
    }

    void FinalSummonClose()
    {
        if ( elapsedTime < closePortalTime )
        {
            return;
        }
        CloseSummoningPortals();
        elapsedTime = 0;
        state = State.FinalForm;
    }

    /// <summary>
    /// Starts the normal summon: SummonTransform, ChooseSummon, SummonPortal, Summon, ClosePortal,
    /// SummonInvincible, then Idle once all summoned enemies are gone.
    /// </summary>
    public void Summon()
    {
        state = State.SummonTransform;
        animationController.SetAnimation( "Summon" );
        elapsedTime = 0;
    }

    private void CloseSummoningPortals()
    {
        foreach( var p in portals )
        {
            p.SetAnimation( "Close" );
        }
        portals.Clear();
    }

    private void ClosePortals()
    {
        if( elapsedTime < closePortalTime )
        {
            return;
        }

        CloseSummoningPortals();
        elapsedTime = 0;
        state = State.SummonInvincible;
    }

    /// <summary>
    /// True only in Idle, so callers can tell that the summon or any other sequence has finished.
    /// </summary>
    public bool Unsummoned()
    {
        return state == State.Idle;
    }

    private void SummonTransform()
    {
        if ( elapsedTime >= SummonTransformTime )
        {
            elapsedTime = 0;
            state = State.ChooseSummon;
        }
    }

    /// <summary>
    /// Fills toSpawn with numSummoned picks. Each pick takes a random spawn list, then a random
    /// prefab and a random spawn point from that same list. One portal is then opened per pick, and
    /// repeated spawn points stack portals.
    /// </summary>
    void ChooseSummonCreatePortal( int numSummoned )
    {
        toSpawn.Clear();
        for ( int i = 0; i < numSummoned; i++ )
        {
            int listId = Random.Range( 0, spawnList.Count );
            var list = spawnList[listId];
            int prefabId = Random.Range( 0, list.prefabs.Count );
            // Redraws the prefab index until the prefab's layer matches this boss's layer, so only
            // enemies on the boss's layer are summoned.
            while ( list.prefabs[prefabId].layer != gameObject.layer )
            {
                prefabId = Random.Range( 0, list.prefabs.Count );
            }
            int spawnPointId = Random.Range( 0, list.spawnPoints.Count );
            ToSpawn newSpawn = new ToSpawn();
            newSpawn.position = list.spawnPoints[spawnPointId].position;
            newSpawn.prefab = list.prefabs[prefabId];
            toSpawn.Add( newSpawn );
        }
        foreach ( var s in toSpawn )
        {
            GameObject g = Instantiate( portalPrefab, s.position, Quaternion.identity );
            // The portal gets the boss's layer too, matching the enemies that will come out of it.
            g.layer = this.gameObject.layer;
            portals.Add( g.GetComponent<SpriteAnimationController>() );
        }
    }

    void ChooseSummon()
    {
        // Integer Random.Range excludes its upper bound, so the +1 makes maxSummoned reachable;
        // the defaults give 5 to 10 enemies.
        numSummoned = Random.Range( minSummoned, maxSummoned + 1 );

        ChooseSummonCreatePortal( numSummoned );

        state = State.SummonPortal;
        elapsedTime = 0;
    }

    private void SummonPortal()
    {
        if ( elapsedTime < summonPortalTime )
        {
            return;
        }
        elapsedTime = 0;

        state = State.Summon;
    }

    /// <summary>
    /// Creates every toSpawn entry and sets summonedBy so each enemy reports its death back through
    /// SummonedDeath.
    /// </summary>
    void SummonChosen()
    {
        foreach ( var s in toSpawn )
        {
            EnemyController e = Instantiate( s.prefab, s.position, Quaternion.identity ).GetComponent<EnemyController>();
            e.summonedBy = this;
            spawned.Add( e );
        }
    }

    /// <summary>
    /// Summons in a single frame and goes straight to ClosePortal, whose timer counts from the
    /// reset already done in SummonPortal.
    /// </summary>
    void DoSummon()
    {
        SummonChosen();

        state = State.ClosePortal;
    }

    /// <summary>
    /// Keeps the boss unharmable, per CanHarm, until every summoned enemy has died, then returns to
    /// Idle.
    /// </summary>
    void SummonInvincible()
    {
        if ( spawned.Count == 0 )
        {
            animationController.SetAnimation( "Idle" );
            state = State.Idle;
        }
    }

    /// <summary>
    /// Starts the shard attack: TelegraphShards waits ShardTelegraphTime while the Fire animation
    /// plays, then DoFireShards fires once and returns to Idle.
    /// </summary>
    public void FireShards()
    {
        elapsedTime = 0;
        animationController.SetAnimation( "Fire" );
        state = State.TelegraphShard;
    }

    void TelegraphShards()
    {
        if ( elapsedTime < ShardTelegraphTime )
        {
            return;
        }
        elapsedTime = 0;
        state = State.FireShard;
    }

    /// <summary>
    /// Called by a summoned EnemyController when it dies; a repeated or unknown report changes
    /// nothing.
    /// </summary>
    public void SummonedDeath( EnemyController ec )
    {
        if ( spawned.Contains( ec ) )
        {
            spawned.Remove( ec );
        }
    }

    /// <summary>
    /// Turns the direction from center to the player into an angle in degrees so the shards can be
    /// fanned around it.
    /// </summary>
    void DoFireShards()
    {
        Vector2 direction = player.position - (Vector3)center;
        direction = direction.normalized;
        float degrees = Mathf.Atan2( direction.y, direction.x ) * Mathf.Rad2Deg;
        // Fires 2 * shardsPerSide + 1 shards spaced shardDegreeSpacing apart. With the defaults 1
        // and 7.5 and the player straight right of center, shards leave at -7.5, 0 and 7.5
        // degrees. Each spawns 1.5 units out from center along its own direction.
        for ( int i = -shardsPerSide; i <= shardsPerSide; i++ )
        {
            float x = Mathf.Cos( Mathf.Deg2Rad * ( degrees + i * shardDegreeSpacing ) );
            float y = Mathf.Sin( Mathf.Deg2Rad * ( degrees + i * shardDegreeSpacing ) );
            Vector2 dir = new Vector2( x, y ).normalized;
            Vector2 pos = center + dir * shardOffset;

            Projectile projectile = Instantiate( shardPrefab, pos, Quaternion.identity ).GetComponent<Projectile>();
            projectile.Direction = dir;
            projectile.origin = Projectile.Origin.Enemy;
        }
        animationController.SetAnimation( "Idle" );
        state = State.Idle;
    }

    /// <summary>
    /// Reverses the final transform; DoTransformBack waits finalTransformTime before returning to
    /// Idle.
    /// </summary>
    public void TransformBack()
    {
        animationController.SetAnimation( "TransformBack" );
        state = State.TransformBack;
        elapsedTime = 0;
    }

    private void DoTransformBack()
    {
        if( elapsedTime < finalTransformTime )
        {
            return;
        }
        elapsedTime = 0;
        state = State.Idle;
    }
}

[System.Serializable]
public class SpawnList
{
    [SerializeField]
    public List<Transform> spawnPoints;
    [SerializeField]
    public List<GameObject> prefabs;
}
