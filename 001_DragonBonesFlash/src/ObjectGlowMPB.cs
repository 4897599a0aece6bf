/*
 * Sets glow color, threshold and intensity through a property block on every renderer under this
 * object, inactive ones included, whose material's shader name contains "Master". This runs on
 * Start and on each inspector edit.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectGlowMPB : MonoBehaviour {
	public float Threshold = 0.2f;
	public float Intensity = 1.0f;
	public Color GlowColor = new Color(0,0,0,1);
	
	private MaterialPropertyBlock _mpb;
	
	// Use this for initialization
	void Start () {
		_mpb = new MaterialPropertyBlock();
		
		applyOutlineColor ();
	}
	
	void OnValidate() {
		// A new block is made on each edit, and GetPropertyBlock below refills it from each
		// renderer before the values are set.
		_mpb = new MaterialPropertyBlock();
		
		applyOutlineColor ();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void applyOutlineColor() {
		Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers) {
			// Reading material rather than sharedMaterial gives the renderer its own material
			// instance.
			Material m = r.material;
			if (m.shader.name.Contains("Master")) {
				r.GetPropertyBlock(_mpb);
				
				_mpb.SetColor("_GlowColor", GlowColor);
				_mpb.SetFloat("_Threshold", Threshold);
				_mpb.SetFloat("_Intensity", Intensity);
				
				r.SetPropertyBlock(_mpb);
			}
		}
	}
}
