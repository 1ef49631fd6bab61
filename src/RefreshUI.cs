/*
 * On Start, turns each ContentSizeFitter under this object off and on and forces a canvas update
 * after each one, so its layout size is recalculated.
 */
using UnityEngine;
using UnityEngine.UI;

public class RefreshUI : MonoBehaviour
{
	private void Start()
	{
		ContentSizeFitter[] components = gameObject.GetComponentsInChildren<ContentSizeFitter>();
		for (int i = 0; i < components.Length; i++)
		{
			ContentSizeFitter contentSizeFitter = components[i];
			contentSizeFitter.enabled = false;
			contentSizeFitter.enabled = true;
			Canvas.ForceUpdateCanvases();
		}
	}
}
