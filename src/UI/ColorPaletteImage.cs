/*
 * Tints a UI image with the active palette's color for one palette slot, scaled by an intensity
 * factor. It recolors once at start and again on every palette change event. When a progress bar
 * is assigned, the same color becomes the bar's high color.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility.Attribute;

namespace UI
{
	public class ColorPaletteImage : MonoBehaviour
	{
    	[GetComponent(SearchMode.Self)] public Image MyImage;
    	public ProgressBar ProgressBar;
    	public float ColorIntensity = 1f;
    	public ColorPaletteData.ColorPaletteType MyColorPaletteType;
    	
    	
    	private void Awake()
    	{
    		ColorPaletteTab.ColorPaletteChangedEvent += UpdateColor;
    	}
    	private void OnDestroy()
    	{
    		ColorPaletteTab.ColorPaletteChangedEvent -= UpdateColor;
    	}
    	
    	
    	private void Start()
    	{
    		UpdateColor();
    	}
    	private void UpdateColor()
    	{
    		Color imageColor = ColorPaletteData.GetUIColor(MyColorPaletteType);
    		// Multiplying a Color by a float scales alpha too, so the image's own alpha is
    		// restored on the next line; e.g. intensity 0.5 halves RGB while alpha stays put.
    		imageColor *= ColorIntensity;
    		imageColor.a = MyImage.color.a;
    			
    		MyImage.color = imageColor;

    		if (ProgressBar)
    		{
    			ProgressBar.HighColor = imageColor;
    			ProgressBar.UpdateProgressColor();
    		}
    	}
    }
}
