/*
 * Pushes inspector-set fog values into this renderer's MaterialPropertyBlock: tint, contrast,
 * color and intensity factors, two particle textures and their scroll speeds. This lets this
 * object's shader values differ without editing the shared material. The block is written on Awake
 * and on every inspector edit through OnValidate, including in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FogMPB : MonoBehaviour {
	// fog
	public Color Tint = Color.white;
	
	public float ContrastFactor = 1f;
	public float ColorFactor = 0.5f;
	public float IntensityFactor = 0.5f;
	public Texture2D ParticleText1 = null;
	public Texture2D ParticleText2 = null;
	public float ParticleFactor = 1f;
	
	public float ParticleHSpeed = 0.25f;
	public float ParticleVSpeed = 0.25f;
	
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
	}

	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnValidate() {
		updateMPB ();
	}
	
	private void updateMPB() {
		// OnValidate can reach this before Awake has set the fields, so both the block and the
		// renderer are created here on demand.
		if (_mpb == null) {
			_mpb = new MaterialPropertyBlock();
		}
		if (_renderer == null) {
			_renderer = this.gameObject.GetComponent<Renderer>();
		}
						
		// Reading the renderer's current block first keeps any other properties already set on it;
		// only the names written below are overwritten.
		_renderer.GetPropertyBlock(_mpb);
		
		_mpb.SetColor("_Color", Tint);
		
		_mpb.SetFloat("_ContrastFactor", ContrastFactor);
		_mpb.SetFloat("_ColorFactor", ColorFactor);
		_mpb.SetFloat("_IntensityFactor", IntensityFactor);
		// An unassigned texture is skipped, so the slot keeps whatever the block already held for
		// it rather than being cleared.
		if (ParticleText1 != null) {
			_mpb.SetTexture("_Particles", ParticleText1);
		}
		if (ParticleText2 != null) {
			_mpb.SetTexture("_Particles2", ParticleText2);
		}
		_mpb.SetFloat("_ParticleFactor", ParticleFactor);
		_mpb.SetFloat("_ParticleHSpeed", ParticleHSpeed);
		_mpb.SetFloat("_ParticleVSpeed", ParticleVSpeed);
		
		_renderer.SetPropertyBlock(_mpb);
	}
}
