/*
 * Player controller for mouse-look camera, camera-relative movement and a melee swing. Update
 * reads input to turn the camera pivot and pitch, turns the body toward the move direction and
 * starts attacks; FixedUpdate turns the same input into Rigidbody velocity with hand-made gravity.
 * Attacks hit any IAttackable in a sphere in front of the player within an arc.
 */
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
public class ThirdPersonController : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 5f;
    public float sprintSpeed = 8f;
    public float rotationSpeed = 10f;
    /// <summary>
    /// jumpForce is not read anywhere in this class.
    /// </summary>
    public float jumpForce;
    public float gravity = -20f;

    [Header("Camera")]
    public Transform cameraPivot;
    public Transform cameraTransform;
    public float cameraPitchMin = -60f;
    public float cameraPitchMax = 30f;
    public float mouseSensitivity = 2f;

    [Header("Attack")]
    public float attackRange = 2.2f;
    public float attackDamage = 25f;
    public float attackCooldown = 0.6f;
    public float attackArc = 120f;
    public float attackAnimTime = 0.35f;
    public Transform weaponPivot;

    Rigidbody rb;
    bool attacking;
    /// <summary>
    /// Starting far in the past lets the first click attack at once.
    /// </summary>
    float lastAttackTime = -99f;
    float attackAnimStart;

    public bool IsAttacking => attacking;
    public float AttackDamage => attackDamage;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        if (rb == null) rb = gameObject.AddComponent<Rigidbody>();
        // Physics cannot tip or spin the body; turning is done by setting transform.rotation in
        // Update.
        rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        // A centre of mass at about waist height above the pivot.
        rb.centerOfMass = new Vector3(0f, 0.9f, 0f);
    }

    void Update()
    {
        // Mouse look
        float mx = Input.GetAxis("Mouse X") * mouseSensitivity;
        float my = Input.GetAxis("Mouse Y") * mouseSensitivity;

        if (cameraPivot)
        {
            // Yaw goes on the pivot and pitch on the camera, so looking up or down does not tilt
            // the movement basis.
            cameraPivot.Rotate(0f, mx, 0f);
            if (cameraTransform)
            {
                Vector3 euler = cameraTransform.localEulerAngles;
                euler.x -= my;
                // localEulerAngles returns 0 to 360, so a look of 10 degrees up reads 350 and
                // becomes -10 before the clamp.
                if (euler.x > 180f) euler.x -= 360f;
                euler.x = Mathf.Clamp(euler.x, cameraPitchMin, cameraPitchMax);
                cameraTransform.localEulerAngles = new Vector3(euler.x, 0f, 0f);
            }
        }

        // Movement input (in camera space)
        float h = Input.GetAxisRaw("Horizontal");
        float v = Input.GetAxisRaw("Vertical");

        Vector3 move = Vector3.zero;
        if (cameraPivot)
        {
            Vector3 fwd = cameraPivot.forward;
            // Flattened so a pitched pivot does not slow forward movement.
            fwd.y = 0; fwd.Normalize();
            Vector3 right = cameraPivot.right;
            move = fwd * v + right * h;
        }
        else
        {
            move = transform.forward * v + transform.right * h;
        }

        float speed = Input.GetKey(KeyCode.LeftShift) ? sprintSpeed : moveSpeed;
        // Normalizing keeps diagonal input as fast as straight input: (1, 1) becomes length 1
        // times speed.
        move = move.normalized * speed;

        // Rotate character toward move direction
        if (move.sqrMagnitude > 0.001f)
        {
            Quaternion target = Quaternion.LookRotation(move);
            transform.rotation = Quaternion.Slerp(transform.rotation, target, rotationSpeed * Time.deltaTime);
        }

        // Attack
        if (Input.GetMouseButtonDown(0) && Time.time - lastAttackTime > attackCooldown)
        {
            lastAttackTime = Time.time;
            attacking = true;
            attackAnimStart = Time.time;
            DoAttack();
        }
        // attacking stays true for attackAnimTime after a swing and is what IsAttacking reports.
        if (attacking && Time.time - attackAnimStart > attackAnimTime) attacking = false;
    }

    void DoAttack()
    {
        // The sphere is centred 1 unit above the pivot, at about chest height.
        Collider[] hits = Physics.OverlapSphere(transform.position + Vector3.up * 1.0f, attackRange);
        Vector3 fwd = transform.forward;
        foreach (var c in hits)
        {
            var target = c.GetComponentInParent<IAttackable>();
            if (target == null) continue;
            Vector3 toT = c.transform.position - (transform.position + Vector3.up * 1f);
            // Half of attackArc is used on each side of forward: 120 gives hits within 60 degrees
            // either way.
            if (Vector3.Angle(fwd, toT) <= attackArc * 0.5f)
            {
                // Damage is applied once for each collider found, with the player's position as
                // the hit source for knockback.
                target.TakeDamage(attackDamage, transform.position);
            }
        }
    }

    void FixedUpdate()
    {
        // Gravity + velocity
        if (rb != null)
        {
            Vector3 cur = rb.velocity;
            // Gravity is added while falling or airborne, then cancelled below when grounded, so
            // standing velocity stays 0.
            if (cur.y < 0 || !IsGrounded())
            {
                cur.y += gravity * Time.fixedDeltaTime;
            }
            // recompute move in world (camera might own rotation)
            Vector3 wishDir = GetWishDirection();
            // Horizontal velocity is replaced by the input each step, so movement starts and stops
            // at once with no acceleration.
            cur.x = wishDir.x;
            cur.z = wishDir.z;
            // grounded handling
            if (IsGrounded()) cur.y = 0f;
            rb.velocity = cur;
        }
    }

    /// <summary>
    /// Same camera-relative direction and speed as the move in Update, computed again at the
    /// physics step.
    /// </summary>
    Vector3 GetWishDirection()
    {
        float h = Input.GetAxisRaw("Horizontal");
        float v = Input.GetAxisRaw("Vertical");
        Vector3 move = Vector3.zero;
        if (cameraPivot)
        {
            Vector3 fwd = cameraPivot.forward;
            fwd.y = 0; fwd.Normalize();
            move = fwd * v + cameraPivot.right * h;
        }
        else
        {
            move = transform.forward * v + transform.right * h;
        }
        float speed = Input.GetKey(KeyCode.LeftShift) ? sprintSpeed : moveSpeed;
        return move.normalized * speed;
    }

    bool IsGrounded()
    {
        // A 0.3-radius probe 0.2 above the pivot assumes the pivot is at the feet. The player's own
        // colliders are skipped.
        foreach (var c in Physics.OverlapSphere(transform.position + Vector3.up * 0.2f, 0.3f, LayerMask.GetMask("Ground","Default")))
            if (!c.transform.IsChildOf(transform)) return true;
        return false;
    }
}
