/*
 * Each time it is enabled, gives the attached camera a new half-float render texture and publishes
 * it to all shaders under a global texture name. The texture's size is the camera's pixel size
 * times _downResFactor. The camera is kept in a static field, so CRT can hand its target texture
 * to other code, and the most recently enabled instance wins.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisplacementCamera : MonoBehaviour {
	private static Camera _camera;
	public float _downResFactor = 1f;
	private string _globalTextureName = "_GlobalDisplacementsTex";

	void OnEnable() {
		GenerateRT ();
	}

	public static RenderTexture CRT() {
		if (_camera != null) {
			return _camera.targetTexture;
		} else {
			return null;
		}
	}

	private void GenerateRT() {
		_camera = this.gameObject.GetComponent<Camera>();
		if (_camera.targetTexture != null) {
			RenderTexture rt = _camera.targetTexture;
			// Detaching before destroying means the camera never points at a destroyed texture,
			// and re-enabling does not leave the old texture allocated.
			_camera.targetTexture = null;
			DestroyImmediate(rt);
		}
		// For example, a 1920x1080 camera with _downResFactor 0.5 gives a 960x540 texture; the int
		// cast truncates fractions.
		RenderTexture tempRT = new RenderTexture((int)(_camera.pixelWidth * _downResFactor), (int)(_camera.pixelHeight * _downResFactor), 24);
		tempRT.autoGenerateMips = false;
		tempRT.antiAliasing = 1;
		tempRT.format = RenderTextureFormat.ARGBHalf;
		
		_camera.targetTexture = tempRT;
		_camera.targetTexture.filterMode = FilterMode.Bilinear;
		
		_camera.aspect = Camera.main.aspect;
		
		
		Shader.SetGlobalTexture(_globalTextureName, _camera.targetTexture);
	}
}
