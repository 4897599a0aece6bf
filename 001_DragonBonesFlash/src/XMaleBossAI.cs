/*
 * Drives the boss's ground movement. It patrols between MinX and MaxX and turns at ledges and
 * walls reported by the collision component. About every 0.16 s it repositions against its current
 * target, either by jumping toward or away from it or by teleporting onto an upper platform.
 * _resetTime is a short lockout that Update counts down, so reversals and chase jumps don't
 * retrigger at once. _forcedJump marks an airborne move: it blocks patrol turns and new decisions
 * until the floor callback clears it. The public WillRun, WillFollow, WillPlatform and
 * RangeToTarget fields are switched by the phase component.
 */
using System;
using System.Collections;
using UnityEngine;

public class XMaleBossAI : EnemyAIBase
{
    private void Awake()
    {
        base.Awake();
        // _aiRange starts at 12. BossAIUpdate widens it to 24 only while the boss is stuck, and
        // puts it back to 12 when it next plans a move.
        this._aiRange = 12f;
    }

    private void Start()
    {
        base.Start();
        this._control2D.setUseGravity(true);
        this._control2D.setVelocityX(this._walkSpeed);
        // Teleport effect, spawned at the destination when the boss jumps to a platform.
        this._spawnParticle = AssetManager.Instance.Load("EnemyTeleport");
        this._walkSpeed = this.DefaultWalk;
        this._forcedJump = false;
        // Damage turns the boss toward its last target. The edge and wall callbacks handle patrol
        // turns and chase jumps.
        base.gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;
        base.gameObject.GetComponent<Entity>().EntityOnShieldDamage += this.EntityOnShieldDamage;
        base.gameObject.GetComponent<Entity>().EntityOnDeath += this.EntityOnDeath;
        base.gameObject.GetComponent<CollisionControl2D>().CCFloorCheck += this.CCFloorCheck;
        base.gameObject.GetComponent<CollisionControl2D>().CCLeftEdgeCheck += this.CCLeftEdgeCheck;
        base.gameObject.GetComponent<CollisionControl2D>().CCRightEdgeCheck += this.CCRightEdgeCheck;
        base.gameObject.GetComponent<CollisionControl2D>().CCLeftWallCheck += this.CCLeftWallCheck;
        base.gameObject.GetComponent<CollisionControl2D>().CCRightWallCheck += this.CCRightWallCheck;
    }

    private void OnEnable()
    {
        // Disabling the component doesn't stop this coroutine, so the loop checks enabled itself
        // and skips ticks after death.
        base.StartCoroutine(this.BossAIRoutine());
    }

    private void Update()
    {
        // Clamped to exactly 0 because other methods test _resetTime == 0 to know the lockout is
        // over.
        this._resetTime = Mathf.Max(0f, this._resetTime - Time.deltaTime);
        // Turns only when the boss is past a bound and still moving outward, so a boss that has
        // just turned isn't flipped back. Forced jumps are exempt and can carry it past the
        // bounds.
        if (base.gameObject.transform.localPosition.x <= this.MinX && this._control2D.GetVelocity().x < 0f && !this._forcedJump)
        {
            this.reverseWalk();
        }
        else
        {
            if (base.gameObject.transform.localPosition.x >= this.MaxX && this._control2D.GetVelocity().x > 0f && !this._forcedJump)
            {
                this.reverseWalk();
            }
        }
    }

    private IEnumerator BossAIRoutine()
    {
        while (true)
        {
            if (base.enabled)
            {
                this.BossAIUpdate();
            }
            // Decisions run about six times a second. The idle and jump counters count these
            // ticks, so 20 idle ticks is about 3.2 s.
            yield return new WaitForSeconds(0.16f);
        }
    }

