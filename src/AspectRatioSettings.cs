/*
 * Holds per-aspect-ratio layout values in an editor-created asset and applies the entry that
 * matches the main camera's aspect to a camera, a canvas scaler and three UI transforms. UpdateUI
 * classifies the aspect with AspectRatioX.GetAspectRatio and looks up the entry with
 * GetAspectRatioDatum. It then overwrites only the Y of the gameplay rect and the multiplier, so
 * their X stays as laid out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Aspect ratio settings.
/// </summary>
[CreateAssetMenu (fileName = "Assets/Resources/AspectRatioSettings", menuName = "Twenty48/AspectRatioSettings", order = 1)]
public class AspectRatioSettings : ScriptableObject {
	public List<AspectDatum> AspectRatioData;

	/// <summary>
	/// One row of the table. Entries are matched on aspectRatio, and when two rows share a ratio
	/// the first one wins.
	/// </summary>
	[System.Serializable]
	public struct AspectDatum
	{
		public AspectRatioX.AspectRatio aspectRatio;
		public float cameraSize;
		public float gamePlayPosY;
		public float multiplierPosY;
		public Vector3 pauseBottomButtonPos;
		[Range(0, 1)]
		public float canvasScaleFactor;
	}

	/// <summary>
	/// Update the UI, positions, scale etc based on different device aspect ratio.
	/// </summary>
	/// <param name="camera">Camera.</param>
	/// <param name="canvas">Canvas.</param>
	/// <param name="gamePlayRect">Game play rect.</param>
	public void UpdateUI(Camera camera, Canvas canvas, RectTransform gamePlayRect, RectTransform pauseBottomButton,
	                    Transform multiplier) {
		// Returning early on an empty list means GetAspectRatioDatum never reaches its
		// AspectRatioData[0] fallback with no entries.
		if (AspectRatioData.Count == 0) {
			return;
		}
		
		// The aspect is read from Camera.main, not from the camera parameter. For example,
		// 1080x1920 gives 0.5625, which is classified as Aspect9by16.
		var aspectRatio = AspectRatioX.GetAspectRatio(Camera.main.aspect);

		var data = GetAspectRatioDatum(aspectRatio);

		Debug.Log("Current Aspect Ratio = " + aspectRatio + " , Cam Size : " + data.cameraSize + " , Scaler : " + data.canvasScaleFactor + " , Y Pos : " + data.gamePlayPosY);

		camera.orthographicSize = data.cameraSize;

		Vector3 currentPosition = gamePlayRect.anchoredPosition;
		currentPosition.y = data.gamePlayPosY;
		gamePlayRect.anchoredPosition = currentPosition;

		currentPosition = multiplier.localPosition;
		currentPosition.y = data.multiplierPosY;
		multiplier.localPosition = currentPosition;

		pauseBottomButton.anchoredPosition = data.pauseBottomButtonPos;

		// The canvas must carry a CanvasScaler. A matchWidthOrHeight of 0 matches width and 1
		// matches height.
		var scaler = canvas.gameObject.GetComponent<CanvasScaler>();
		scaler.matchWidthOrHeight = data.canvasScaleFactor;

		Debug.Log("Scaler : " + scaler.matchWidthOrHeight + ", Anchored pos : " + gamePlayRect.anchoredPosition);

    }

	public AspectDatum GetAspectRatioDatum(AspectRatioX.AspectRatio aspectRatio)
	{
		foreach (var datum in AspectRatioData)
		{
			if (datum.aspectRatio == aspectRatio) {
				return datum;
			}
		}
		// With no entry for the ratio, the lookup retries with Aspect9by16. If that is missing
		// too, the recursive call lands here with Aspect9by16 and returns the first entry.
		return aspectRatio == AspectRatioX.AspectRatio.Aspect9by16 ? AspectRatioData[0] : GetAspectRatioDatum(AspectRatioX.AspectRatio.Aspect9by16);
	}
}
