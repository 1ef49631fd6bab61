/*
 * Color-correction effect that sends Gain to its shader every frame and blits the image through
 * the material.
 */
using UnityEngine;

namespace Colorful
{
	[AddComponentMenu("Colorful FX/Color Correction/Contrast Gain"), ExecuteInEditMode, HelpURL("http://colorful-docs.example/colorful/doc/color-correction/contrast-gain.html")]
	public class ContrastGain : BaseEffect {
		/// <summary>
		/// The slider's lower bound of 0.001 keeps Gain above zero.
		/// </summary>
		[Range(0.001f, 2.0f), Tooltip("Steepness of the contrast curve. 1 is linear, no contrast change.")]
		public float Gain = 1;

		protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			Material.SetFloat("_Gain", Gain);
			Graphics.Blit(source, destination, Material);
		}

		protected override string GetShaderName()
		{
			return "Hidden/Colorful/Contrast Gain";
		}
	}
}