    private void BossAIUpdate()
    {
        // Moving no more than 1 unit between ticks counts as idle.
        if (Vector3.Distance( this._lastPos, base.gameObject.transform.localPosition ) <= 1f)
        {
            this._idleCounter++;
        }
        else
        {
            this._idleCounter = 0;
        }
        this._lastPos = base.gameObject.transform.localPosition;
        // After 20 idle ticks the boss drops its firing and jump flags and rechecks the player
        // with a doubled range of 24 to get unstuck.
        if ( this._idleCounter >= 20 )
        {
            this._isFiring = false;
            this._forcedJump = false;
            this._aiRange = 24f;
            this.checkPlayerInRange();
        }
        if (!this._isFiring && !(this._currentTarget == null) && !this._forcedJump)
        {
            this._aiRange = 12f;
            float spriteX = base.gameObject.transform.localPosition.x;
            float spriteY = base.gameObject.transform.localPosition.y;

            // The target is converted into the parent's local space so it can be compared with the
            // boss's localPosition.
            float targetX = base.gameObject.transform.parent.InverseTransformPoint(this._currentTarget.transform.position).x;
            float targetY = base.gameObject.transform.parent.InverseTransformPoint(this._currentTarget.transform.position).y;

            // Only the sign of this angle's cosine is used later: +1 when the target is to the
            // right, -1 when it is to the left.
            float angle = (float)Math.Atan2(targetY - spriteY, targetX - spriteX);
            float distanceX = GOMacros.getDistanceTo(base.gameObject, this._currentTarget);

            distanceX = Mathf.Abs(spriteX - targetX);
            // A positive diff means the target is farther away horizontally than RangeToTarget.
            // Example: boss at x 20, target at x 30 and RangeToTarget 5 give diff 5.
            float diff = distanceX - this.RangeToTarget;

            // && binds tighter than ||. A runner jumps when the target is closer than
            // RangeToTarget, and a follower jumps when it is farther.
            if (this.WillRun && diff < 0f || this.WillFollow && diff > 0f)
            {
                // Set before the delayed call so the next tick won't schedule a second jump.
                this._forcedJump = true;
                // This branch only runs while _isFiring is false, so the delay is 0.016 s. The
                // callback rechecks _isFiring because firing may have started in between.
                float delayTime = (!this._isFiring) ? 0.016f : 0.5f;
                LeanTween.delayedCall(delayTime, delegate ()
                {
                    if (this._isFiring)
                    {
                        // If firing began meanwhile, the jump is dropped. After 10 such drops
                        // _isFiring is forced off.
                        this._waitCount++;
                        if (this._waitCount >= 10)
                        {
                            this._waitCount = 0;
                            this._isFiring = false;
                        }
                    }
                    else
                    {
                        // Jumps 16 up and 8 sideways, toward the target or away from it when
                        // running.
                        float side = Mathf.Sign(Mathf.Cos(angle));
                        if (this.WillRun)
                        {
                            side *= -1f;
                        }
                        this._control2D.setVelocityY(16f);
                        this._walkSpeed = 8f * side;
                        this._control2D.setVelocityX(this._walkSpeed);
                        this.playAnimation("Jump");
                        this.flipSprite();
                        this._jumpCounter = 0f;
                    }
                    return;
                });
            }

            // Teleports when the boss is more than 3 below RoomCenter.y and the target is above
            // that line and standing on ground.
            if (this.WillPlatform && spriteY < this.RoomCenter.y - 3f &&
                 targetY > this.RoomCenter.y - 3f &&
                this._currentTarget.GetComponent<CollisionControl2D>().FrameCollisions.below && !this._isFiring)
            {
                Vector3 teleportPos = default(Vector3);
                teleportPos.y = this.RoomCenter.y + 2f;

                // With the default RoomCenter (28, 5) the spot is x 37 or 19 at y 7. Running picks
                // the side opposite the target and following picks the target's side. With neither
                // flag set, x stays 0.
                if (this.WillRun)
                {
                    if (targetX < this.RoomCenter.x)
                    {
                        teleportPos.x = this.RoomCenter.x + 9f;
                    }
                    else
                    {
                        teleportPos.x = this.RoomCenter.x - 9f;
                    }
                }
                else if (this.WillFollow)
                {
                    if (targetX < this.RoomCenter.x)
                    {
                        teleportPos.x = this.RoomCenter.x - 9f;
                    }
                    else
                    {
                        teleportPos.x = this.RoomCenter.x + 9f;
                    }
                }
                this._forcedJump = true;
                this._jumpCounter = 0f;
                // The effect is placed in world space by adding the parent's position, while the
                // move itself uses local coordinates.
                UnityEngine.Object.Instantiate(this._spawnParticle, teleportPos + base.gameObject.transform.parent.position, default(Quaternion));
                LeanTween.moveLocal(base.gameObject, teleportPos, 0.016f);
            }
        }
        else if (this._forcedJump)
        {
            // Counts ticks while airborne. CCFloorCheck ends the jump only after more than 5, so
            // floor contact in the first ticks doesn't end it.
            this._jumpCounter += 1f;
        }
    }

