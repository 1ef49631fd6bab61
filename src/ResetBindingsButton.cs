/*
 * Button handler that resets the input bindings through InputMapper.
 */
using UnityEngine;

public class ResetBindingsButton : MonoBehaviour
{
	public void ButtonClicked()
	{
		InputMapper.ResetBindings();
	}
}
