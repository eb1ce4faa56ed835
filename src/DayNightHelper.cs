/*
 * Holds the lighting settings for each phase of the day as public fields. Each of dawn, day, dusk
 * and night has ambient, fog and light colours, a three-colour sky gradient and a sky texture.
 * Awake makes this the static instance and loads the four sky textures from Resources, replacing
 * whatever was assigned before. SetSkyColors writes a gradient to the sky cylinder's material and
 * keeps a copy, so GetSkyColors returns the last gradient set. The sky cylinder comes from the
 * scene object container, so that container must be filled before the first call.
 */
using UnityEngine;

/// <summary>
/// The scene's colours and sky textures for dawn, day, dusk and night, and the sky gradient.
/// </summary>
public class DayNightHelper : MonoBehaviour
{
	/// <summary>
	/// The last object to run Awake; null until one has.
	/// </summary>
	public static DayNightHelper Instance { get; private set; }

	/// <summary>
	/// Field defaults, in force unless set elsewhere.
	/// </summary>
	public Color dawnAmbientColor = new Color(0.6f, 0.5f, 0.5f);
	public Color dawnFogColor = new Color(0.8f, 0.6f, 0.5f);
	public Color dawnLightColor = new Color(1f, 0.8f, 0.6f);
	public Color dawnTopColor = new Color(0.4f, 0.5f, 0.8f);
	public Color dawnMidColor = new Color(0.9f, 0.6f, 0.5f);
	public Color dawnBottomColor = new Color(1f, 0.8f, 0.6f);
	/// <summary>
	/// Replaced in Awake by the texture loaded from Resources.
	/// </summary>
	public Texture dawnTexture;

	public Color dayAmbientColor = new Color(0.8f, 0.8f, 0.8f);
	public Color dayFogColor = new Color(0.7f, 0.8f, 0.9f);
	public Color dayLightColor = new Color(1f, 1f, 0.95f);
	public Color dayTopColor = new Color(0.3f, 0.6f, 1f);
	public Color dayMidColor = new Color(0.6f, 0.8f, 1f);
	public Color dayBottomColor = new Color(0.9f, 0.95f, 1f);
	public Texture dayTexture;

	public Color duskAmbientColor = new Color(0.5f, 0.4f, 0.5f);
	public Color duskFogColor = new Color(0.6f, 0.4f, 0.4f);
	public Color duskLightColor = new Color(1f, 0.6f, 0.4f);
	public Color duskTopColor = new Color(0.2f, 0.2f, 0.5f);
	public Color duskMidColor = new Color(0.8f, 0.4f, 0.4f);
	public Color duskBottomColor = new Color(1f, 0.6f, 0.4f);
	public Texture duskTexture;

	public Color nightAmbientColor = new Color(0.2f, 0.2f, 0.35f);
	public Color nightFogColor = new Color(0.1f, 0.1f, 0.2f);
	public Color nightLightColor = new Color(0.4f, 0.4f, 0.7f);
	public Color nightTopColor = new Color(0f, 0f, 0.1f);
	public Color nightMidColor = new Color(0.1f, 0.1f, 0.3f);
	public Color nightBottomColor = new Color(0.2f, 0.2f, 0.4f);
	public Texture nightTexture;

	/// <summary>
	/// The last gradient given to SetSkyColors, returned by GetSkyColors; these stay at the default
	/// colour until the first call.
	/// </summary>
	private Color skyTopColor;
	private Color skyMidColor;
	private Color skyBottomColor;

	public void Awake()
	{
		Instance = this;
		// Resources.Load gives null for a missing asset, and that null replaces any texture
		// assigned before.
		dawnTexture = Resources.Load<Texture>("Textures/SkyDawn");
		dayTexture = Resources.Load<Texture>("Textures/SkyDay");
		duskTexture = Resources.Load<Texture>("Textures/SkyDusk");
		nightTexture = Resources.Load<Texture>("Textures/SkyNight");
	}

	/// <summary>
	/// The sky cylinder's gradient.
	/// </summary>
	public void SetSkyColors(Color top, Color mid, Color bottom)
	{
		skyTopColor = top;
		skyMidColor = mid;
		skyBottomColor = bottom;
		// This is the shared material, so every renderer that uses it changes too.
		Material sky = SceneObjectContainer.Instance.SkyCylinder.GetComponent<Renderer>().sharedMaterial;
		// These property names must match the ones the sky shader declares.
		sky.SetColor("_TopColor", top);
		sky.SetColor("_MidColor", mid);
		sky.SetColor("_BottomColor", bottom);
	}

	public void GetSkyColors(out Color top, out Color mid, out Color bottom)
	{
		top = skyTopColor;
		mid = skyMidColor;
		bottom = skyBottomColor;
	}
}
