/*
 * Applies a set of object states together. Activating sets each object to its listed state and
 * deactivating sets the opposite, so one toggle can show some objects while hiding others.
 */
using System;
using UnityEngine;

[Serializable]
public class GameObjectToggle
{
	[SerializeField]
	private GameObjectToggleData[] toggles;
	public void Toggle(bool activate)
	{
		GameObjectToggleData[] array = toggles;
		foreach (GameObjectToggleData gameObjectToggleData in array)
		{
			if (activate)
			{
				gameObjectToggleData.GameObject.SetActive(gameObjectToggleData.ActiveState);
			}
			else
			{
				gameObjectToggleData.GameObject.SetActive(!gameObjectToggleData.ActiveState);
			}
		}
	}

	[Serializable]
	private class GameObjectToggleData
	{
		public GameObject GameObject;
		public bool ActiveState;
	}
}
