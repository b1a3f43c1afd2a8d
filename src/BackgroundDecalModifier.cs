/*
 * Applies the theme's background decal to every listed sprite renderer and UI image when a theme
 * is set, and hides them when the theme has no decal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundDecalModifier : MonoBehaviour 
{
	public List<SpriteRenderer> SpriteRenderers;
	public List<Image> Images;

	private void Start()
	{
		// The current theme is not applied here, so decals change only on the next OnThemeSet.
		Global.instance.themes.OnThemeSet += OnThemeSet;
	}

	private void OnDestroy()
	{
		Global.instance.themes.OnThemeSet -= OnThemeSet;
	}

	public void OnThemeSet(Theme theme)
	{
		foreach (var sr in SpriteRenderers)
		{
			sr.sprite = theme.BackgroundDecal;
			sr.gameObject.SetActive(theme.BackgroundDecal != null);
		}
		foreach (var img in Images)
		{
			img.sprite = theme.BackgroundDecal;
			img.gameObject.SetActive(theme.BackgroundDecal != null);
		}
	}
}
