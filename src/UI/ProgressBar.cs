/*
 * Animates an Image's fill amount toward a target ratio over a short lerp in unscaled time. It can
 * also recolour the bar by fill thresholds and hide it through a CanvasGroup when it is nearly
 * full. The component stays disabled while idle; UpdateValue records the start and target fills
 * and re-enables it, so Update runs the lerp until the lerp time has passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ProgressBar : MonoBehaviour
	{
		[SerializeField] private RectTransform emptyBar;
		[SerializeField] private RectTransform fillBar;
		[SerializeField] private Image barImage;
		[SerializeField] private float lerpTimeOverride = -1f;
		[SerializeField] private bool instantUpdate = false;
		[SerializeField] private bool useProgressColors = false;
		[SerializeField] private bool hideWhenFull = false;

		public Color HighColor;
		public Color ModerateColor;
		public Color LowColor;
        
		private float currentTime;
		private float timeBias;
		private float targetFill;
		private float startFill;
		
		private UnityEngine.Animator myAnimator;
		private static readonly int Indicator = UnityEngine.Animator.StringToHash("Indicator");
		
		private CanvasGroup myCanvasGroup;

		private const float LerpTotalTime = 0.25f;
		
		/// <summary>
		/// Any override above -1 replaces the 0.25 s default; for example 0.5 gives timeBias 2, so
		/// the lerp parameter reaches 1 after 0.5 s.
		/// </summary>
		private float LerpTime => !(lerpTimeOverride > -1f) ? LerpTotalTime : lerpTimeOverride;

		private void Awake()
		{
			enabled = false;
			// Computed only once, so a later change to lerpTimeOverride changes when the lerp
			// stops but not its speed.
			timeBias = 1f / LerpTime;
			
			UpdateProgressColor();
			
			myAnimator = GetComponent<UnityEngine.Animator>();
			myAnimator.enabled = false;

			myCanvasGroup = GetComponent<CanvasGroup>();
			HideIfFull();
		}

		public void EnableAnimator(bool enable)
		{
			if (myAnimator == null)
			{
				return;
			}
			myAnimator.enabled = true;
			// The animator is switched on in both cases; the argument only sets the Indicator
			// parameter.
			myAnimator.SetBool(Indicator, enable);
		}

		public void UpdateValue(float ratio, bool immediateFill = false)
		{
			currentTime = 0f;
			
			startFill = barImage.fillAmount;
			targetFill = ratio;

			if (!immediateFill)
			{
				enabled = true;
				return;
			}
			
			barImage.fillAmount = targetFill;
			
			UpdateProgressColor();
		}
		
		private void Update()
		{
			currentTime += Time.unscaledDeltaTime;
			
			// Mathf.Lerp clamps its parameter to 1, so a currentTime past the lerp time already
			// gives targetFill.
			barImage.fillAmount = instantUpdate ? targetFill : Mathf.Lerp(startFill, targetFill, currentTime * timeBias);
			
			UpdateProgressColor();
			
			if (currentTime > LerpTime)
			{
				enabled = false;
				barImage.fillAmount = targetFill;
			}
			
			HideIfFull();
		}

		private void HideIfFull()
		{
			if (hideWhenFull && barImage.fillAmount > .99f)
			{
				myCanvasGroup.alpha = 0f;
				return;
			}

			myCanvasGroup.alpha = 1f;
		}

		public void UpdateProgressColor()
		{
			if (!useProgressColors || barImage == null)
			{
				return;
			}

			// Above 0.5 uses HighColor, above 0.25 ModerateColor, otherwise LowColor; for example
			// a fill of 0.3 gives ModerateColor.
			barImage.color = barImage.fillAmount > .5f ? HighColor : barImage.fillAmount > .25f ? ModerateColor : LowColor;
		}
	}
}
