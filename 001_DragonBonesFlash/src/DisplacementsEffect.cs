/*
 * Post-processes the camera image through pass 0 of DisplacementMaterial, or copies it through
 * unchanged when the shader or material is unassigned.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class DisplacementsEffect : MonoBehaviour {
	public Shader DisplacementShader;
	public Material DisplacementMaterial;
	
	private int rtW;
	private int rtH;
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if ( !DisplacementShader || !DisplacementMaterial )
		{
			Graphics.Blit(source, destination);
			return;
		}
		Graphics.Blit(source, destination, DisplacementMaterial, 0);
	}
}
