/*
 * Drives a platformer character: walking, limited multi-jumps, wall grabs and wall jumps, a
 * held-jump lift with a trail effect, and a chain of clones that trail the leader. Each frame,
 * Update reads PlayerControl input when ReceivePlayerInput is set and writes velocities to
 * CollisionControl2D. Otherwise the object acts as a clone and steers toward its CloneParent in
 * cloneChainMovement. Floor and wall callbacks, subscribed in Start, reset jump state and arm wall
 * jumps. The leader keeps CloneList numbered through CloneInit and forwards jumps, jump holds,
 * glide detaches and wall arming to each clone. On death a clone drops out of its parent's list,
 * while a leader hands control to its first clone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class CharControl : MonoBehaviour, IPreloadable
{
  // public stuff
  public GameObject PrefabBullet;
  public LayerMask TargetMask;
  public bool     ReceivePlayerInput;

  public GameObject CloneParent;
  /// <summary>
  /// Clones that trail this object. CloneInit drops null entries and dead ones (CloneNumber -1),
  /// then numbers the rest from 1.
  /// </summary>
  public List<GameObject> CloneList;
  /// <summary>
  /// -1 marks a leader, or a clone that has died, which CloneInit then filters out. Clones get 1,
  /// 2, … in list order, and that number scales their trailing distance and lowers their sorting
  /// order.
  /// </summary>
  public int CloneNumber;
  /// <summary>
  /// Jump cap before landing. CurrentJumps counts jumps since the last floor contact. CloneJumps is
  /// the leader's MaxJumps, copied in by cloneJump and used as the height divisor for jumps that
  /// come from the leader.
  /// </summary>
  public int MaxJumps;
  public int CurrentJumps;
  public int CloneJumps;

  /// <summary>
  /// Set while pushing into a wall with the indicator shown. doStopWalkSpeed clears it on any frame
  /// without walk input, so staying on the wall needs the direction held.
  /// </summary>
  public bool WallStick;
  public int DataIndex = 0;

  public AnimatorBase AlienRig;

  // private stuff
  private float _maxSpeed = 8.0f;
  /// <summary>
  /// Signed horizontal speed. Its sign also serves as facing and wall direction. _walkAccel is the
  /// velocity reference that Mathf.SmoothDamp keeps between calls.
  /// </summary>
  private float _walkSpeed = 0.0f;
  private float _walkAccel = 0.0f;
  private bool  _canMove = true;

  private bool  _jumping = false;
  /// <summary>
  /// Armed by CCWallJump after a wall touch and cleared on landing. DoJump only treats a jump as a
  /// wall jump while this is set.
  /// </summary>
  private bool  _nextWallJump = false;
  /// <summary>
  /// Set when the player steers away from a shown wall indicator while airborne. For 0.16 s a jump
  /// still counts as a wall jump, without reversing _walkSpeed.
  /// </summary>
  private bool  _turnWallJump = false;
  /// <summary>
  /// True for 0.25 s after a wall jump. During that time doWalk does not overwrite X velocity, so
  /// the push off the wall keeps its direction.
  /// </summary>
  private bool  _didWallJump = false;
  private bool  _didWallGrab = false;
  /// <summary>
  /// Counts CCWallJump calls while airborne and is reset by DoJump. AnimateSpriteState holds off
  /// "Wall" for the first 6 frames while still moving up.
  /// </summary>
  private int   _wallFrames = 0;

  private LTDescr _flipTween = null;

  private string  _prevAnimState = "";
  /// <summary>
  /// Counts frames of falling faster than 3 units/s without a jump. At 5 the character counts as
  /// airborne with one jump used.
  /// </summary>
  private int     _fallCounter = 0;
  /// <summary>
  /// Seconds of knockback left, counted down in Update. While it is above 0, walk code does not set
  /// X velocity, and touching a side wall ends it at once.
  /// </summary>
  private float   _knockbackCounter = 0.0f;
  /// <summary>
  /// Seconds the jump has been held since the last DoJump. The trail appears after 0.1.
  /// </summary>
  private float   _jumpHoldTime = 0.0f;

  /// <summary>
  /// Only cloneChainMovement reads this. While it is true the clone skips its chain steering.
  /// DidSwap keeps it set for 0.2 s.
  /// </summary>
  private bool    _didSwap = false;
  private bool    _didRelease;

  private Object _jetParticle;
  private GameObject _glideTrail;
  private GameObject  _wallIndicator;
  private Object _jumpParticle;
  private Object _alienDeathEffect;
  
  private Entity _entity;
  private GameObject _currentTarget;

  private AudioClip _jumpAudio;

  private CollisionControl2D _collider2d;
  private PlayerControl _playerControl;

  /// <summary>
  /// Loads effect prefabs and jump audio through AssetManager, then creates the wall indicator as a
  /// hidden child at local origin. The null check keeps repeated calls from creating a second
  /// indicator.
  /// </summary>
  public void PreloadAssets()
  {
    _jetParticle = AssetManager.Instance.Load("Jetpack");
    _jumpParticle = AssetManager.Instance.Load("Particles/JumpDust/JumpDust");
    _jumpAudio = AssetManager.Instance.Load("Audio/jump") as AudioClip;
    _alienDeathEffect = AssetManager.Instance.Load("Particles/GalakZ/AlienDeath");

    if (_wallIndicator == null)
    {
      _wallIndicator = Object.Instantiate(AssetManager.Instance.Load("WallJumpIndicator")) as GameObject;
      _wallIndicator.transform.SetParent(gameObject.transform);
      _wallIndicator.transform.localPosition = Vector3.zero;
      _wallIndicator.SetActive(false);
    }

    // hack to preload some assets during first title
    if (SceneManager.GetActiveScene().name == "PreloaderScene")
    {
      // Each effect is spawned and destroyed after 0.016 s, about one frame at 60 fps.
      Destroy(Instantiate(_jetParticle), 0.016f);
      Destroy(Instantiate(_jumpParticle), 0.016f);
      Destroy(Instantiate(_alienDeathEffect), 0.016f);
    }
  }
  
  /// <summary>
  /// Caches Entity, CollisionControl2D and PlayerControl and turns on gravity. Start and the
  /// callbacks rely on these fields being set before they run.
  /// </summary>
  void Awake()
  {
    _walkSpeed = 0.0f;
    _jumping = false;
    _nextWallJump = false;
    _turnWallJump = false;
    _didWallJump = false;
    _didWallGrab = false;
    CurrentJumps = 0;
    _flipTween = null;
    _prevAnimState = "";
    _entity = gameObject.GetComponent<Entity>();
    _currentTarget = null;
    _glideTrail = null;
    _collider2d = gameObject.GetComponent<CollisionControl2D>();
    _collider2d.setUseGravity(true);
    _fallCounter = 0;
    _knockbackCounter = 0.0f;
    _playerControl = gameObject.GetComponent<PlayerControl>();
  }

  void Start ()
  {
    // PreloadAssets runs before the collision callbacks are subscribed, because CCWallJump and
    // CCFloorCheck use the _wallIndicator it creates.
    PreloadAssets();
    CloneInit();

    _entity.EntityOnHealthDamage += EntityOnHealthDamage;
    _entity.EntityOnDeath += EntityOnDeath;

    _collider2d.CCFloorCheck += CCFloorCheck;
    _collider2d.CCWallJump += CCWallJump;

    _collider2d.CCLeftWallCheck += CCLeftWallCheck;
    _collider2d.CCRightWallCheck += CCRightWallCheck;
  }

  void OnDestroy()
  {
  }

  /// <summary>
  /// A clone sets its number to -1 so its parent's CloneInit removes it and renumbers the rest. A
  /// leader instead promotes its first clone through cloneInherit. Either way the body hops up at
  /// 18, grows to 1.3 over 0.4 s, then shrinks to zero over 0.1 s while the pivot spins one turn.
  /// After 0.5 s the death effect is placed under GameStage.
  /// </summary>
  public void OnDeath()
  {
    if (CloneParent != null)
    {
      CloneNumber = -1;
      CloneParent.GetComponent<CharControl>().CloneInit();
    }
    else
    {
      cloneInherit();
    }

    _collider2d.setVelocityY(18.0f);

    Sequence sequence = new Sequence();

    sequence.PushBack(LeanTween.scale(gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.4f));
    sequence.PushBack(LeanTween.scale(gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.1f));
    sequence.Run();

    // The spin direction follows the sign of _walkSpeed. Unity's Mathf.Sign returns 1 for 0, so a
    // standing death spins the positive way.
    LeanTween.rotateAround(AlienRig.PivotObject, Vector3.forward, 360.0f * Mathf.Sign(_walkSpeed), 0.4f);

    LeanTween.delayedCall(0.5f, () => {
      GameObject deathEffect = Instantiate(_alienDeathEffect) as GameObject;
      deathEffect.transform.SetParent(GameObject.Find("GameStage").transform);
      deathEffect.transform.localPosition = gameObject.transform.localPosition + (Vector3)TargetFunctions.getSpriteOffset(gameObject);

    });
  }

  /// <summary>
  /// Reports 0 while stuck to a wall or dead, whatever _walkSpeed holds.
  /// </summary>
  public float getWalkSpeed()
  {
    if (WallStick || _entity.IsDead())
      return 0.0f;
    return _walkSpeed;
  }

  /// <summary>
  /// Eases speed to 0 with a 0.1 s smooth time. X velocity is written only outside knockback, and
  /// only when grounded or for a clone (CloneNumber != -1). An airborne leader therefore keeps its
  /// X velocity after letting go of the direction.
  /// </summary>
  private void doStopWalkSpeed()
  {
    _walkSpeed = Mathf.SmoothDamp(_walkSpeed, 0.0f, ref _walkAccel, 0.1f);

    if (_knockbackCounter <= 0)
    {
      if (!_jumping || CloneNumber != -1)
        _collider2d.setVelocityX(_walkSpeed);
    }

    if (ReceivePlayerInput)
    {
      if (!_jumping)
        AnimateSpriteState( "Idle");
      else if (_wallIndicator.activeSelf && !_turnWallJump)
        AnimateSpriteState("Wall");
      else if (_jumping && !_turnWallJump)
        AnimateSpriteState("Jump");
    }

    WallStick = false;
  }

  /// <summary>
  /// Does nothing when movement is disabled, when the state is already playing, or while Shoot or
  /// ShootWall is playing. Shoot during a wall stick becomes ShootWall. Jump right after Roll is
  /// ignored. Wall is held back for the first 6 wall frames while vertical velocity is still 0 or
  /// upward.
  /// </summary>
  public void AnimateSpriteState(string name)
  {
    if (!_canMove)
      return;

    if (!AlienRig.IsCurrentStateName(name) && !AlienRig.IsCurrentStateName("Shoot") && !AlienRig.IsCurrentStateName("ShootWall"))
    {
      if (WallStick && name == "Shoot")
      {
        _prevAnimState = name;
        AlienRig.Play("ShootWall");
      }
      else
      {
        if (name == "Roll" && _prevAnimState == "Jump")
          AlienRig.Play("Roll");

        if (name == "Jump" && _prevAnimState == "Roll")
          return;

        if (name == "Wall" && ((_wallFrames < 6) && _collider2d.GetVelocity().y >= 0.0f))
          return;

        _prevAnimState = name;
        AlienRig.Play(name);
      }
    }
  }

  /// <summary>
  /// Facing comes from the sign of _walkSpeed and is skipped at exactly 0. It is inverted while
  /// stuck and shooting. The sprite flips at end of frame, and clones copy the flip 0.1 s later.
  /// </summary>
  private void animateSpriteFlip()
  {
    if (_walkSpeed == 0.0f)
      return;
    
    bool flipX = Mathf.Sign(_walkSpeed) < 0.0f;
    if (WallStick && AlienRig.IsCurrentStateName("Shoot"))
      flipX = !flipX;

    StartCoroutine(flipDelayed(flipX));
    StartCoroutine(cloneFlip());
  }

  private IEnumerator flipDelayed(bool flipX)
  {
    yield return new WaitForEndOfFrame();
    AlienRig.SprRenderer.flipX = flipX;
  }

  private void initSprites()
  {
    AlienRig = gameObject.GetComponent<AnimatorBase>();
  }

  /// <summary>
  /// Rebuilds CloneList without null or dead (-1) entries, then makes this object the parent of
  /// each remaining clone. Each clone gets number n and sorting order -n, so it draws behind the
  /// one before it. For example, [A, null, B(dead), C] becomes [A, C], with A as 1 at order -1 and
  /// C as 2 at order -2. A leader draws at order 0.
  /// </summary>
  public void CloneInit()
  {
    initSprites();

    List<GameObject> validClones = new List<GameObject>(CloneList);
    int index = 0;
    // Index only advances when nothing is removed, so the entry shifted into the current slot is
    // checked too.
    while (index < validClones.Count)
    {
      if (validClones[index] == null || validClones[index].GetComponent<CharControl>().CloneNumber == -1)
      {
        validClones.Remove(validClones[index]);
        validClones.TrimExcess();
      }
      else
      {
        ++index;
      }
    }
    CloneList = validClones;

    int counter = 1;
    foreach (GameObject target in CloneList)
    {
      target.GetComponent<CharControl>().CloneParent = gameObject;
      target.GetComponent<CharControl>().CloneNumber = counter;
      target.GetComponent<CharControl>().AlienRig.SprRenderer.sortingOrder = -counter;
      ++counter;
    }

    if (CloneNumber == -1)
      AlienRig.SprRenderer.sortingOrder = 0;
  }

  /// <summary>
  /// Returns with no change when there are no clones. up=true promotes the first clone and keeps
  /// the rest in order. up=false promotes the last clone. Every clone is paused for 0.2 s through
  /// DidSwap and has its X velocity zeroed. The new leader then takes the remaining list, number
  /// -1, player input and this object's TouchInput, and becomes the camera target and a power-list
  /// source.
  /// </summary>
  private void cloneInherit(bool up=true)
  {
    if (CloneList.Count == 0)
      return;

    GameObject newPlayer;
    List<GameObject> newClones = new List<GameObject>();
    if (up)
    {
      newPlayer = CloneList[0];
      CloneList[0].GetComponent<CharControl>().DidSwap();
      CloneList[0].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
      for (int i = 1; i < CloneList.Count; ++i)
      {
        CloneList[i].GetComponent<CharControl>().DidSwap();
        CloneList[i].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
        newClones.Add(CloneList[i]);
      }
    }
    else
    {
      newPlayer = CloneList[CloneList.Count - 1];
      CloneList[CloneList.Count - 1].GetComponent<CharControl>().DidSwap();
      CloneList[CloneList.Count - 1].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
      for (int i = 0; i < CloneList.Count - 1; ++i)
      {
        CloneList[i].GetComponent<CharControl>().DidSwap();
        CloneList[i].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
        newClones.Add(CloneList[i]);
      }
    }

    newPlayer.GetComponent<CharControl>().CloneParent = null;
    newPlayer.GetComponent<CharControl>().CloneList = newClones;
    newPlayer.GetComponent<CharControl>().CloneNumber = -1;
    // CloneInit runs after CloneList and CloneNumber are assigned, so the remaining clones are
    // renumbered under the new leader and it draws at order 0.
    newPlayer.GetComponent<CharControl>().CloneInit();
    newPlayer.GetComponent<CharControl>().ReceivePlayerInput = true;
    newPlayer.GetComponent<PlayerControl>().TouchInput = _playerControl.TouchInput;

    //
    // Update Camera target and UIIcon
    //
    GameObject camera = GameObject.FindWithTag("MainCamera");
    CameraTarget cameraTarget = camera.GetComponent<CameraTarget>();
    // The camera only follows the new leader if the main camera carries a CameraTarget.
    if (cameraTarget != null) 
      cameraTarget.TargetObject = newPlayer;

    Sequence sequence = new Sequence();
    // Pulses the new leader's pivot to 1.2 and back over 0.4 s in total.
    sequence.PushBack(LeanTween.scale(newPlayer.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.2f, 1.2f, 1.0f), 0.2f));
    sequence.PushBack(LeanTween.scale(newPlayer.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
    sequence.Run();

    Transform powerList = GameObject.Find("CanvasUI").transform.Find("Power List");
    powerList.GetComponent<PowerListHandler>().AddSource(newPlayer);
  }

  /// <summary>
  /// The new clone's own CloneInit runs first, which sets its AlienRig. Then this object's
  /// CloneInit can write its parent, number and sorting order.
  /// </summary>
  public void CloneAdd(GameObject newClone)
  {
    newClone.GetComponent<CharControl>().CloneInit();
    CloneList.Add(newClone);
    CloneInit();
  }

  IEnumerator cloneJumpCoroutine(GameObject clone, float delay)
  {
    yield return new WaitForSeconds(delay);
    clone.GetComponent<CharControl>().DoJump(true);
  }
  
  /// <summary>
  /// Each clone gets the leader's MaxJumps and the pre-increment CurrentJumps, so its height factor
  /// matches the leader's jump. Starts are staggered 0.05 s apart, so clone 1 jumps at 0.05 s and
  /// clone 2 at 0.10 s. DoJump(true) bypasses the clone's own MaxJumps check.
  /// </summary>
  private void cloneJump()
  {
    float delay = 0.05f;
    foreach (GameObject clone in CloneList)
    {
      if (clone == null)
        continue;
      clone.GetComponent<CharControl>().CloneJumps = MaxJumps;
      clone.GetComponent<CharControl>().CurrentJumps = CurrentJumps;
      StartCoroutine(cloneJumpCoroutine(clone, delay));
      delay += 0.05f;
    }
  }

  /// <summary>
  /// Called on every frame the leader holds jump. Each clone adds its own lift and trail.
  /// </summary>
  private void cloneJumpHold()
  {
    foreach (GameObject clone in CloneList)
    {
      if (clone == null)
        continue;
      clone.GetComponent<CharControl>().DoJumpHold();
    }
  }

  private void cloneDetachGlide()
  {
    foreach (GameObject clone in CloneList)
    {
      if (clone == null)
        continue;
      clone.GetComponent<CharControl>().DetachGlideParticle();
    }
  }
  
  /// <summary>
  /// Waits 0.1 s so the leader's end-of-frame flip has already been applied before clones copy
  /// flipX.
  /// </summary>
  private IEnumerator cloneFlip()
  {
    yield return new WaitForSeconds(0.1f);
    
    foreach (GameObject clone in CloneList)
    {
      if (clone == null)
        continue;
      clone.GetComponent<CharControl>().AlienRig.SprRenderer.flipX = AlienRig.SprRenderer.flipX;
    }
  }

  /// <summary>
  /// Clones do not take player input, so in CCWallJump they skip the indicator block and only arm
  /// _nextWallJump and flip.
  /// </summary>
  private void cloneWallJump()
  {
    foreach (GameObject clone in CloneList)
    {
      if (clone == null)
        continue;
      clone.GetComponent<CharControl>().CCWallJump(null);
    }
  }
  
  /// <summary>
  /// Landing handler. It acts only on the first floor contact after being airborne. It clears
  /// wall-jump flags, jump count, trail effects and wall stick, and rotates the pivot back to 0
  /// over 0.016 s.
  /// </summary>
  public void CCFloorCheck(GameObject wall)
  {
    if (_jumping)
    {
      _jumping = false;

      if (ReceivePlayerInput)
      {
        if (_walkSpeed == 0.0f)
        {
          AnimateSpriteState("Idle");
        }
        else
        {
          AnimateSpriteState("Walk");
        }
      }

      _nextWallJump = false;
      _didWallJump = false;
      _didWallGrab = false;

      //
      // sprite
      //
      animateSpriteFlip();

      //
      // glide
      //
      DetachGlideParticle();
      cloneDetachGlide();

      //
      // reset jumps
      //
      CurrentJumps = 0;

      //
      // wall flips
      _wallIndicator.SetActive(false);
      WallStick = false;
      LeanTween.rotateZ(AlienRig.PivotObject, 0.0f, 0.016f);
    }
  }

  /// <summary>
  /// For an airborne player pushing into a wall, it shows the indicator on the touched side: left
  /// at x -0.85 rotated 180°, right at 0.85. It also counts a wall frame. Arming _nextWallJump,
  /// flipping and forwarding to clones happen once per airborne spell, because only landing clears
  /// the flag.
  /// </summary>
  public void CCWallJump(GameObject wall)
  { 
    if (ReceivePlayerInput && !_collider2d.FrameCollisions.below && towardWall() && _jumping)
    {
      _didWallJump = false;
      _wallIndicator.SetActive(true);

      if (_collider2d.FrameCollisions.left)
      {
        _wallIndicator.transform.localPosition = new Vector3(-0.85f, 0.75f, 0.0f);
        _wallIndicator.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
      }
      else if (_collider2d.FrameCollisions.right)
      {
        _wallIndicator.transform.localPosition = new Vector3(0.85f, 0.75f, 0.0f);
        _wallIndicator.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
      }

      if (_jumping)
      {
        _wallFrames++;
        AnimateSpriteState("Wall");
      }
    }

    if (!_nextWallJump)
    {
      _nextWallJump = true;
      animateSpriteFlip();

      cloneFlip();
      cloneWallJump();
    }
  }

  /// <summary>
  /// Hitting a wall during knockback ends the knockback at once and eases the walk speed down.
  /// </summary>
  private void CCLeftWallCheck(GameObject wall)
  {
    if (_knockbackCounter > 0.0f)
    {
      _knockbackCounter = 0.0f;
      doStopWalkSpeed();
    }
  }

  private void CCRightWallCheck(GameObject wall)
  { 
    if (_knockbackCounter > 0.0f)
    {
      _knockbackCounter = 0.0f;
      doStopWalkSpeed();
    }
  }

  /// <summary>
  /// Knockback counts down even while dead. After the death check, the leader handles falling
  /// detection, then one jump action, then walking. Clones only do chain movement.
  /// </summary>
  private void Update()
  {
    if (_knockbackCounter > 0.0f)
      _knockbackCounter -= Time.deltaTime;

    if (_entity.IsDead()) 
      return;

    if (ReceivePlayerInput)
    {
      // A walk-off ledge with no jump counts as airborne after five fast-falling frames, so only
      // the remaining jumps are available.
      if (!_jumping && !_collider2d.FrameCollisions.below && !WallStick)
      {
        if (_collider2d.GetVelocity().y < -3.0f)
        {
          _fallCounter++;

          if (_fallCounter >= 5 && !_turnWallJump)
          {
            _jumping = true;
            CurrentJumps = 1;
          }
        }
      }

      // Down plus jump while standing on a PassPlatform moves the body 0.125 down to drop through
      // it instead of jumping. Only one of press, hold and release is handled in a frame.
      if (_playerControl.KeyJumpDown() && _playerControl.KeyDown() && _collider2d.FrameCollisions.objectY != null && _collider2d.FrameCollisions.objectY.tag == "PassPlatform")
      {
        gameObject.transform.Translate(0.0f, -0.125f, 0.0f, Space.Self);
      }
      else if (_playerControl.KeyJumpDown())
      {
        DoJump();
      }
      else if (_playerControl.KeyJump())
      {
        DoJumpHold();
      } 
      else if (_playerControl.KeyJumpUp())
      {
        
        // Releasing jump ends the trail for this object and every clone.
        _didSwap = true;
        DetachGlideParticle();
        cloneDetachGlide();
      }
      
      // doCheckWalkDir may leave _walkSpeed unchanged when the touch is under the threshold.
      // doWalk still applies the current speed.
      if (_playerControl.KeyWalk())
      {
        doCheckWalkDir();
        doWalk();
      }
      else
      {
        doStopWalkSpeed();
      }
    }
    else
    {
      cloneChainMovement();
    }
  }

  /// <summary>
  /// Hides the indicator whenever there is no side contact or the body is grounded.
  /// </summary>
  void LateUpdate()
  {
    if ((!_collider2d.FrameCollisions.left && !_collider2d.FrameCollisions.right) || _collider2d.FrameCollisions.below)
      _wallIndicator.SetActive(false);
  }

  public void DoCloneSwap(bool up)
  {
  }

  /// <summary>
  /// Pauses this clone's chain steering for 0.2 s after a leader swap.
  /// </summary>
  public void DidSwap()
  {
    _didSwap = true;
    LeanTween.delayedCall(0.2f, () => { _didSwap = false; });
  }

  /// <summary>
  /// Steers a clone toward its parent. The angle and distance run from the parent to the clone. The
  /// target gap is 1.75 × CloneNumber on the ground, 1.0 × CloneNumber in the air, and 0.2 when the
  /// parent touches a wall. Vertical pull applies only when the parent is on a wall, and then the
  /// clone's Y velocity is zeroed first.
  /// </summary>
  private void cloneChainMovement()
  {
    if (_knockbackCounter > 0.0f || _didSwap)
      return;

    float angle = Mathf.Atan2(gameObject.transform.position.y - CloneParent.transform.position.y, gameObject.transform.position.x - CloneParent.transform.position.x);
    float distance = Mathf.Sqrt(Mathf.Pow(CloneParent.transform.position.y - gameObject.transform.position.y, 2) + Mathf.Pow(CloneParent.transform.position.x - gameObject.transform.position.x, 2));
    float cosf = Mathf.Cos(angle);
    float sinf = Mathf.Sin(angle);

    CollisionControl2D cc = CloneParent.GetComponent<CollisionControl2D>();
    bool parentStick = CloneParent.GetComponent<CharControl>().WallStick && Mathf.Abs(cc.GetVelocity().y) > 1.5f;
    bool onWall = cc.FrameCollisions.left || cc.FrameCollisions.right;
    
    if (!onWall)
      sinf = 0.0f;
    else
      _collider2d.setVelocityY(0.0f);

    float lagPosX = _jumping ? 1.0f * CloneNumber : 1.75f * CloneNumber;
    if (onWall)
      lagPosX = 0.2f;

    float boostFactor = _jumping || onWall ? 15.0f : 30.0f;

    if (distance > lagPosX && gameObject.tag == "Player")
    {
      Debug.DrawLine(CloneParent.transform.position, gameObject.transform.position);

      // Example: clone 1 on the ground, 3 units right of its parent (cos 1). xf = (1.75 - 3) × 1 ×
      // 30 = -37.5, which points back toward the parent and is later clamped to -12.
      float xf = (lagPosX - distance) * cosf * boostFactor;
      float yf = (lagPosX - distance) * sinf * boostFactor;

      // A strong horizontal pull while falling, with the parent not stuck, becomes a jump-strength
      // vertical push, so the clone hops after its parent.
      if (Mathf.Abs(xf) > 16.0f && _collider2d.GetVelocity().y < 0.0f && !parentStick)
        yf = _collider2d.jumpVelocity;

      
      // The vertical push is capped at 16 and signed against sin(angle), pointing toward the
      // parent. Horizontal speed is capped at 12.
      float sY = Mathf.Sign(Mathf.Sin(angle));
      yf = Mathf.Min(Mathf.Abs(yf), 16.0f);
      yf *= sY * -1.0f;
        
      float sX = Mathf.Sign(xf);
      xf = Mathf.Min(Mathf.Abs(xf), 12.0f);
      xf *= sX;

      _collider2d.AddVelocity(new Vector3(0.0f, yf, 0.0f));
      _collider2d.setVelocityX(xf);
        
      if (!parentStick)
      {
        if (!_jumping)
        {
          if (Mathf.Abs(xf) <= 0.1f)
            AnimateSpriteState("Idle");
          else
            AnimateSpriteState("Walk");
        }
        else
        {
          AnimateSpriteState("Jump");
        }
      }

      // Only the sign matters here: the clone faces toward its parent.
      _walkSpeed = -1.0f * cosf;
      animateSpriteFlip();
    }
    else
    {
      if (!parentStick)
        AnimateSpriteState("Idle");
      // Inside the gap, the clone eases to a stop with a 0.02 s smooth time.
      _walkSpeed = Mathf.SmoothDamp(_walkSpeed, 0.0f, ref _walkAccel, 0.02f);
      _collider2d.setVelocityX(_walkSpeed);
    }

    // When the parent is stuck and sliding faster than 1.5, a clone within 0.4 snaps to the
    // parent's x. It takes the same facing and caps its fall at 2 units/s.
    if (parentStick && GOMacros.getDistanceTo(CloneParent, gameObject) < 0.4f)
    {
      Vector3 newPos = gameObject.transform.position;
      newPos.x = CloneParent.transform.position.x;
      gameObject.transform.position = newPos;

      AlienRig.SprRenderer.flipX = CloneParent.GetComponent<CharControl>().AlienRig.SprRenderer.flipX;
      AnimateSpriteState("Wall");
      _collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
    }
  }

  /// <summary>
  /// Ignores drags shorter than TouchThreshold. Otherwise the drag angle's cosine is passed on, and
  /// doButtonWalk only uses its sign.
  /// </summary>
  private void doCheckWalkDir()
  {
    float touchDistance = Mathf.Sqrt(Mathf.Pow(_playerControl.TouchMoving.y - _playerControl.TouchStart.y, 2) + Mathf.Pow(_playerControl.TouchMoving.x - _playerControl.TouchStart.x, 2));
    if (touchDistance > _playerControl.TouchThreshold)
    {
      float angle = Mathf.Atan2(_playerControl.TouchMoving.y - _playerControl.TouchStart.y, _playerControl.TouchMoving.x - _playerControl.TouchStart.x);
      // entry: -pi, -pi/2, 0, pi/2, pi ro -180, -90, 0, 90, 180

      doButtonWalk(Mathf.Cos(angle));
    }
  }

  /// <summary>
  /// Target speed is 8 × sign(x) × MoveForce, reached with a 0.02 s smooth time. Mathf.Sign treats
  /// an x of exactly 0 as right.
  /// </summary>
  private void doButtonWalk(float x)
  {
    if (!_canMove)
      return;

    float targetSpeed = _maxSpeed * Mathf.Sign(x);
    targetSpeed *= _playerControl.MoveForce;
    _walkSpeed = Mathf.SmoothDamp(_walkSpeed, targetSpeed, ref _walkAccel, 0.02f);
    
    // Grabs the wall when the indicator is shown, the wall jump is armed and the input pushes into
    // the wall. Downward speed is capped at 2 units/s.
    if (_wallIndicator.activeSelf && _nextWallJump && towardWall())
    {
      WallStick = true;
      _didWallGrab = true;
      _fallCounter = 0;
      _collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
    }
    
    if (WallStick && _jumping && towardWall())
    {
      AnimateSpriteState("Wall");
    }
    else if (!_jumping)
    {
      WallStick = false;
      if (_wallIndicator.activeSelf)
        AnimateSpriteState("Wall");
      else
        AnimateSpriteState("Walk");
    }
    else
    {
      // Steering away from a shown indicator while airborne opens a 0.16 s turn window. If no jump
      // uses it, _fallCounter becomes 5 and the character counts as falling.
      if (_wallIndicator.activeSelf)
      {
        _turnWallJump = true;
        CurrentJumps = 1;
        LeanTween.delayedCall(0.16000001f, () => {
          if (_turnWallJump)
          {
            _turnWallJump = false;
            _fallCounter = 5;
          }
        });
      }
      WallStick = false;
      AnimateSpriteState("Jump");
    }

    animateSpriteFlip();
  }

  /// <summary>
  /// True only when _walkSpeed points into the side that is touching. A speed of 0 never counts.
  /// </summary>
  private bool towardWall()
  {
    return (_walkSpeed < 0.0f && _collider2d.FrameCollisions.left) || ((_walkSpeed > 0.0f) && _collider2d.FrameCollisions.right);
  }

  /// <summary>
  /// With movement disabled, a grounded body eases to a stop over 0.16 s and an airborne body is
  /// left alone. Otherwise X velocity follows _walkSpeed, except during a wall-jump push or
  /// knockback. The grab check repeats here because doButtonWalk is skipped for short touches.
  /// </summary>
  private void doWalk()
  {
    if (!_canMove)
    {
      if (_jumping)
        return;
      _walkSpeed = Mathf.SmoothDamp(_walkSpeed, 0.0f, ref _walkAccel, 0.16f);
      _collider2d.setVelocityX(_walkSpeed);
      return;
    }

    // update velocity
    if (!_didWallJump && _knockbackCounter <= 0)
    {
      _collider2d.setVelocityX(_walkSpeed);
    }

    // sprite control
    if (_wallIndicator.activeSelf && _nextWallJump && towardWall())
    {
      WallStick = true;
      _didWallGrab = true;
      _fallCounter = 0;
      _collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
    }

    if (_walkSpeed != 0.0f && !_jumping)
    {
      if (_wallIndicator.activeSelf)
        AnimateSpriteState("Wall");
      else
        AnimateSpriteState("Walk");
    }
  }

  //
  // jump is delayed one frame to help align with frames ( Walk(t) = Jump(t - 1 frame) )
  //
  public void DoJump(bool fromClone=false)
  {
    // Side contact lets a jump through the MaxJumps gate. It counts as a real wall jump only when
    // the jump is also armed by a wall touch and the body is airborne.
    bool wallJump = gameObject.GetComponent<CollisionControl2D>().FrameCollisions.left || gameObject.GetComponent<CollisionControl2D>().FrameCollisions.right;

    if (CurrentJumps >= MaxJumps && !fromClone && !wallJump)
      return;

    _jumpHoldTime = 0.0f;
    _wallFrames = 0;

    wallJump = wallJump || _turnWallJump;
    wallJump = wallJump && _nextWallJump && _jumping;

    // A wall jump resets the jump count. It reverses direction unless this is a turn jump, which
    // already points away. From a stick it pushes off at 0.5, otherwise at the full 8.
    if (wallJump)
    {
      CurrentJumps = 0;
      if (!_turnWallJump)
        _walkSpeed *= -1.0f;
      if (WallStick) 
      {
        _collider2d.setVelocityX(Mathf.Sign(_walkSpeed) * 0.5f);
      }
      else 
      {
        _didWallGrab = false;
        _collider2d.setVelocityX(Mathf.Sign(_walkSpeed) * _maxSpeed);
      }
      _didWallJump = true;

      gameObject.SendMessage("OnWallJump", null, SendMessageOptions.DontRequireReceiver);

      LeanTween.delayedCall(0.25f, () => {
        _didWallJump = false;
      });
    }
    
    if (ReceivePlayerInput)
    {
      if (wallJump)
        makeWallJumpParticle();
      else if (CurrentJumps >= 0)
        makeJumpParticle();
      _turnWallJump = false;
    }

    if (CurrentJumps < MaxJumps || wallJump || fromClone)
    {
      GameObject head = AlienRig.PivotObject;
      int maxJumps = fromClone ? CloneJumps : MaxJumps;
      // Height falls with each jump. With MaxJumps 2, the first jump gets factor 1.0 and the
      // second 0.725. The factor is scaled by 0.8 times jumpVelocity.
      float heightFactor = 1.0f - ((float)CurrentJumps / maxJumps) * 0.55f;
      
      bool didExit = false;
      if (CurrentJumps != 0)
      {
        _didWallGrab = false;
        gameObject.SendMessage("OnDoubleJump", null, SendMessageOptions.DontRequireReceiver);
      }
      else
      { 

        // Only a ground jump checks Doodads within radius 1. If any PickUpExit.doExit returns
        // true, there is no vertical velocity and input is released.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(GOMacros.getGlobalPos(gameObject), 1.0f, 1 << LayerMask.NameToLayer("Doodads"));
        foreach (Collider2D doodad in colliders)
        {
          if (doodad != null && doodad.gameObject.GetComponent<PickUpExit>() != null)
          {
            if (doodad.gameObject.GetComponent<PickUpExit>().doExit())
            {
              didExit = true;
            }
          }
        }
        gameObject.SendMessage("OnJump", null, SendMessageOptions.DontRequireReceiver);
      }

      if (!didExit)
      {
        _collider2d.setVelocityY(_collider2d.jumpVelocity * heightFactor * 0.8f);
      }

      if (_didWallJump)
      {
        LeanTween.delayedCall(0.032f, () => {
          animateSpriteFlip();
        });
        _wallIndicator.SetActive(false);
      }
      
      // Cancels the previous flip tween if it still targets this pivot, so two tweens never rotate
      // it at once.
      if (_flipTween != null && _flipTween.trans == head.transform)
      {
        LeanTween.cancel(_flipTween.id, true);
        _flipTween = null;
      }
      
      // When the pivot has settled, a prior grab just ends the stick. Otherwise extra jumps and
      // wall jumps spin one full turn against the walk direction over 0.5 s.
      _flipTween = LeanTween.rotateZ(head, 0.0f, 0.016f).setOnComplete(
        () => {
          bool isDouble = CurrentJumps > 0 || wallJump;
          if (_didWallGrab)
            WallStick = false;
          else if (!didExit && isDouble)
          {
            _didWallGrab = false;
            LeanTween.rotateAround(head, Vector3.forward, -360.0f * Mathf.Sign(_walkSpeed), 0.5f);
          }
        }
        );

      Sequence sequence = new Sequence();
      // The jump count and _jumping only change after these 0.016 s tweens finish. That is the
      // one-frame delay, so clones copy the pre-increment count.
      sequence.PushBack(LeanTween.scale(head, new Vector3(1.0f, 1.0f, 1.0f), 0.016f), _flipTween);
      sequence.PushBack(() => {
        _jumping = true;
        _fallCounter = 0;
        CurrentJumps++;
      });
      sequence.Run();

      AudioManager.Instance.PlayOneShot(_jumpAudio, 0.5f);

      cloneJump();

      if (didExit)
      {
        ReleaseInput();
      }
    }
  }

  /// <summary>
  /// Spawns jump dust at the feet, parented to GameStage so it stays behind, and destroys it after
  /// 2 s. Air jumps hide the ground sprite and stop its emission. Direction and sprite scales are
  /// mirrored by the sign of _walkSpeed.
  /// </summary>
  private void makeJumpParticle()
  {
    // Instantiate jump dust
    GameObject newJumpObj = (Instantiate(_jumpParticle, gameObject.transform.position, gameObject.transform.rotation)) as GameObject;

    ParticleSystem jumpEffect = newJumpObj.GetComponent<ParticleSystem>();
    if (CurrentJumps > 0)
    {
      newJumpObj.transform.Find("SpriteBot").gameObject.SetActive(false);
      ParticleSystem.EmissionModule emission = newJumpObj.GetComponent<ParticleSystem>().emission;
      emission.enabled = false;
      
    }
    
    if (_walkSpeed > 0.0f)
    {
      newJumpObj.transform.Find("Direction").eulerAngles = new Vector3(0.0f, 0.0f, -45.0f);
      GOMacros.SetScale(newJumpObj.transform.Find("SpriteBot").gameObject, -1.7f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(-0.15f, 1.25f, 0.0f);

      GOMacros.SetScale(newJumpObj.transform.Find("SpriteDirection").gameObject, 1.0f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, 1.25f, 0.0f);
    }
    else
    {
      newJumpObj.transform.Find("Direction").eulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
      GOMacros.SetScale(newJumpObj.transform.Find("SpriteBot").gameObject, 1.7f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0.15f, 1.25f, 0.0f);

      GOMacros.SetScale(newJumpObj.transform.Find("SpriteDirection").gameObject, -1.0f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, 1.25f, 0.0f);
    }
    newJumpObj.transform.SetParent(GameObject.Find("GameStage").transform);
    jumpEffect.Play();
    Destroy(newJumpObj, 2.0f);
  }

  private void makeWallJumpParticle()
  { 
    GameObject newJumpObj;
    Vector3 offset = Vector3.zero;
    Vector3 direction = Vector3.zero;

    // The side comes from left contact, or from the walk direction during a turn jump. Dust is
    // placed at the indicator, offset 0.2 in x, and rotated 90°.
    bool rightWall = _collider2d.FrameCollisions.left;
    if (_turnWallJump)
      rightWall = _walkSpeed > 0.0f;

    if (rightWall)
    {
      offset.x = 0.2f;
      direction.z = 300.0f;
    }
    else
    {
      offset.x = -0.2f;
      direction.z = 30.0f;
    }

    newJumpObj = (Instantiate(_jumpParticle, _wallIndicator.transform.position + offset, gameObject.transform.rotation)) as GameObject;
    newJumpObj.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
    ParticleSystem jumpEffect = newJumpObj.GetComponent<ParticleSystem>();

    newJumpObj.transform.Find("Direction").eulerAngles = direction;

    if (rightWall)
    {
      newJumpObj.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startRotation = TargetFunctions.PA90;
      newJumpObj.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startSize = 3.0f;
      GOMacros.SetScale(newJumpObj.transform.Find("SpriteBot").gameObject, 0.5f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0.0f, -1.25f, 0.0f);
      
      newJumpObj.transform.Find("SpriteDirection").gameObject.GetComponent<ParticleSystem>().startRotation = TargetFunctions.PA90;
      GOMacros.SetScale(newJumpObj.transform.Find("SpriteDirection").gameObject, -1.0f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, -0.15f, 0.0f);
    }
    else
    {
      newJumpObj.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startRotation = TargetFunctions.PA90;
      newJumpObj.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startSize = 3.0f;
      GOMacros.SetScale(newJumpObj.transform.Find("SpriteBot").gameObject, -0.5f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0.0f, 1.25f, 0.0f);
      
      newJumpObj.transform.Find("SpriteDirection").gameObject.GetComponent<ParticleSystem>().startRotation = TargetFunctions.PA90;
      GOMacros.SetScale(newJumpObj.transform.Find("SpriteDirection").gameObject, 1.0f, 1.0f, 1.0f);
      newJumpObj.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, 0.15f, 0.0f);
    }
    
    newJumpObj.transform.SetParent(GameObject.Find("GameStage").transform);
    jumpEffect.Play();
    Destroy(newJumpObj, 2.0f);
  }

  /// <summary>
  /// Adds 35 × deltaTime × JumpForce of upward velocity per frame while touching neither ceiling
  /// nor floor. At 60 fps with JumpForce 1 that is about 0.58 per frame. After 0.1 s of holding,
  /// one trail is attached at local y 0.7 and drawn at order -10 in Characters.
  /// </summary>
  public void DoJumpHold()
  {
    if (!_collider2d.FrameCollisions.above && !_collider2d.FrameCollisions.below)
    {
        float lift = 35.0f * Time.deltaTime * _playerControl.JumpForce;
        _collider2d.AddVelocity(new Vector3(0.0f, lift, 0.0f));
    }

    _jumpHoldTime += Time.deltaTime;

    if (_glideTrail == null && _jumpHoldTime > 0.1f)
    {
      GameObject jetTrail = (Instantiate(_jetParticle, gameObject.transform.position, gameObject.transform.rotation)) as GameObject;
      jetTrail.name = "PlayerJetTrail";

      jetTrail.transform.SetParent(gameObject.transform);
      Vector3 localPos = jetTrail.transform.localPosition;
      localPos.y = 0.7f;
      jetTrail.transform.localPosition = localPos;

      ParticleSystem particle = jetTrail.GetComponent<ParticleSystem>();
      particle.Play();
      particle.GetComponent<Renderer>().sortingLayerName = "Characters";
      particle.GetComponent<Renderer>().sortingOrder = -10;

      _glideTrail = jetTrail;
    }

    cloneJumpHold();
  }

  /// <summary>
  /// Does nothing without a trail, so landing and release can both call it. The trail is unparented
  /// so existing particles stay in place. Emission stops and the object is destroyed after 1 s.
  /// </summary>
  public void DetachGlideParticle()
  {
    if (_glideTrail != null)
    { 
      ParticleSystem particle = _glideTrail.GetComponentInChildren<ParticleSystem>();
      _glideTrail.transform.SetParent(null);
      ParticleSystem.EmissionModule emission = particle.emission;
      emission.enabled = false;
      emission.rate = new ParticleSystem.MinMaxCurve(0.0f);
      Destroy(_glideTrail, 1.0f);
      _glideTrail = null;
    }
  }

  /// <summary>
  /// Marks the body airborne with one jump used. For duration seconds, walk input does not set X
  /// velocity.
  /// </summary>
  public void AddKnockback(float duration)
  {
    _jumping = true;
    CurrentJumps = 1;
    _knockbackCounter = duration;
  }

  /// <summary>
  /// While false, animation changes and walk input are ignored, and doWalk eases a grounded body to
  /// a stop.
  /// </summary>
  public void SetCanMove(bool canMove)
  {
    _canMove = canMove;
  }

  public bool GetCanMove()
  {
    return _canMove;
  }

  /// <summary>
  /// Zeroes both speed and the SmoothDamp velocity so no leftover easing moves the body, then
  /// releases the PlayerControl input.
  /// </summary>
  public void ReleaseInput()
  {
    _walkSpeed = 0.0f;
    _walkAccel = 0.0f;

    _playerControl.ReleaseInput();
  }

  /// <summary>
  /// Subscribed in Start and triggers the heavy impact feedback. Damage uses the medium one below.
  /// </summary>
  private void EntityOnDeath(Bullet bullet)
  {
    FeedbackService.Manager.ImpactHeavy();
  }

  private void EntityOnHealthDamage(Bullet bullet)
  {
    
    FeedbackService.Manager.ImpactMedium();
  }
}
