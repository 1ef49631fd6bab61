/*
 * Shows one floor guide piece (a straight, half, corner or mirrored corner line) turned to face a
 * direction, with an optional end piece, and fades it in or out. Awake picks a red tint from the
 * current level type and writes it to every fading renderer. Activate chooses the visible piece.
 * UpdateAnimation reuses Awake's tint and changes only its alpha.
 */
using UnityEngine;
using Utility.Attribute;

public class FloorGuide : MonoBehaviour
{
	/// <summary>
	/// The shader property ID is cached so the color writes do not look up the name on each call.
	/// </summary>
	private static readonly int MatColor = Shader.PropertyToID("_TintColor");
	private static readonly Color DungeonColor = new Color(0.7f, 0f, 0f);
	private static readonly Color CaveColor = new Color(0.6f, 0f, 0f);
	private static readonly Color ForestColor = new Color(0.6f, 0f, 0f);
	[SerializeField]
	private GameObject fullLine;
	[SerializeField]
	private GameObject halfLine;
	[SerializeField]
	private GameObject corner;
	[SerializeField]
	private GameObject cornerFlip;
	[SerializeField]
	private GameObject endLine;
	[SerializeField]
	[GetComponent(SearchMode.Children)]
	private MeshRenderer[] meshesToFade;
	private Color startColor;
	public void Deactivate()
	{
		gameObject.SetActive(value: false);
	}
	/// <summary>
	/// All pieces are hidden first so that only the chosen one remains. None or an unknown value
	/// leaves the root active with no piece or end line shown.
	/// </summary>
	public void Activate(ConnectorType connector, Vector3 direction, bool showEndLine = false)
	{
		base.gameObject.SetActive(value: true);
		fullLine.SetActive(value: false);
		halfLine.SetActive(value: false);
		corner.SetActive(value: false);
		cornerFlip.SetActive(value: false);
		endLine.SetActive(value: false);
		GameObject gameObject = connector switch
		{
			ConnectorType.FullLine => fullLine, 
			ConnectorType.HalfLine => halfLine, 
			ConnectorType.Corner => corner, 
			ConnectorType.CornerFlip => cornerFlip, 
			_ => null, 
		};
		if (!(gameObject == null))
		{
			// The piece and the end line get the same rotation, so both point along direction.
			Quaternion quaternion = Quaternion.LookRotation(direction);
			gameObject.transform.rotation = quaternion;
			gameObject.SetActive(value: true);
			if (showEndLine)
			{
				endLine.SetActive(value: true);
				endLine.transform.rotation = quaternion;
			}
		}
	}
	public void UpdateAnimation(float t, bool fadeIn)
	{
		MeshRenderer[] array = meshesToFade;
		foreach (MeshRenderer meshRenderer in array)
		{
			Color color = startColor;
			// Mathf.Lerp clamps t to 0..1. For example, t = 0.25 gives alpha 0.25 when fading in
			// and 0.75 when fading out.
			color.a = (fadeIn ? Mathf.Lerp(0f, 1f, t) : Mathf.Lerp(1f, 0f, t));
			MaterialPropertyBlockHelper.SetMaterialColor(meshRenderer, MatColor, color);
		}
	}

	private void Awake()
	{
		// Without a game session the tint is never set, and startColor keeps its default value.
		if (!ProtectedSingletonBehavior<GameSession>.Exists)
		{
			return;
		}
		Color color = Color.white;
		switch (GameSession.CurrentLevelProgressKey.LevelType)
		{
		case LevelProgressKey.AreaLevelType.Dungeon:
			color = DungeonColor;
			break;
		case LevelProgressKey.AreaLevelType.Cave:
			color = CaveColor;
			break;
		case LevelProgressKey.AreaLevelType.Forest:
			color = ForestColor;
			break;
		}
		startColor = color;
		MeshRenderer[] array = meshesToFade;
		foreach (MeshRenderer meshRenderer in array)
		{
			MaterialPropertyBlockHelper.SetMaterialColor(meshRenderer, MatColor, startColor);
		}
	}

	public enum ConnectorType
	{
		None,
		FullLine,
		HalfLine,
		Corner,
		CornerFlip
	}
}
