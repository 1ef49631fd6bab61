/*
 * Asset holding the shader property names and colors used for hit effects, exposed through
 * read-only properties; the field defaults apply until edited.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Hit Color Data")]
public class HitColorData : ScriptableObject
{
	public string BaseColorProperty => baseColorProperty;
	public string EmissionColorProperty => emissionColorProperty;
	public Color DamageColorData => damageColor;
	public Color HitFlashColorData => hitFlashColor;
	public Color WarningFlashColor => warningFlashColor;
	
	[SerializeField] string baseColorProperty = "_Color";
	[SerializeField] string emissionColorProperty = "_EmissionColor";
	[SerializeField] Color damageColor = new Color(0.25f, 0.1f, 0.25f, 1);
    [SerializeField] Color hitFlashColor = new Color(0.3f, 0.25f, 0);
	[SerializeField] Color warningFlashColor = new Color(0.5f, 0.4f, 0);
}
