/*
 * Runs a one-shot prize wheel: Awake labels six slices and, for slice 0, picks an index that
 * SaveManager reports as not unlocked yet available, and DoSpin starts the spin. startSpins
 * chooses a weighted random stop angle and the total rotation needed to reach it. FixedUpdate
 * turns the Spinner by _increment per physics tick while Update eases _increment down with
 * SmoothDamp, and each tick highlights the slice under the pointer. When the remaining angle no
 * longer exceeds one increment, didFinish reports the slice and index to DailyManager and restores
 * the OK button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoulleteAnimator : MonoBehaviour {

  public float StartAngle = 0f;
  public float MinAngle = 0f;
  public float MaxAngle = 359f;
  public float Duration = 1.5f;
  public int Spins = 4;

  private GameObject _spinner;
  private List<Image> _pieces;
  private RectTransform _spinTransform;
  private float _finalAngle;
  private float _totalAngles;
  private Vector3 _angles;
  private float _increment;
  private float _curIncrement;

  public float SpinSelect;

  private int _lastSelected;

  private int _alienIndex;

  private GameObject _okButton;

  private bool _didSpin;

  private AudioClip _spinSound;
  private AudioClip _endSound;

  void Awake(){
    _spinner = this.gameObject.transform.Find("Spinner").gameObject;
    _spinTransform = _spinner.GetComponent<RectTransform>();
    _pieces = new List<Image>();

    GameObject wheel = this.gameObject.transform.Find("Wheel").gameObject;

    _pieces.Add(wheel.transform.Find("0").gameObject.GetComponent<Image>());
    _pieces.Add(wheel.transform.Find("1").gameObject.GetComponent<Image>());
    _pieces.Add(wheel.transform.Find("2").gameObject.GetComponent<Image>());
    _pieces.Add(wheel.transform.Find("3").gameObject.GetComponent<Image>());
    _pieces.Add(wheel.transform.Find("4").gameObject.GetComponent<Image>());
    _pieces.Add(wheel.transform.Find("5").gameObject.GetComponent<Image>());

    wheel.transform.Find("0").GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("alien_ticket_suffix");
    wheel.transform.Find("1").GetComponentInChildren<Text>().text = "+700 "+LocalizableText.getLocalTextAt("coins_suffix");
    wheel.transform.Find("2").GetComponentInChildren<Text>().text = "+1 "+LocalizableText.getLocalTextAt("continue_ticket_suffix");
    wheel.transform.Find("3").GetComponentInChildren<Text>().text = "+100 "+LocalizableText.getLocalTextAt("coins_suffix");
    wheel.transform.Find("4").GetComponentInChildren<Text>().text = "+300 "+LocalizableText.getLocalTextAt("coins_suffix");
    wheel.transform.Find("5").GetComponentInChildren<Text>().text = "+3 "+LocalizableText.getLocalTextAt("continue_tickets_suffix");

    _didSpin = false;

    // The popup's cancel-out setting stays off until didFinish turns it back on.
    this.gameObject.GetComponentInParent<PopupConfirmHandler>().SetCancelOut(false);

    updateAlienIcon();

    _spinSound = (AudioClip)AssetManager.Instance.Load("Audio/coins");
    _endSound = (AudioClip)AssetManager.Instance.Load("Audio/powerup");
  }

	void OnEnable() {}

  void startSpins(){
    pickAngle();

    // Rotation runs clockwise from StartAngle, so this total ends on _finalAngle modulo 360: Spins
    // 4, StartAngle 0, final 300 gives 1440 + 60 = 1500 degrees.
    _totalAngles = 360 * Spins + (360 + StartAngle - _finalAngle);
    _angles = Vector3.zero;

    // Initial step per physics tick: Duration 1.5 at fixedDeltaTime 0.02 is 75 ticks, so 1500
    // degrees starts at 20 per tick; Update's easing makes the real spin longer.
    _increment = _totalAngles / (Duration / Time.fixedDeltaTime);

    _spinTransform.eulerAngles = new Vector3 (0, 0, StartAngle);

    _didSpin = true;
  }

  /// <summary>
  /// Weighted draw: 60% split evenly across bands 40–80, 160–200 and 220–260, 25% across 100–110
  /// and 280–320, and 15% within ±20; the integer Range overload excludes the upper bound. Negative
  /// picks wrap by 360 and the result is mirrored, so 50 becomes 310 and -5 becomes 5.
  /// </summary>
  void pickAngle(){

    float seed = UnityEngine.Random.Range(0, 1.0f);

    if(seed <= 0.6f){ 
      float seed2 = UnityEngine.Random.Range(0, 1.0f);
      if(seed2 <= 0.33f){
        _finalAngle = UnityEngine.Random.Range(40, 80);
      } else if(seed2 <= 0.66f){
        _finalAngle = UnityEngine.Random.Range(160, 200);
      } else {
        _finalAngle = UnityEngine.Random.Range(220, 260);
      }
    } else if(seed <= 0.85f){
      if(UnityEngine.Random.Range(0f, 1.0f) <= 0.5f){
        _finalAngle = UnityEngine.Random.Range(100, 110);
      } else {
        _finalAngle = UnityEngine.Random.Range(280, 320);
      }
    } else {
      _finalAngle = UnityEngine.Random.Range(-20, 20);
    }
    if(_finalAngle < 0){
      _finalAngle += 360;
    }
    _finalAngle = 360-_finalAngle;
  }

  void Start () {
    _okButton = this.transform.parent.Find("Ok").gameObject;
    GOMacros.SetScale(_okButton, 1, 1, 1);

    _okButton.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_spin");

    UISelector.Instance.SelectOnPopup(this.gameObject, _okButton);
	}
	
	void Update () {
    if(!_didSpin){
      return;
    }
    if (_totalAngles > _increment)
    {
      // Eases the step toward 0.5 degrees per tick over roughly Duration seconds, so the wheel
      // slows instead of stopping abruptly.
      _increment = Mathf.SmoothDamp(_increment, .5f, ref _curIncrement, Duration);
    }
  }

  void FixedUpdate () {
    if(!_didSpin){
      return;
    }

    // Once the remaining angle no longer exceeds one increment, the remainder is left unrotated
    // and disabling the component stops further ticks.
    if (_totalAngles > _increment)
    {
      _totalAngles -= _increment;
      _spinTransform.Rotate(0, 0, -_increment);
    } else {
      Debug.Log("REAL = "+_spinTransform.eulerAngles.z);
      didFinish();
      this.enabled = false;
    }

    // Remembers the previously highlighted slice so it is reset to green and a tick plays only on
    // change. On the finishing tick, didFinish has already read SpinSelect from the previous tick,
    // which still matches because that tick did not rotate.
    _lastSelected = (int)SpinSelect;

    _pieces[_lastSelected].sprite = AssetManager.Instance.LoadSprite("UI/Roullete/pie_green");
    GOMacros.SetScale(_pieces[_lastSelected].gameObject, 1f, 1f, 1f);

    SpinSelect = _spinTransform.eulerAngles.z - 30;
    if(SpinSelect < 0){
      SpinSelect += 360;
    }
    if(SpinSelect > 360){
      SpinSelect -= 360;
    }

    // Slices are 60 degrees wide with a 30 degree offset: z 310 gives 280, floor 4, slice 1; z 10
    // wraps to 340, slice 0.
    SpinSelect = 5 - Mathf.FloorToInt(SpinSelect / 60);

    _pieces[(int)SpinSelect].sprite = AssetManager.Instance.LoadSprite("UI/Roullete/pie_yellow");
    GOMacros.SetScale(_pieces[(int)SpinSelect].gameObject, 1.02f, 1.02f, 1.02f);

    if(_lastSelected != (int)SpinSelect){
      AudioManager.Instance.PlayOneShot(_spinSound, 0.5f);
    }
  }

  void didFinish(){
    GameObject starGlow = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), new Vector3 (0, 0, -20), new Quaternion());
    starGlow.transform.SetParent(_spinTransform.Find("Glow"), false);

    GOMacros.SetScale(starGlow, 1f, 1f, 1f);

    Debug.Log("ALIEN INDEX "+_alienIndex);
    DailyManager.Instance.RouletteReward((int)SpinSelect, _alienIndex);

    LeanTween.scale(_okButton, new Vector3(1f, 1f, 1f), 0.2f);

    _okButton.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("button_ok");
    UISelector.Instance.Select(_okButton);
    this.gameObject.GetComponentInParent<PopupConfirmHandler>().SetCancelOut(true);

    AudioManager.Instance.PlayOneShot(_endSound, 0.75f);
  }


  void updateAlienIcon(){
    GameObject wheel = this.gameObject.transform.Find("Wheel").gameObject;

    Image alienIcon = wheel.transform.Find("0").Find("Image").gameObject.GetComponent<Image>();
    Text coinsLabel = wheel.transform.Find("0").Find("Coins").gameObject.GetComponent<Text>();

    _alienIndex = 0;
    
    // Tries up to 50 random indices 0–11; if none is both still locked and available, -1 makes
    // slice 0 show a coin prize instead, and RouletteReward receives -1.
    int attempts = 0;
    while(true){
      _alienIndex = UnityEngine.Random.Range(0, 12);
      attempts++;
      if(attempts > 50){
        _alienIndex = -1;
        break;
      }
      if(!SaveManager.Instance.GetUnitUnlocked(_alienIndex) && SaveManager.CharacterAvailable(_alienIndex)){
        break;
      }
    }
    if(_alienIndex != -1){
      alienIcon.sprite = AssetManager.Instance.LoadSprite("UI/Images/select_"+_alienIndex);
    } else {
      alienIcon.sprite = AssetManager.Instance.LoadSprite("Sprites/coins");
      coinsLabel.text = "+1500\nCoins";
    }
  }

  /// <summary>
  /// The first call starts the spin and shrinks the OK button away; any later call, including after
  /// the finish, cancels the popup.
  /// </summary>
  public void DoSpin(){
    if(!_didSpin){
      startSpins();
      LeanTween.scale(_okButton, new Vector3(0f, 0f, 0f), 0.2f);
    } else {
      this.gameObject.GetComponentInParent<PopupConfirmHandler>().OnCancel();
    }
  }
}