    /// <summary>
    /// Stops the boss, marks a target as acquired and remembers it for chase jumps and damage
    /// turns. The 0.1 s lockout limits how often this reacts.
    /// </summary>
    protected override void resetInRange()
    {
        if (this._resetTime == 0f && this._walkSpeed != 0f && !this._isFiring && !this._forcedJump)
        {
            this._resetTime = 0.1f;
            GOMacros.drawRayTo(base.gameObject, this._currentTarget, Color.blue);
            this._walkSpeed = 0f;
            this._control2D.setVelocityX(this._walkSpeed);
            this.playAnimation("Walk");
            this._hasTarget = true;
            this._lastTarget = this._currentTarget;
        }
    }

    protected override void resetOutRange()
    {
        if (this._resetTime == 0f && !this._isFiring && !this._forcedJump)
        {
            this._resetTime = 1f;
            GOMacros.drawRayTo(base.gameObject, this._currentTarget, Color.red);
            // getAngleTo is converted from degrees here, and only the sign of the cosine is used
            // to pick the side.
            float side = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(base.gameObject, this._currentTarget) * Mathf.Deg2Rad));
            this._walkSpeed = Mathf.Abs(this.DefaultWalk) * side;
            // _walkSpeed keeps the full speed, but the velocity is only three quarters of it. The
            // 1 s lockout holds this heading.
            this._control2D.setVelocityX(this._walkSpeed * 0.75f);
            this.flipSprite();
            this.playAnimation("Walk");
        }
    }

    /// <summary>
    /// Faces the last acquired target and, unless flying, leaps toward it. Used when a ledge or
    /// wall blocks a boss that has a target.
    /// </summary>
    private void jumpChase()
    {
        if (!(this._lastTarget == null))
        {
            this._resetTime = 0.2f;
            float walkSide = Mathf.Sign(this._walkSpeed);
            float targetSide = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(base.gameObject, this._lastTarget) * Mathf.Deg2Rad));
            // Mathf.Sign returns 1 for 0, so a stopped boss counts as facing right here.
            if (walkSide != targetSide)
            {
                this.reverseWalk();
            }
            if (!this.IsFlying)
            {
                this._control2D.setVelocityY(16f);
                this._control2D.setVelocityX(8f * targetSide);
                this.playAnimation("Jump");
                this._forcedJump = true;
                this._jumpCounter = 0f;
            }
        }
    }

    /// <summary>
    /// Does nothing while firing. A stopped boss restarts at DefaultWalk before the sign flips, so
    /// DefaultWalk 3 with speed 0 ends at -3.
    /// </summary>
    private void reverseWalk()
    {
        if (!this._isFiring)
        {
            this._resetTime = 0.2f;
            if (this._walkSpeed == 0f)
            {
                this._walkSpeed = this.DefaultWalk;
            }
            this._walkSpeed *= -1f;
            this._control2D.setVelocityX(this._walkSpeed);
            this.flipSprite();
            this.playAnimation("Walk");
        }
    }

    private void CCFloorCheck(GameObject wall)
    {
        // Landing ends the forced jump only after more than 5 airborne ticks.
        if (this._forcedJump && this._jumpCounter > 5f)
        {
            this._forcedJump = false;
            this._jumpCounter = 0f;
        }
    }

    private void CCRightEdgeCheck(GameObject wall)
    {
        // At a ledge on the right, the boss turns back if it is walking right, or otherwise
        // chase-jumps if it holds a target. Both wait for the lockout.
        if (this._walkSpeed > 0f && this._resetTime == 0f)
        {
            this.reverseWalk();
        }
        else if (this._hasTarget && this._resetTime == 0f)
        {
            this.jumpChase();
        }
    }

    private void CCLeftEdgeCheck(GameObject wall)
    {
        // Mirror of CCRightEdgeCheck for the left side.
        if (this._walkSpeed < 0f && this._resetTime == 0f)
        {
            this.reverseWalk();
        }
        else if (this._hasTarget && this._resetTime == 0f)
        {
            this.jumpChase();
        }
    }

    private void CCRightWallCheck(GameObject wall)
    {
        // A wall named EnemyCollider never triggers a chase jump. The final branch reverses
        // without checking the lockout, so any other contact still turns the boss.
        bool isEnemyCollider = wall.name == "EnemyCollider";
        if (this._walkSpeed > 0f && !this._hasTarget && this._resetTime == 0f)
        {
            this.reverseWalk();
        }
        else if (this._hasTarget && this._resetTime == 0f && !isEnemyCollider)
        {
            this.jumpChase();
        }
        else
        {
            this.reverseWalk();
        }
    }

    private void CCLeftWallCheck(GameObject wall)
    {
        // Mirror of CCRightWallCheck for the left side.
        bool isEnemyCollider = wall.name == "EnemyCollider";
        if (this._walkSpeed < 0f && !this._hasTarget && this._resetTime == 0f)
        {
            this.reverseWalk();
        }
        else if (this._hasTarget && this._resetTime == 0f && !isEnemyCollider)
        {
            this.jumpChase();
        }
        else
        {
            this.reverseWalk();
        }
    }

    protected void EntityOnHealthDamage(Bullet bullet)
    {
        // Does nothing until a target has been acquired. After that, a hit turns the boss around
        // if it is walking away from that target.
        if (this._lastTarget == null)
        {
            return;
        }
        float walkSide = Mathf.Sign(this._walkSpeed);
        float targetSide = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(base.gameObject, this._lastTarget) * Mathf.Deg2Rad));
        if (walkSide != targetSide)
        {
            this.reverseWalk();
        }
    }

    protected void EntityOnShieldDamage(Bullet bullet)
    {
        // Same turn-to-target response as for health damage.
        if (this._lastTarget == null)
        {
            return;
        }
        float walkSide = Mathf.Sign(this._walkSpeed);
        float targetSide = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(base.gameObject, this._lastTarget) * Mathf.Deg2Rad));
        if (walkSide != targetSide)
        {
            this.reverseWalk();
        }
    }

    public void EntityOnDeath(Bullet bullet)
    {
        // Zeroing DefaultWalk makes reverseWalk produce 0, so collision events after death can't
        // restart walking. Disabling the component stops the coroutine's ticks.
        LeanTween.cancel(base.gameObject);
        this._control2D.setVelocityX(0f);
        this._control2D.setVelocityY(0f);
        this._walkSpeed = 0f;
        this._prevWalkSpeed = 0f;
        this.DefaultWalk = 0f;
        base.enabled = false;
    }

    /// <summary>
    /// Seconds of lockout left. At 0, edge, wall and range reactions may fire.
    /// </summary>
    private float _resetTime;

    /// <summary>
    /// Set on the first in-range contact. It switches edge and wall handling from turning around to
    /// chase jumps.
    /// </summary>
    private bool _hasTarget;

    private GameObject _lastTarget;

    private UnityEngine.Object _spawnParticle;

    private bool _forcedJump;

    /// <summary>
    /// AI ticks since the current forced jump began.
    /// </summary>
    private float _jumpCounter;

    private Vector3 _lastPos;

    /// <summary>
    /// _idleCounter counts ticks without real movement. _waitCount counts jumps dropped because
    /// firing started.
    /// </summary>
    private int _idleCounter = 0, _waitCount = 0;

    /// <summary>
    /// Patrol limits on the parent-local x axis.
    /// </summary>
    public float MinX = 12f;

    public float MaxX = 40f;

    public float RangeToTarget = 5f;

    public bool WillRun = false;

    public bool WillFollow = false;

    public bool WillPlatform = false;

    public float JumpVel = 15f;

    /// <summary>
    /// Parent-local point that the platform line and teleport spots are measured from.
    /// </summary>
    public Vector3 RoomCenter = new Vector3( 28f, 5f );
}
