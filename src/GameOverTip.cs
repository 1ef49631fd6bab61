/*
 * Shows a tip on the game over screen and fades and slides it in after a short delay.
 */
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameOverTip : MonoBehaviour
{
	private const float FadeDelay = 0.5f;
	private const float FadeTime = 1f;
	public TextMeshProUGUI TipText;
	public CanvasGroup CanvasGroup;
	private TextData[] loadingTips;
	private float timer;
	private bool readyToFade;
	private Vector3 startPos;
	private Vector3 animStartPos;
	private void Awake()
	{
		if (loadingTips == null)
		{
			loadingTips = Resources.LoadAll<TextData>("LoadingTips");
		}
		CanvasGroup.alpha = 0f;
		startPos = base.transform.localPosition;
		animStartPos = startPos;
		animStartPos.x -= 20f;
	}
	private void OnEnable()
	{
		string text = null;
		TextData[] array = loadingTips;
		foreach (TextData textData in array)
		{
			// Each tip with a preference key is shown once, in list order, and its key is marked
			// when picked. Once all keyed tips have been seen, a random tip is used.
			if (!string.IsNullOrEmpty(textData.PlayerPrefKey) && !PlayerPrefs.HasKey(textData.PlayerPrefKey))
			{
				text = textData.Text;
				PlayerPrefs.SetInt(textData.PlayerPrefKey, 1);
				break;
			}
		}
		if (text == null)
		{
			text = loadingTips[Random.Range(0, loadingTips.Length)].Text;
		}
		TipText.text = (text ?? "");
	}
	private void Update()
	{
		timer += Time.deltaTime;
		if (!readyToFade)
		{
			// After 0.5 s the timer restarts and drives a 1 s fade from transparent and a slide in
			// from 20 units to the left. Lerp clamps once the timer passes 1 s.
			if (timer > 0.5f)
			{
				readyToFade = true;
				timer = 0f;
			}
			return;
		}
		float t = timer / 1f;
		CanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
		CanvasGroup.transform.localPosition = Vector3.Lerp(animStartPos, startPos, t);
	}
}
