/*
 * Shows frames per second while the showfps preference is above zero, counting frames over 0.25 s
 * windows.
 */
using TMPro;
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI counterText;
	private const float FpsMeasurePeriod = 0.25f;
	private float fpsNextPeriod;
	private float fpsAccumulator;
	private bool wasActive;
	private void Update()
	{
		bool flag = PlayerPrefs.HasKey("showfps") && PlayerPrefs.GetInt("showfps") > 0;
		// Restarting the window each time the counter is switched on keeps the first reading from
		// spanning the time it was hidden.
		if (flag && !wasActive)
		{
			SetFpsNextPeriod();
		}
		counterText.gameObject.SetActive(flag);
		wasActive = counterText.gameObject.activeInHierarchy;
		fpsAccumulator++;
		if (fpsAccumulator > 99999f)
		{
			fpsAccumulator = 99999f;
		}
		if (counterText.gameObject.activeInHierarchy && !(Time.realtimeSinceStartup < fpsNextPeriod))
		{
			// Example: 15 frames in one window gives 15 / 0.25 = 60. Below 50 the text turns
			// yellow.
			int num = (int)(fpsAccumulator / 0.25f);
			fpsAccumulator = 0f;
			fpsNextPeriod += 0.25f;
			counterText.text = $"{num}";
			counterText.color = ((num < 50) ? Color.yellow : Color.white);
		}
	}
	private void SetFpsNextPeriod()
	{
		fpsNextPeriod = Time.realtimeSinceStartup + 0.25f;
	}
}
