/*
 * Image effect that copies the glow texture from ObjectGlowCamera into a buffer reduced by
 * DownSampling and blurs it Iterations times with passes 1 and 2 of OGMaterial. It then composites
 * the source image with the blurred glow, bound as _Bloom, through pass 0. With no shader or
 * material assigned, the image passes through unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class ObjectGlowsEffect : MonoBehaviour {
	public int DownSampling = 1;
	public int Iterations = 1;
	public float BlurSize = 1f;
	
	public Shader OGShader;
	public Material OGMaterial;
	
	private int rtW;
	private int rtH;
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if ( !OGShader || !OGMaterial )
		{
			Graphics.Blit(source, destination);
			return;
		}
		
		// Integer division: a 1920x1080 source with DownSampling 2 gives 960x540. DownSampling
		// must be at least 1.
		rtW = source.width / DownSampling;
		rtH = source.height / DownSampling;
		
		OGMaterial.SetFloat("_BlurSize", BlurSize);
		
		// Allocate the downsampled buffer.
		RenderTexture buffer = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
		
		// Copy the glow texture from ObjectGlowCamera into the buffer
		Graphics.Blit(ObjectGlowCamera.CRT(), buffer);
		
		// Blur the small texture
		for(int i = 0; i < Iterations; i++)
		{
			// Each iteration ping-pongs through fresh temporaries and releases the one just read,
			// so a single buffer is held when the loop ends; Iterations 0 leaves the unblurred
			// copy.
			RenderTexture buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
			buffer2.filterMode = FilterMode.Bilinear;
			Graphics.Blit(buffer, buffer2, OGMaterial, 1);
			RenderTexture.ReleaseTemporary(buffer);
			buffer = buffer2;
			buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
			buffer2.filterMode = FilterMode.Bilinear;
			Graphics.Blit(buffer, buffer2, OGMaterial, 2);
			RenderTexture.ReleaseTemporary(buffer);
			buffer = buffer2;
		}
		
		OGMaterial.SetTexture("_Bloom", buffer);     
		
		Graphics.Blit(source, destination, OGMaterial, 0);
		
		// Released only after the final blit that samples it as _Bloom.
		RenderTexture.ReleaseTemporary(buffer);
	}
}
