/*
 * Controls the player character from input and physics events. Update is frozen while
 * LevelController.DoUpdates is false or the player is dead. Otherwise it plays out knockback,
 * checks the ground, fires or throws the gun, picks the run, jump or idle animation and aims the
 * arms toward the mouse. FixedUpdate applies horizontal movement, jumping and extra gravity. Enemy
 * contacts lower hitPoints through TakeDamage and push the player half a unit sideways, while wall
 * triggers block movement toward the wall.
 */
using UnityEngine;


[RequireComponent(typeof(SpriteAnimationController))]
[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private bool isGrounded;

    /// <summary>
    /// Set only by TakeDamage at zero hit points and cleared by Reset; while it is true, both
    /// Update and FixedUpdate return at once.
    /// </summary>
    private bool isDead = false;

    [SerializeField]
    private float castOffset = 0.3f;

    [SerializeField]
    private float castDistance = 1.2f;

    [SerializeField]
    private float fallMultiplier = 2.5f;

    [SerializeField]
    private float lowJumpMultiplier = 2f;

    [SerializeField]
    private float xMove;

    /// <summary>
    /// Cast to int, Left is 0 and Right is 1; that value indexes the arm sprite arrays, and 1 minus
    /// it gives the other window.
    /// </summary>
    public GunWindow gunWindow;

    public enum GunWindow {
        Left,
        Right
    }

    [HideInInspector]
    public bool HasGun = true;

    [SerializeField]
    private Vector2 AimDirection = Vector2.zero;

    [SerializeField]
    private float GunCooldownTime = 1.25f;

    /// <summary>
    /// Set by the wall triggers; while a flag is set, input toward that side is zeroed.
    /// </summary>
    private bool stopLeft = false;
    private bool stopRight = false;

    public float HorizontalMovePerSec = 2f;
    public float JumpVelocity = 10f;

    [SerializeField]
    private SpriteRenderer[] leftArmSprite;
    [SerializeField]
    private SpriteRenderer[] rightArmSprite;

    [SerializeField]
    private Transform gunPoint;

    [SerializeField]
    private Transform GreenLaunchPoint;

    [SerializeField]
    private Transform PurpleLaunchPoint;

    [SerializeField]
    private GameObject GreenProjectilePrefab;

    [SerializeField]
    private GameObject PurpleProjectilePrefab;

    /// <summary>
    /// Seconds left before the next shot, counted down to 0 in Update.
    /// </summary>
    private float GunCooldown = 0f;

    [SerializeField]
    private Sprite leftArmWGun;
    [SerializeField]
    private Sprite leftArmWOGun;
    [SerializeField]
    private Sprite rightArmWGun;
    [SerializeField]
    private Sprite rightArmWOGun;

    [SerializeField]
    private RectTransform leftWindow;

    [SerializeField]
    private GameObject gunPrefab;

    public GameObject RightArm;
    public GameObject LeftArm;

    private Rigidbody2D rigidBody;
    private SpriteAnimationController animationController;

    /// <summary>
    /// Remembers the last facing, so idle and mid-air animations keep it when there is no
    /// horizontal input.
    /// </summary>
    private bool lastMoveLeft = false;

    [HideInInspector]
    public Transform currentPortal = null;

    [HideInInspector]
    public int hitPoints = 10;
    /// <summary>
    /// Contact damage from OnCollisionStay2D is limited to once every collisionDelay seconds.
    /// </summary>
    private float collisionDelay = 1f;
    private float lastCollisionElapsed = 1f;

    private bool inKnockback = false;
    [SerializeField]
    private float knockbackTime = 0.5f;
    private float knockbackElapsed = 0f;
    private Vector2 knockbackStart = Vector2.zero;
    private Vector2 knockbackEnd = Vector2.up;

    [SerializeField]
    private HitBar hitBar;

    // Start is called before the first frame update
    void Start()
    {
        HasGun = false;
        rigidBody = GetComponent<Rigidbody2D>();
        animationController = GetComponent<SpriteAnimationController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!LevelController.DoUpdates) {
            return;
        }

        if (isDead) {
            return;
        }

        // The timer runs even outside knockback and is reset to 0 by TakeDamage. While knocked
        // back, the player moves along a straight line that Lerp holds at its end, and all input
        // is ignored.
        knockbackElapsed += Time.deltaTime;
        if (inKnockback) {
            transform.position = Vector2.Lerp(knockbackStart, knockbackEnd, knockbackElapsed / knockbackTime);
            if (knockbackElapsed >= knockbackTime) {
                inKnockback = false;
            }
            return;
        }

        UpdateGrounded();
        lastCollisionElapsed += Time.deltaTime;

        GunCooldown -= Time.deltaTime;
        // Clamping to exactly 0 lets the equality test below pass; with GunCooldownTime 1.25,
        // holding Fire1 fires about every 1.25 s.
        if (GunCooldown < 0f) { GunCooldown = 0f; }

        xMove = Input.GetAxis("Horizontal");
        if (xMove < 0f && stopLeft == true) xMove = 0f;
        if (xMove > 0f && stopRight == true) xMove = 0f;

        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Escape deals enough damage to drive hitPoints to 0 and take the death path.
            TakeDamage(1000000f, new Vector2(0f, 0f));
            return;
        }

        if (HasGun && Input.GetButton("Fire1") && GunCooldown == 0f) {
            // LaunchProjectile runs before AimArm, so it uses the aim direction from the previous
            // frame.
            LaunchProjectile();
            GunCooldown = GunCooldownTime;
        }

        if (Input.GetButtonDown("Fire2")) {
            ThrowGun();
        }

        if (isGrounded) {
            GroundedUpdate();
        }
        else {
            UngroundedUpdate();
        }

        // With no horizontal input, whichever arm is active stays as it is.
        if (xMove > 0) {
            RightArm.SetActive(true);
            LeftArm.SetActive(false);
        }
        else if (xMove < 0) {
            RightArm.SetActive(false);
            LeftArm.SetActive(true);
        }

        UpdateArmGraphics();
        AimArm();
    }

    /// <summary>
    /// Casts three rays straight down against the Ground layer only, from a point 0.5 right of and
    /// 1 above the position: one centred and one castOffset to each side. Example: at (3, 0) with
    /// castOffset 0.3 and castDistance 1.2, the rays start at x 3.2, 3.5 and 3.8, y 1, and reach y
    /// -0.2. Any hit means grounded.
    /// </summary>
    private void UpdateGrounded()
    {
        bool[] castsHitGround = new bool[3];

        Vector2 pos = new Vector2(castOffset, 0f);
        Vector2 offset = new Vector2(0.5f, 1f);
        offset += (Vector2)transform.position;
        int layerMask = LayerMask.GetMask("Ground");

        if (Physics2D.Raycast(offset, Vector2.down, castDistance, layerMask)) {
            castsHitGround[0] = true;
        }
        if (Physics2D.Raycast(offset + pos, Vector2.down, castDistance, layerMask)) {
            castsHitGround[1] = true;
        }
        if (Physics2D.Raycast(offset - pos, Vector2.down, castDistance, layerMask)) {
            castsHitGround[2] = true;
        }

        isGrounded = castsHitGround[0] || castsHitGround[1] || castsHitGround[2];
    }

    private void ThrowGun()
    {
        // Throwing needs the gun in hand, a portal to throw through and a gun prefab.
        if (HasGun == false || currentPortal == null || gunPrefab == null) {
            return;
        }

        GameObject go = Instantiate(gunPrefab);
        // The thrown gun starts on the current window's layer and is sent to the other one: from
        // Left (0) the destination is 1 - 0, which is Right.
        go.layer = gunWindow == GunWindow.Left ? LayerMask.NameToLayer("Left") : LayerMask.NameToLayer("Right");

        Gun gun = go.GetComponent<Gun>();
        gun.pc = this;
        gun.portalPoint = currentPortal.transform;
        gun.handPoint = this.gunPoint;
        gun.destinationWindow = (GunWindow)(1 - (int)gunWindow);

        // The gun stays out of hand until ReturnGun is called.
        HasGun = false;
    }

    private void LaunchProjectile()
    {
        Vector2 launchPoint = Vector2.zero;
        LayerMask layer = default;
        GameObject prefabToUse = null;

        // The Left window shoots the green prefab on the Left layer, and the Right window shoots
        // the purple one on the Right layer.
        if (gunWindow == GunWindow.Left) {
            prefabToUse = GreenProjectilePrefab;
            layer = LayerMask.NameToLayer("Left");
        }
        else {
            prefabToUse = PurpleProjectilePrefab;
            layer = LayerMask.NameToLayer("Right");
        }

        // The launch point follows the visible arm: the right arm uses GreenLaunchPoint and the
        // left one PurpleLaunchPoint.
        if (RightArm.activeSelf) { launchPoint = GreenLaunchPoint.position; }
        else { launchPoint = PurpleLaunchPoint.position; }

        GameObject projectileGO = Instantiate(prefabToUse, launchPoint, Quaternion.identity);
        projectileGO.layer = layer;

        Projectile p = projectileGO.GetComponent<Projectile>();
        p.Direction = AimDirection;
        // Marked as the player's own, so Projectile never damages the player with it.
        p.origin = Projectile.Origin.Player;

        SoundManager.Instance.PlaySound("Pew");
    }

    /// <summary>
    /// Taking the gun back also switches windows, from Left to Right or from Right to Left.
    /// </summary>
    public void ReturnGun()
    {
        HasGun = true;
        gunWindow = (GunWindow)(1 - (int)gunWindow);
    }

    private void AimArm()
    {
        // A mouse in the right half of the screen is mirrored about the centre line into the left
        // half. Example: on a 1920-pixel screen, x 1500 becomes 960 - 540 = 420.
        Vector2 mousePosition = Input.mousePosition;
        if (mousePosition.x > Screen.width / 2) {
            mousePosition.x = Screen.width / 2 - (mousePosition.x - Screen.width / 2);
        }

        Rect rectScreen = RectTransformToScreenSpace(leftWindow);
        // The rectangle's y runs down from the top of the screen, so its centre is flipped back to
        // the bottom-up y that Input.mousePosition uses.
        Vector2 leftWindowPosition = new Vector2((rectScreen.xMin + rectScreen.xMax) / 2f, Screen.height - (rectScreen.yMin + rectScreen.yMax) / 2f);

        float angle = Mathf.Atan2(mousePosition.y - leftWindowPosition.y, mousePosition.x - leftWindowPosition.x);

        AimDirection = (mousePosition - leftWindowPosition).normalized;

        angle *= Mathf.Rad2Deg;
        // The right arm gets the angle clamped to -90..90. The left arm gets it mapped to 0..360,
        // clamped to 90..270 and shifted by -180. Example: aiming straight left (180) pins the
        // right arm at 90 and leaves the left arm at 0, while aiming up-right at 45 leaves the
        // right arm at 45 and pins the left arm at -90.
        float secondAngle = angle < 0 ? angle + 360 : angle;
        angle = Mathf.Clamp(angle, -90, 90);
        secondAngle = Mathf.Clamp(secondAngle, 90, 270);
        secondAngle -= 180;

        RightArm.transform.localRotation = Quaternion.Euler(0, 0, angle);
        LeftArm.transform.localRotation = Quaternion.Euler(0, 0, secondAngle);

        // While idle, an arm pinned at its limit hands over to the other arm, turning the player
        // toward the mouse. Aiming straight up pins both arms (90 and -90), so nothing switches.
        if (animationController.CurrentAnimation().Contains("Idle")) {
            if (angle == 90 || angle == -90) {
                if (secondAngle != 90 && secondAngle != -90) {
                    lastMoveLeft = true;
                    RightArm.SetActive(false);
                    LeftArm.SetActive(true);
                }
            }
            if (secondAngle == 90 || secondAngle == -90) {
                if (angle != 90 && angle != -90) {
                    lastMoveLeft = false;
                    RightArm.SetActive(true);
                    LeftArm.SetActive(false);
                }
            }
        }
    }

    private void UpdateArmGraphics()
    {
        // Only the arm pair for the gun's window can show the gun, and only while HasGun is true;
        // the other window's arms always show the empty-hand sprites.
        int gunIndex = (int)gunWindow;
        int otherIndex = 1 - gunIndex;

        leftArmSprite[gunIndex].sprite = HasGun ? leftArmWGun : leftArmWOGun;
        leftArmSprite[otherIndex].sprite = leftArmWOGun;
        rightArmSprite[gunIndex].sprite = HasGun ? rightArmWGun : rightArmWOGun;
        rightArmSprite[otherIndex].sprite = rightArmWOGun;
    }

    private void UngroundedUpdate()
    {
        if (xMove < 0f) {
            lastMoveLeft = true;
            animationController.SetAnimation("JumpLeft");
        }
        else if (xMove > 0f) {
            lastMoveLeft = false;
            animationController.SetAnimation("JumpRight");
        }

        if (xMove == 0f) {
            if (lastMoveLeft) {
                animationController.SetAnimation("JumpLeft");
            }
            else if (!lastMoveLeft) {
                animationController.SetAnimation("JumpRight");
            }
        }
    }

    private void GroundedUpdate()
    {
        if (xMove < 0f) {
            lastMoveLeft = true;
            animationController.SetAnimation("RunLeft");
        }
        else if (xMove > 0f) {
            lastMoveLeft = false;
            animationController.SetAnimation("RunRight");
        }

        if (xMove == 0f) {
            if (lastMoveLeft) {
                animationController.SetAnimation("IdleLeft");
            }
            else if (!lastMoveLeft) {
                animationController.SetAnimation("IdleRight");
            }
        }
    }

    private void FixedUpdate()
    {
        if (!LevelController.DoUpdates || isDead) {
            return;
        }

        Vector2 pos = transform.position;
        // Time.deltaTime inside FixedUpdate is the fixed step, so full input moves
        // HorizontalMovePerSec units per second: with a speed of 2 and a 0.02 s step, that is 0.04
        // units per step.
        pos.x += xMove * Time.deltaTime * HorizontalMovePerSec;
        transform.position = pos;

        // Holding Jump sets the vertical speed on every physics step in which the ground check
        // still reports grounded.
        if (isGrounded && Input.GetButton("Jump")) {
            SoundManager.Instance.PlaySound("Jump");
            rigidBody.velocity = new Vector2(rigidBody.velocity.x, JumpVelocity);
        }

        // Falling adds (fallMultiplier - 1) more gravity, 2.5 times gravity in total with the
        // default. Rising without Jump held adds (lowJumpMultiplier - 1), 2 times in total, so
        // releasing Jump early shortens the jump.
        if (rigidBody.velocity.y < 0) {
            rigidBody.velocity += Vector2.up * Physics2D.gravity.y * (fallMultiplier - 1) * Time.deltaTime;
        }
        else if (rigidBody.velocity.y > 0 && !(Input.GetButton("Jump"))) {
            rigidBody.velocity += Vector2.up * Physics2D.gravity.y * (lowJumpMultiplier - 1) * Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag != "Wall") {
            return;
        }

        // The side is judged by x positions alone, so a wall at exactly the player's x sets
        // neither flag.
        if (collision.transform.position.x < transform.position.x) {
            stopLeft = true;
        }
        else if (collision.transform.position.x > transform.position.x) {
            stopRight = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag != "Wall") {
            return;
        }

        if (collision.transform.position.x < transform.position.x) {
            stopLeft = false;
        }
        else if (collision.transform.position.x > transform.position.x) {
            stopRight = false;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        
    }

    /// <summary>
    /// Treats the RectTransform's world position as screen pixels and returns its rectangle with y
    /// measured down from the top of the screen, shifting x and y from the pivot to the top-left
    /// corner.
    /// </summary>
    private Rect RectTransformToScreenSpace(RectTransform transform)
    {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
        rect.x -= (transform.pivot.x * size.x);
        rect.y -= ((1.0f - transform.pivot.y) * size.y);
        return rect;
    }

    public void TakeDamage(float amount, Vector2 direction)
    {
        // The amount is truncated to whole hit points and the total floors at 0; the hit bar and
        // hurt sound update before the death check.
        hitPoints -= (int)amount;
        hitBar.Display();

        SoundManager.Instance.PlaySound("Hurt");
        if (hitPoints <= 0) {
            hitPoints = 0;
        }
        if (hitPoints == 0) {
            animationController.SetAnimation("Die");
            RightArm.SetActive(false);
            LeftArm.SetActive(false);
            isDead = true;
            return;
        }

        // Knockback is purely horizontal, 0.5 units: directions above -90 and up to 90 degrees
        // push right, and the rest push left. A zero direction gives Atan2 0, so it pushes right.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        if (angle <= 90f && angle > -90f) {
            direction = new Vector2(1f, 0f);
        }
        else {
            direction = new Vector2(-1f, 0f);
        }

        knockbackStart = transform.position;
        knockbackEnd = (Vector2)transform.position + (direction * 0.5f);
        knockbackElapsed = 0f;
        inKnockback = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "GreenEnemy" ||
            collision.gameObject.tag == "PurpleEnemy") {
            // Compares rough centres of the two bodies: 0.5 in from the enemy's position, and 0.5
            // right and 1 up from the player's.
            Vector2 enemyPos = collision.transform.position + new Vector3(0.5f, 0.5f, 0);
            Vector2 playerPos = transform.position + new Vector3(0.5f, 1, 0);

            Vector2 direction = enemyPos - playerPos;
            direction = -direction.normalized;
            if (direction.x != 0f) {
                direction.y = 0f;
            }

            TakeDamage(1, direction);
            // Starting the delay here keeps OnCollisionStay2D from striking again for
            // collisionDelay seconds.
            lastCollisionElapsed = 0f;
            return;
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "GreenEnemy" ||
            collision.gameObject.tag == "PurpleEnemy") {
            Vector2 enemyPos = collision.transform.position + new Vector3(0.5f, 0.5f, 0);
            Vector2 playerPos = transform.position + new Vector3(0.5f, 1, 0);

            Vector2 direction = enemyPos - playerPos;
            if (direction.x != 0f) {
                direction.y = 0f;
            }
            direction = -direction.normalized;

            // Example: with collisionDelay 1, staying in contact costs one hit point a little over
            // every second.
            if (lastCollisionElapsed > collisionDelay) {
                lastCollisionElapsed = 0f;
                TakeDamage(1, direction);
            }
            return;
        }
    }

    /// <summary>
    /// Restores full health and clears death and knockback; gun state and position are left as they
    /// are.
    /// </summary>
    public void Reset()
    {
        isDead = false;
        inKnockback = false;
        hitPoints = 10;
    }
}
