/*
 * Screen effect that recolors the rendered image in a comic-book style by loading inspector
 * colors, thresholds, gradient textures and blend settings into a shader material each frame, then
 * blitting the source through pass 0. The fill color and the six gradients are copied from
 * Global.ColorPalette when the palette tab raises its change event, and once at Start outside the
 * editor. StartColor, TintColor and all thresholds come from the inspector alone.
 */
using System;
using UnityEngine;

namespace Colorful
{
	[AddComponentMenu("Colorful FX/Artistic Effects/Comic Book"), ExecuteInEditMode, HelpURL("http://colorful-docs.example/colorful/doc/artistic-effects/comic-book.html")]
	public class ComicBook : BaseEffect {
		/// <summary>
		/// Property IDs are resolved once per type, so each frame's setters skip the string lookup.
		/// </summary>
		private static readonly int StartColorID = Shader.PropertyToID("_StartColor");
		private static readonly int FillColorID = Shader.PropertyToID("_FillColor");
		private static readonly int TintColorID = Shader.PropertyToID("_TintColor");
		private static readonly int FillThresholdID = Shader.PropertyToID("_FillThreshold");
		private static readonly int ContrastID = Shader.PropertyToID("_Contrast");
		private static readonly int BrightnessID = Shader.PropertyToID("_Brightness");
		private static readonly int SaturationID = Shader.PropertyToID("_Saturation");
		private static readonly int AmountID = Shader.PropertyToID("_Amount");
		private static readonly int MixToleranceID = Shader.PropertyToID("_MixTolerance");

		[Header("Colors")]
		[ColorUsage(false)]
		public Color StartColor;

		[ColorUsage(false)]
		public Color FillColor;

		[ColorUsage(false)]
		public Color TintColor;

		[Header("Thresholds")]
		public float FillThreshold = 1f;

		public float BackgroundThreshold = 1f;

		public float EnemyThreshold = 1f;

		public float BloodThreshold = 1f;

		public float AccentThreshold = 1f;

		public float SpecialThreshold = 1f;

		public float PlayerThreshold = 1f;

		[Header("Gradients")]
		public Texture2D PlayerGradient;

		public Texture2D EnemyGradient;

		public Texture2D BloodGradient;

		public Texture2D AccentGradient;

		public Texture2D SpecialGradient;

		public Texture2D BackgroundGradient;

		[Header("Blending")]
		[Range(0, 1)]
		public float Amount = 1;

		[Range(0, 1)]
		public float Contrast = 1;

		[Range(0, 1)]
		public float Saturation = 0.5f;

		[Range(0, 1)]
		public float Brightness = 0.5f;

		[Range(0, 1)]
		public float MixTolerance = 1;

		private static readonly int AccentThresholdID = Shader.PropertyToID("_AccentThreshold");

		private static readonly int SpecialThresholdID = Shader.PropertyToID("_SpecialThreshold");

		private static readonly int BloodThresholdID = Shader.PropertyToID("_BloodThreshold");

		private static readonly int PlayerThresholdID = Shader.PropertyToID("_PlayerThreshold");

		private static readonly int EnemyThresholdID = Shader.PropertyToID("_EnemyThreshold");

		private static readonly int BackgroundThresholdID = Shader.PropertyToID("_BackgroundThreshold");

		private static readonly int BackgroundGradientID = Shader.PropertyToID("_BackgroundGradient");

		private static readonly int EnemyGradientID = Shader.PropertyToID("_EnemyGradient");

		private static readonly int BloodGradientID = Shader.PropertyToID("_BloodGradient");

		private static readonly int AccentGradientID = Shader.PropertyToID("_AccentGradient");

		private static readonly int SpecialGradientID = Shader.PropertyToID("_SpecialGradient");

		private static readonly int PlayerGradientID = Shader.PropertyToID("_PlayerGradient");

		private void Awake()
		{
			// Subscribing to this static event in Awake must be paired with the removal in
			// OnDestroy, or the event keeps calling a destroyed component.
			UI.ColorPaletteTab.ColorPaletteChangedEvent += OnColorPaletteChanged;
		}

		private void OnDestroy()
		{
			UI.ColorPaletteTab.ColorPaletteChangedEvent -= OnColorPaletteChanged;
		}

		protected override void Start()
		{
			base.Start();
			// In the editor the inspector values are kept as set; in a build the current palette
			// is applied once here, because the change event only fires on later changes.
			if (!Application.isEditor)
			{
				OnColorPaletteChanged();
			}
		}

		private void OnColorPaletteChanged()
		{
			// Only FillColor and the six gradients are overwritten, so any inspector edits to them
			// are replaced on the next palette change.
			ColorPaletteData colorPalette = Global.ColorPalette;
			FillColor = colorPalette.FillColor;
			BackgroundGradient = colorPalette.BackgroundGradient;
			EnemyGradient = colorPalette.EnemyGradient;
			BloodGradient = colorPalette.BloodGradient;
			AccentGradient = colorPalette.AccentGradient;
			SpecialGradient = colorPalette.SpecialGradient;
			PlayerGradient = colorPalette.PlayerGradient;
		}

		protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			Material.SetColor(StartColorID, StartColor);
			Material.SetColor(FillColorID, FillColor);
			Material.SetColor(TintColorID, TintColor);
			// Only FillThreshold is scaled, turning the inspector value 1 into 0.01; the other
			// thresholds reach the shader unchanged.
			Material.SetFloat(FillThresholdID, FillThreshold * 0.01f);
			Material.SetFloat(BloodThresholdID, BloodThreshold);
			Material.SetFloat(AccentThresholdID, AccentThreshold);
			Material.SetFloat(SpecialThresholdID, SpecialThreshold);
			Material.SetFloat(PlayerThresholdID, PlayerThreshold);
			Material.SetFloat(EnemyThresholdID, EnemyThreshold);
			Material.SetFloat(BackgroundThresholdID, BackgroundThreshold);
			Material.SetFloat(MixToleranceID, MixTolerance);
			// These three sliders run from 0 to 1 and are shifted into 0.5 to 1.5, so the
			// Saturation and Brightness defaults of 0.5 arrive as 1.0 and the Contrast default of
			// 1 arrives as 1.5.
			Material.SetFloat(ContrastID, Contrast + 0.5f);
			Material.SetFloat(SaturationID, Saturation + 0.5f);
			Material.SetFloat(BrightnessID, Brightness + 0.5f);
			Material.SetFloat(AmountID, Amount);
			Material.SetTexture(BackgroundGradientID, BackgroundGradient);
			Material.SetTexture(EnemyGradientID, EnemyGradient);
			Material.SetTexture(BloodGradientID, BloodGradient);
			Material.SetTexture(AccentGradientID, AccentGradient);
			Material.SetTexture(SpecialGradientID, SpecialGradient);
			Material.SetTexture(PlayerGradientID, PlayerGradient);
			// The single pass of the material is used, with every property set above in place
			// first.
			Graphics.Blit(source, destination, Material, 0);
		}

		protected override string GetShaderName()
		{
			return "Hidden/Colorful/Comic Book";
		}
	}
}
