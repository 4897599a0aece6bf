/*
 * Briefly floods a renderer's sprite with a colour through the "_Tint" shader property, fading it
 * out over a set time and then removing itself. Init must be called right after the component is
 * added. Before that, _duration is 0 and _started is false, so Update does nothing. If the
 * renderer's material has no _Tint, Init swaps in the Sprites-Master material and reset puts the
 * original back.
 */
using UnityEngine;

public class FillSpriteColor : MonoBehaviour {


	private Renderer _renderer;
	private Material _oldMat;
	private Material _fillMat;
	private float _duration=0.0f;
	private float _progress=0.0f;
	private float _current=0.0f;
	private Color _color = new Color(1.0f,0.0f,0.0f,1.0f);
	private MaterialPropertyBlock _mpb;
	private bool _started=false;
	// Use this for initialization
	void Start () {
	}

	public void Init(Color col, float duration){
		_fillMat = AssetManager.Instance.LoadMaterial("Sprites/Sprites-Master");
		_color=col;
		_duration=duration;
		_renderer = gameObject.GetComponent<Renderer>();
		_started = true;
		_oldMat=null;
		// Only a swapped material is remembered, so reset leaves a material that already had _Tint
		// untouched.
		if(!_renderer.material.HasProperty ("_Tint")) {
			_oldMat = _renderer.material;
			_renderer.material = _fillMat;
		}
		_mpb = new MaterialPropertyBlock();
	}

	void reset(){
		if(_oldMat!=null){
			_renderer.material = _oldMat;
		}
	}
	
	// Update is called once per frame
	void Update () {

		if(_current < _duration){
			_current += Time.deltaTime;
			// Each frame multiplies the already faded colour by 1 - elapsed/duration, so the fade
			// compounds. Over a 0.66 s fade, a channel drops to about 0.97 and then about 0.92 of
			// its start value in the first two 1/60 s frames.
			_progress=1.0f-(_current/_duration);
			_color.r*=_progress;
			_color.g*=_progress;
			_color.b*=_progress;
			_color.a*=_progress;

			_renderer.GetPropertyBlock(_mpb);
			if(_mpb==null) _mpb=new MaterialPropertyBlock();
			_mpb.SetColor ("_Tint", _color);
			_renderer.SetPropertyBlock (_mpb);
		}

		// Once the time is spent, the material is restored and the component destroys itself.
		if(_started && _current>=_duration){
			reset ();
			Destroy (this);
		}
	}

}
