/*
 * Writes tint plus the contrast, color and intensity factors into this renderer's
 * MaterialPropertyBlock. This happens on Awake and on inspector edits, and once more in Start
 * after IntensityFactor is given a random offset within plus or minus IntensityRandom.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightsMPB : MonoBehaviour {
	// lights
	public Color Tint = Color.white;
	
	public float ContrastFactor = 1f;
	public float ColorFactor = 0.5f;
	public float IntensityFactor = 0.5f;
	public float IntensityRandom = 0.1f;
	
	private Renderer _renderer;
	private MaterialPropertyBlock _mpb;
	
	// Use this for initialization
	void Awake () {
		_renderer = this.gameObject.GetComponent<Renderer>();
		
		_mpb = new MaterialPropertyBlock();
		updateMPB ();
	}
	
	// Use this for initialization
	void Start () {
		// For example, IntensityFactor 0.5 with IntensityRandom 0.1 becomes a value from 0.4 to
		// 0.6. The field itself changes, so each Start adds a new offset on top of the current
		// value.
		IntensityFactor += Random.Range (-IntensityRandom, IntensityRandom);
		updateMPB ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnValidate() {
		updateMPB ();
	}
	
	private void updateMPB() {
		// OnValidate can run before Awake, so the block and the renderer are created here on
		// demand.
		if (_mpb == null) {
			_mpb = new MaterialPropertyBlock();
		}
		if (_renderer == null) {
			_renderer = this.gameObject.GetComponent<Renderer>();
		}
						
		// Reading the existing block keeps other properties on this renderer and overwrites only
		// the four set below.
		_renderer.GetPropertyBlock(_mpb);
		
		_mpb.SetColor("_Color", Tint);
		
		_mpb.SetFloat("_ContrastFactor", ContrastFactor);
		_mpb.SetFloat("_ColorFactor", ColorFactor);
		_mpb.SetFloat("_IntensityFactor", IntensityFactor);
		
		_renderer.SetPropertyBlock(_mpb);
	}
}
