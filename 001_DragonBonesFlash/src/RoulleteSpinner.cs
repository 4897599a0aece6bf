/*
 * Spins the Spinner child by InitialForce degrees per second each physics tick, subtracting
 * Friction per tick until the force reaches zero, then logs the resting angle every tick.
 */
using UnityEngine;

public class RoulleteSpinner : MonoBehaviour {
  public float InitialForce;
  public float Friction;
  
  private GameObject _spinner;
  private RectTransform _spinTransform;
  private Vector3 _angles;
  private Quaternion _qt;

  void OnEnable()
  {
    _angles.z = 0;
    // OnEnable runs before Start on first activation, when _spinTransform is still null.
    if(_spinTransform != null){
      _spinTransform.eulerAngles = _angles;
    }
    Friction = 5f;
  }

  void Start () {
    _spinner = this.gameObject.transform.Find("Spinner").gameObject;
    _spinTransform = _spinner.GetComponent<RectTransform>();

    _angles = new Vector3();
  }
	void Update () {
    
  }

  void FixedUpdate () {
    _angles.z = InitialForce*Time.fixedDeltaTime;
    if(InitialForce > 0){
      _spinTransform.Rotate(_angles);
      InitialForce -= Friction;
    } else {
      InitialForce = 0;
      Debug.Log(_spinTransform.rotation.eulerAngles.z);
    }
  }
}
