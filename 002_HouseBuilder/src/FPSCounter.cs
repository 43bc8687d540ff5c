/*
 * Draws a smoothed frame rate as white text at the top left of the screen through the
 * immediate-mode GUI.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	public bool SetTargetFrameRate = true;

	float deltaTime;

	void Start()
	{
		
	}

	// Update is called once per frame
	void Update () {
		// Moves the average 10% of the way toward each new unscaled frame time, so time-scale
		// changes don't distort the reading.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	void OnGUI ()
	{
		int w = Screen.width, h = Screen.height;

		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		float fps = 1.0f / deltaTime;
		string text = Mathf.RoundToInt(fps).ToString() + " fps";
		GUI.Label(rect, text, style);
	}
} // class FPSCounter
