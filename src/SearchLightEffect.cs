/*
 * Full-screen image effect that copies its center, size and light color into a material and blits
 * the camera image through it each frame. ExecuteInEditMode makes it render in the editor too.
 * Start turns the component off when image effects, the material or its shader are not supported.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SearchLightEffect  : MonoBehaviour
{

	[SerializeField] private Material material;
	[SerializeField] private Vector2 center;
	[SerializeField] private Color32 lightColor;
	[SerializeField] private float size = 100;

	public Vector2 Center
	{
		get
		{
			return center;
		}
		set
		{
			center = value;
		}
	}

	public float Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
		}
	}

	public Color32 LightColor
	{
		get
		{
			return lightColor;
		}
		set
		{
			lightColor = value;
		}
	}

	void Start()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}

		if (!material )
		{
			enabled = false;
			return;
		}

		if (!material.shader.isSupported)
		{
			enabled = false;
			return;
		}
	}
		
	// PostProcess the image
	void OnRenderImage (RenderTexture src, RenderTexture dest)
	{
		material.SetVector("_Center", Center);
		material.SetFloat("_Size", Size);
		material.SetColor("_LightColor", LightColor);
		Graphics.Blit(src, dest, material);
	}
}
