// Stand-in for Unity's rendering settings and lights: they hold the values the game sets; nothing is drawn.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Rendering
{
	public enum AmbientMode
	{
		Trilight = 1,
	}
}

namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
	}

	public enum LightShadows
	{
		None,
		Hard,
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Rendering.AmbientMode ambientMode { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static FogMode fogMode { get; set; }
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public LightShadows shadows { get; set; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; } = new Material();
	}

	public partial class Material
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public void SetTexture(string propertyName, Texture value) => properties[propertyName] = value;
		public void SetFloat(string propertyName, float value) => properties[propertyName] = value;
		public void SetColor(string propertyName, Color value) => properties[propertyName] = value;
	}

	public static class ColorUtility
	{
		/// <summary>"#RRGGBB" or "#RRGGBBAA".</summary>
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = Color.white;
			// Only the two long hex forms parse here, while Unity also accepts the short #RGB and
			// #RGBA forms and colour names such as red; those return false and leave white.
			if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#' || (htmlString.Length != 7 && htmlString.Length != 9) ||
				!uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
			{
				return false;
			}
			if (htmlString.Length == 7)
			{
				v = (v << 8) | 0xFF;
			}
			color = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
			return true;
		}
	}
}
