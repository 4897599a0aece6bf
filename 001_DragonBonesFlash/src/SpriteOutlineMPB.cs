/*
 * Applies OutlineColor through one reused property block to every renderer under this object,
 * inactive ones included, whose shared material's shader name contains "Master". This runs on
 * Start and on inspector edits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteOutlineMPB : MonoBehaviour {
	public Color OutlineColor = new Color(0,0,0,1);
	
	private MaterialPropertyBlock _mpb;
	
	// Use this for initialization
	void Start () {
		_mpb = new MaterialPropertyBlock();
		
		applyOutlineColor ();
	}
	
	void OnValidate() {
		// OnValidate can run before Start has created the block.
		if (_mpb == null) {
			_mpb = new MaterialPropertyBlock();
		}
		applyOutlineColor ();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void applyOutlineColor() {
		Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers) {
			// The shared material is only read for its shader name, so no per-renderer material
			// copy is made here.
			Material m = r.sharedMaterial;
			if (m.shader.name.Contains("Master")) {
				// Refilling from each renderer keeps its other block values; only _OutlineColor is
				// replaced.
				r.GetPropertyBlock(_mpb);
				
				_mpb.SetColor("_OutlineColor", OutlineColor);
				
				r.SetPropertyBlock(_mpb);
			}
		}
	}
}
