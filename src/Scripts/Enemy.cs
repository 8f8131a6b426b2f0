/*
 * Drives one 2D enemy. Start scales its stats by difficulty, registers it in
 * GameManager.control.enemies and seeds per-enemy randomness. Each frame, Update then picks
 * between chasing (Move) and Perlin-noise wandering (Idle), based on sight, the cooldown counter
 * and distance to the player. Move starts the Attack coroutine, which waits out an animation, then
 * hits through raycasts or a spawned projectile while speedMult is lowered. Damage lowers health
 * and calls Die, which disables colliders and may drop an endless-mode item. Start must run before
 * the other members, since it fetches the rigidbody, animator and audio sources they use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(HealthBar))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class Enemy : MonoBehaviour {
    //Components
    private Rigidbody2D rb;
    private Animator anim;
    /// <summary>
    /// Indexed by position: 0 plays footsteps, 1 is a per-enemy source that Start re-pitches and
    /// Die stops, and 2 plays one-shot clips through PlaySound. The object therefore needs at least
    /// three AudioSource components.
    /// </summary>
    private AudioSource[] audioSources;

    public bool loaded;
    /// <summary>
    /// Set true at the end of Die; if already true when Start runs, the enemy is killed at once and
    /// its death is sped up.
    /// </summary>
    public bool dead;

    //Actions
    private bool onLadder;

    public int health = 50;
    [Header("Enemy Data")]
    public int id;
    /// <summary>
    /// Counted in frames. A positive value means alerted and counts down while chasing; a negative
    /// value keeps the enemy dormant and counts up to zero, e.g. -120 gives about 120 frames of
    /// standing still.
    /// </summary>
    public int cooldown;
    public float detectionRange;
    public int headshotMultiplier = 20;
    public LayerMask coverMask;
    public LayerMask ground;

    #region Movement
    [Header("Movement Data")]
    private float speedMult = 1;
    public Vector2 speed = new Vector2(5, 0f);
    private int idleOffset;
    public float idleAreaMin = -5, idleAreaMax = 5;
    private Vector3 direction;
    public Vector3 idlePosition;
    /// <summary>
    /// Smoothed chase velocity, stored negated relative to the facing side; Move writes it to the
    /// rigidbody, flipped back, only when CheckCollisions finds ground.
    /// </summary>
    private Vector2 velocity;
    public Vector3 raycastOffset = new Vector3(0, 2f, 0);
    public float FOV = 45f;
    #endregion

    #region Combat
    [Header("Combat Data")]
    public EnemyAttack[] attacks;
    public bool attackOnDeath;
    public int onDeathAttack;


    public int damage;
    private float attackDelay;
    public LayerMask layerMask;
    public Transform shot;
    public GameObject bloodHitPrefab;
    #endregion

    #region Sound
    [Header("Sound Data")]
    public AudioClip deathSound;
    public AudioClip hurtSound, headShotSound;
    public AudioClip[] footstepSounds;
    #endregion

    public enum AttackType { Projectile, Melee, Area, Slam };

    private EnemyData data = new EnemyData();


    void Start()
    {
        // Runs after any EnemySpawner multipliers set right after Instantiate, e.g. health 50 with
        // spawner multiplier 2 and difficulty 1.5 becomes 150.
        damage = (int)(damage * GameManager.control.difficulty.enemyDamageMultiplier);
        health = (int)(health * GameManager.control.difficulty.enemyHealthMultiplier);
        speed *= GameManager.control.difficulty.enemySpeedMultiplier;
        idlePosition = transform.position;

        //Destroy if this thing shouldn't be loaded but then loading is happening
        if ( !loaded && GameManager.control != null && GameManager.control.loading ) {
            Destroy( gameObject );
            return;
        }

        //Generate some of the random data for the enemy, like its speed
        speed *= Random.Range( 0.8f, 1.2f );

        direction = Vector2.right * transform.localScale.x;

        GameManager.control.enemies.Add( this );
        audioSources = GetComponents<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();

        audioSources[ 1 ].pitch = Random.Range( 0.5f, 1.5f );

        idleOffset = Random.Range( -100, 100 );

        anim.SetFloat( "Speed", Mathf.Abs( rb.velocity.x ) );

        // Damage(health) brings health to exactly zero, sending an enemy flagged dead through Die,
        // where the set flag stops all audio and speeds up the animation.
        if ( dead ) Damage( health );
    }

    public void Save() {

        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;

        // These are raw quaternion components, not Euler angles, so rebuilding the rotation needs
        // all four.
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;

        data.health = health;
        data.id = id;

        data.dirX = direction.x;
        data.dead = dead;

        GameManager.control.saveData.enemies.Add( data );
    }

    void Update()
    {
        if ( Time.timeScale == 0f || dead ) return;

        //AI management if we're not dead
        if ( health > 0 && cooldown >= 0 ) {
            // Chase while the player is visible, while an alert cooldown is still running, or
            // whenever the player is within 3 units regardless of sight; otherwise wander.
            if ( CanSeePlayer() || cooldown > 0 || Vector2.Distance(transform.position, GameManager.control.player.transform.position) < 3f) {
                Move();
            } else {
                Idle();
            }

            anim.SetFloat( "Speed", Mathf.Abs( rb.velocity.x ) );

            // The countdown only advances on frames where the AI runs, so about 500 frames after
            // the last sighting the enemy falls back to Idle unless the player is seen again or
            // comes within 3 units.
            if ( cooldown > 0 ) {
                cooldown--;
            }
        } else if ( health > 0 ) {
            cooldown++;
        }
    }

    void Move()
    {
        if ( Vector2.Distance( transform.position , GameManager.control.player.transform.position ) > 2f ) {
            if ( attackDelay + 3f < Time.time ) {
                // A non-projectile pick is skipped without touching attackDelay, so another pick
                // is tried next frame.
                EnemyAttack a = attacks[ Random.Range( 0, attacks.Length ) ];
                if ( a.type == AttackType.Projectile ) {
                    StartCoroutine( Attack( a ) );
                    attackDelay = Time.time + a.delayAmount;
                }
            }

            // Eases 3% of the remaining gap per frame, e.g. facing right with speed 5 the value
            // goes from 0 to -0.15 on the first frame; the rigidbody later receives its negation.
            velocity.x = Mathf.Lerp( velocity.x, transform.localScale.x * -speed.x * speedMult, 0.03f );
            velocity.y = Mathf.Lerp( velocity.y, transform.localScale.y * -speed.y * speedMult, 0.03f );

        } else {

            if ( attackDelay < Time.time ) {
                EnemyAttack a = attacks[ Random.Range( 0, attacks.Length ) ];
                // Re-rolls until a non-projectile entry comes up, so attacks needs at least one
                // Melee, Area or Slam entry for this loop to end.
                while ( a.type == AttackType.Projectile ) {
                    a = attacks[ Random.Range( 0, attacks.Length ) ];
                }

                Debug.Log( a.type );
                StartCoroutine( Attack( a ) );
                attackDelay = Time.time + a.delayAmount;
            }
        }

        //Check collisions on x and y after adding velocity so we can respond to them immediately
        if ( CheckCollisions() )
            rb.velocity = -velocity;

        //Direction calculation for if we're flipped or not
        if ( GameManager.control.player.transform.position.x > transform.position.x ) {
            direction = Vector2.right;
            transform.localScale = new Vector3( 1f, 1f, 1f );
        } else if ( GameManager.control.player.transform.position.x < transform.position.x ) {
            direction = Vector2.left;
            transform.localScale = new Vector3( -1f, 1f, 1f );
        }

        //Gravity topping
        if ( onLadder ) if ( GameManager.control.player.transform.position.y >= transform.position.y ) {
            // On a ladder with the player level or above, gravity is switched off and the return
            // skips the reset below, letting the enemy hold its height.
            rb.gravityScale = 0f;
            return;
        }

        rb.gravityScale = 1f;
    }

    void Idle() {
        //Calculation for perlin noise based movement

        float idleDirection = Mathf.PerlinNoise( Time.time, idleOffset ) - 0.45f;
        //HOLD STILL
        if ( idleDirection < 0.05 && idleDirection > -0.05 )
            idleDirection = 0f;
        //MAKE SURE THEY DONT LEAVE THE RANGE
        if ( ( transform.position.x < idlePosition.x + idleAreaMin ) && ( idleDirection < 0f ) || ( transform.position.x > idlePosition.x + idleAreaMax ) && ( idleDirection > 0f ) )
            idleDirection = -idleDirection;

        // The bounds check above flips the drive before facing is set, e.g. at x 4.8 with the area
        // starting at 5, a drive of -0.2 becomes 0.2 and the enemy turns right. The force applied
        // is drive × speed × 3, so 0.2 with speed (5, 0) pushes (3, 0).
        if (idleDirection > 0f)
        {
            direction = Vector2.right;
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (idleDirection < 0f)
        {
            direction = Vector2.left;
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        //APPLY ALL THAT STUFF
        rb.AddForce( idleDirection * speed * 3, ForceMode2D.Force );
    }

    /// <summary>
    /// With doAnim set, fires the matching animator trigger and waits attack.speed seconds before
    /// resolving the hit. Without it the hit is immediate, as for the death attack.
    /// </summary>
    IEnumerator Attack(EnemyAttack attack, bool doAnim = true)
    {
        speedMult = -0.2f;

        if ( attack.type == AttackType.Melee ) {
            if ( doAnim ) {
                anim.SetTrigger( "Attack" );
                yield return new WaitForSeconds( attack.speed );
            }

            //Spawn pseudo-projectile if needed
            if ( attack.prefab != null )
                Instantiate( attack.prefab , transform.position + raycastOffset, Quaternion.identity, transform );

            //Raycast out in front of em to see if they hit any players
            RaycastHit2D r = Physics2D.Raycast(transform.position + raycastOffset , direction, 2.5f, layerMask);
            if ( r.collider != null ) {
                Debug.DrawLine( transform.position + raycastOffset, r.point, Color.green, attack.delayAmount );
                if ( r.collider.tag == "Player" ) {
                    Debug.Log( "Somthing has hit the player!" );
                    r.collider.GetComponent<Player2D>().Damage( attack.damage * damage );
                    Instantiate( bloodHitPrefab, r.point, Quaternion.LookRotation( transform.TransformDirection( Vector3.forward ), (Vector3)r.normal ) );
                }
            } else {
                Debug.DrawRay( transform.position + raycastOffset, direction, Color.red, attack.delayAmount );
            }

        } else if ( attack.type == AttackType.Projectile ) {
            if ( doAnim ) {
                anim.SetTrigger( "Launch" );
                yield return new WaitForSeconds( attack.speed );
            }

            GameObject proj = Instantiate( attack.prefab, shot.position, Quaternion.identity );
            // Aims from the muzzle at the player's pivot: the difference vector's angle in degrees
            // becomes the z rotation, pointing the projectile's local x axis at the player.
            float angle = Mathf.Atan2( (GameManager.control.player.transform.position.y - shot.transform.position.y), (GameManager.control.player.transform.position.x - shot.transform.position.x) );
            float rotZ = Mathf.Rad2Deg * angle;
            proj.transform.rotation = Quaternion.Euler( 0, 0, rotZ);

            // attack.speed doubles as the wind-up wait above and as this impulse along the local x
            // axis.
            proj.GetComponent<Rigidbody2D>().AddRelativeForce( new Vector2(attack.speed,0), ForceMode2D.Impulse );
            proj.GetComponent<EnemyBullet>().damage = damage * attack.damage;
        } else if (attack.type == AttackType.Slam) {
            if (doAnim)
            {
                anim.SetTrigger("Slam");
                yield return new WaitForSeconds(attack.speed);
            }

            // Probes 0.1 units below the pivot; the floor normal orients the sideways scans, and a
            // miss leaves a zero normal.
            RaycastHit2D floor = Physics2D.Raycast(transform.position, Vector2.down, 0.1f, layerMask);
            Vector2 normal = floor.normal;

            Instantiate(attack.prefab, transform.position , Quaternion.Euler(normal));

            //Raycast out to both sides to see if they hit any players
            RaycastHit2D[] r = Physics2D.RaycastAll(transform.position + (Vector3) (normal * 0.1f), Vector3.ProjectOnPlane(Vector2.right, normal), 3f, layerMask);
            Debug.DrawRay(transform.position + (Vector3)(normal*0.1f) + Vector3.left*3f, Vector3.ProjectOnPlane(Vector2.right, normal) * 6, Color.green , 3);
            // Each side is scanned separately for 3 units along the floor tangent, just above the
            // surface. Every Player collider crossed takes attack.damage × damage.
            foreach ( RaycastHit2D hit in r ) {
                if (hit.collider.tag == "Player")
                {
                    Debug.Log("Hit " + hit.collider.name);
                    hit.collider.GetComponent<Player2D>().Damage(attack.damage * damage);
                }
            }
            r = Physics2D.RaycastAll(transform.position + (Vector3)(normal * 0.1f), Vector3.ProjectOnPlane(Vector2.left, normal), 3f, layerMask);
            foreach (RaycastHit2D hit in r)
            {
                if (hit.collider.tag == "Player")
                {
                    Debug.Log("Hit " + hit.collider.name);
                    hit.collider.GetComponent<Player2D>().Damage(attack.damage * damage);
                }
            }
        }

        speedMult = 1;
        Debug.Log( "Enemy Attack" );
    }

    public void Damage(int damageAmount) {
        health -= damageAmount;

        PlaySound( hurtSound );
        anim.SetTrigger( "Damage" );

        //Die
        if ( health <= 0 ) {
            GetComponent<HealthBar>().healthDisplay = 0;
            Die();
        } else {
            // The bar value is health divided by 100, e.g. 35 health shows 0.35.
            GetComponent<HealthBar>().healthDisplay = health * 0.01f;
        }
    }
    
    public void Die()
    {
        rb.gravityScale = 1;
        audioSources[1].Stop();
        PlaySound( deathSound );
        anim.SetTrigger( "Die" );

        // Only true for enemies already dead before this call, since the flag is set at the end.
        // Their sounds, including the death clip just started, are cut, and the animation runs ten
        // times faster.
        if ( dead ) {
            foreach ( AudioSource a in audioSources ) a.Stop();
            anim.speed = 10f;
        }

        if ( attackOnDeath ) StartCoroutine( Attack( attacks[ onDeathAttack ] , false ) );

        //Disable colliders
        foreach( Collider2D c in GetComponents<Collider2D>() ) {
            c.enabled = false;
        }
        // Colliders on the first child are disabled too, so the object needs at least one child.
        foreach ( Collider2D c in transform.GetChild(0).GetComponents<Collider2D>() ) {
            c.enabled = false;
        }

        Debug.Log(( (float)id / (GameManager.control.enemyPrefabs.Length-1) )/2f);
        // The value passed to GameManager.Chance is id divided by the last prefab index, halved.
        // For example, id 4 of 5 prefabs gives 4 / 4 / 2 = 0.5, and id 0 gives 0.
        if ( GameManager.control.endlessMode && GameManager.Chance( ((float)id / ( GameManager.control.enemyPrefabs.Length - 1 ) )/2f ) )
        {
            Instantiate( GameManager.control.endlessModeItemPrefabs[ Random.Range( 0, GameManager.control.endlessModeItemPrefabs.Length - 1 ) ], transform.position, Quaternion.identity );
            Debug.Log("Enemy dropped something");
        }

        if ( GameManager.control.endlessMode ) GameManager.control.enemies.Remove( this );

        dead = true;
    }

    private bool CanSeePlayer()
    {
        Vector3 toPlayer = GameManager.control.player.transform.position + new Vector3(0,0.8f) - (transform.position + raycastOffset);
        if ( Vector3.Angle( toPlayer , direction ) <= FOV * 0.5f ) {
            //do a raycast to see if the player is in line of sight
            RaycastHit2D hit = Physics2D.Raycast( transform.position + raycastOffset, toPlayer, detectionRange, coverMask );
            // The first collider on coverMask within detectionRange must be the player itself, so
            // anything on that mask in between blocks sight.
            if (hit.collider != null)
            {
                Debug.DrawLine( transform.position + raycastOffset, hit.point, Color.green );
                if ( hit.transform.CompareTag( "Player" ) )
                {
                    // Alerts every Enemy with a collider within 5 units of a point 2 units above
                    // this one, which also wakes dormant ones by replacing their negative
                    // cooldown. This enemy then gets 500.
                    foreach ( Collider2D c in Physics2D.OverlapCircleAll( transform.position + new Vector3( 0, 2f, 0 ), 5f ) ) {
                        if ( c.GetComponent<Enemy>() != null  ) {
                            c.GetComponent<Enemy>().cooldown = 600;
                        }
                    }
                    cooldown = 500;
                    return true;
                }
            } else {
                Debug.DrawRay( transform.position + raycastOffset, toPlayer, Color.red );
            }
        }

        return false;
    }

    public void PlaySound( AudioClip sound ) {
        audioSources[ 2 ].pitch = Random.Range( 0.8f, 1.2f );
        audioSources[ 2 ].clip = sound;
        audioSources[ 2 ].Play();
    }
    public void FootStep()
    {
        audioSources[0].pitch = Random.Range(0.85f, 1.15f);
        // The default clip comes from the global SoundManager index; a FootstepSoundOverride on
        // the surface within 0.5 units below replaces it with its own index into the same array.
        audioSources[0].clip = footstepSounds[ SoundManager.sound.soundIndex ];
        RaycastHit2D footstep = Physics2D.Raycast( transform.position, Vector2.down, 0.5f, layerMask);
        if (footstep.collider != null) {
            if ( footstep.collider.GetComponent<FootstepSoundOverride>() != null ) {
                audioSources[0].clip = footstepSounds[ footstep.collider.GetComponent<FootstepSoundOverride>().id ];
            }
        }
        audioSources[0].Play();
    }

    void OnCollisionEnter2D( Collision2D collision ) {
        if ( collision.relativeVelocity.magnitude > 0.5f ) {
            if ( collision.collider.GetComponent<Door>() != null ) {
                Door d = collision.collider.GetComponent<Door>();
                d.Open( false );
            }
        }
    }

    void OnTriggerEnter2D( Collider2D other ) {
        if ( other.tag == "Climbable" ) {
            onLadder = true;
        }
    }
    void OnTriggerExit2D( Collider2D other ) {
        if ( other.tag == "Climbable" ) {
            onLadder = false;
        }
    }

    /// <summary>
    /// Casts a small circle down, then left, then right, each only if the previous one hit nothing
    /// on the ground mask. The first hit decides the result: true for a Ground tag, false for any
    /// other tag. Move applies velocity only when this returns true.
    /// </summary>
    private bool CheckCollisions()
    {
        RaycastHit2D columnCast = Physics2D.CircleCast(transform.position, 0.1f, Vector2.down, 0.1f, ground);
        if(columnCast.collider != null)
        {
            Debug.DrawLine(transform.position, columnCast.point);
            if (columnCast.collider.tag == "Ground")
            {
                //zero out the velocity
                return true;
            }
            else
            {
                return false;
            }

        } else
        {
            columnCast = Physics2D.CircleCast(transform.position, 0.2f, Vector2.left, 0.5f, ground);
            if(columnCast.collider != null)
            {
                Debug.DrawLine(transform.position, columnCast.point);
                if (columnCast.collider.tag == "Ground")
                {
                    //zero out the velocity
                    return true;
                }
                else
                {
                    return false;
                }
            } else
            {
                columnCast = Physics2D.CircleCast(transform.position, 0.2f, Vector2.right, 0.5f, ground);
                if (columnCast.collider != null)
                {
                    Debug.DrawLine(transform.position, columnCast.point);
                    if (columnCast.collider.tag == "Ground")
                    {
                        //zero out the velocity
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                } else
                    return false;
            }
        }
    }
}

/// <summary>
/// Per-attack settings: damage multiplies the enemy's damage, speed is both the wind-up in seconds
/// and the projectile impulse, and delayAmount is added to Time.time to hold off the next attack.
/// </summary>
[System.Serializable]
public class EnemyAttack
{
    public string name = "Attack";
    public Enemy.AttackType type;
    public float delayAmount;
    public int damage;
    public float spread;
    public float speed;
    public GameObject prefab;
}
