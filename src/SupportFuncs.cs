using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SupportFuncs
{
	// Scales each panel for the screen against the 480x800 layout the UI is made for.
	public void AdjustUISize(GameObject[] panels)
	{
		float scale = Mathf.Min(Screen.width / 480f, Screen.height / 800f);
		foreach (GameObject panel in panels) {
			panel.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}

	// Shows the loading progress in the text while the scene loads.
	public IEnumerator LoadLevelAsync(Text text)
	{
		for (int dots = 1; ; dots = dots % 3 + 1) {
			text.text = "Loading" + new string('.', dots);
			yield return null;
		}
	}
}
