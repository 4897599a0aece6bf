/*
 * Lets the player fire by hand instead of through ShootBase's own update routine, which is stopped
 * when this component is enabled. Each frame, Update fires on a key press, or on a held key while
 * the counter driven by FixedUpdate has reached ShootBase.FireRate. With neither input, it
 * releases the target and ticks ShootBase's cooldown instead. Shots aim at a child dummy object
 * that is moved after each shot to the side the character faces.
 */
using UnityEngine;

public class ShootManualModifier : MonoBehaviour {
    /// <summary>
    /// Counter grown by the fixed timestep and capped at FireRate; held fire is allowed once it
    /// reaches FireRate, and each held shot starts it again from zero.
    /// </summary>
    private float _manualRate = 0.0f;
    private GameObject _dummyTarget = null;
    private ShootBase _shootBase;
    private PlayerControl _playerControl;
    private CharControl _charControl;
    private AnimatorBase _animatorBase;

    void OnEnable () {
        Debug.Log("Start Manual");

        //dummy for better aim. need to be offset from the enemies, so that the enemies will not consider them as target
        if( _dummyTarget == null ){
            // Created once and kept as a child, so disabling and re-enabling reuses the same
            // dummy.
            _dummyTarget = (GameObject)( GameObject.Instantiate( AssetManager.Instance.Load("ShootDummyTarget") ));
            _dummyTarget.transform.SetParent(this.gameObject.transform);
            _dummyTarget.transform.localPosition = new Vector3( 2,1,0 );
        }

        _animatorBase = this.gameObject.GetComponent<AnimatorBase>();
        _playerControl = this.gameObject.GetComponent<PlayerControl>();
        _charControl = this.gameObject.GetComponent<CharControl>();
        // ShootBase must be on the same GameObject, or the next line throws.
        _shootBase = this.gameObject.GetComponent<ShootBase>();
        _shootBase.StopShootUpdateRoutine();
    }

    protected void FixedUpdate () {
        _manualRate += Time.fixedDeltaTime;
        if( _manualRate > _shootBase.FireRate ) {
            _manualRate = _shootBase.FireRate;
        }
    }

    public bool HoldShoot(){
        if( _manualRate >= _shootBase.FireRate ) {
            _manualRate = 0.0f;
            return true;
        } else { return false; }
    }

    void Update () {
        if( _playerControl.KeyFire() ){
            shoot();
        } else if ( _playerControl.HoldFire() && HoldShoot() ){
            shoot();
        } else {
            _shootBase.ManualReleaseTarget();
            _shootBase.ManualCooldown(Time.deltaTime);
        }    
    }

    private void shoot(){
        if( _shootBase == null ) {
            _shootBase = this.gameObject.GetComponent<ShootBase>();
            _shootBase.StopShootUpdateRoutine();
        }

        _shootBase.ManualCheckRange();
        _shootBase.ManualNoTargetFire(_dummyTarget);

        //dummy 位置调整
        int pos = _animatorBase.SprRenderer.flipX ? -4: 4;
        pos = _charControl.WallStick ? pos*-1 : pos;
        _dummyTarget.transform.localPosition = new Vector3( pos, 1 ,0 );
    }

}
