/*
 * Shows a level's details panel when this object is clicked on the world map, and starts that
 * level from the panel. A click reloads the save, takes the level at the saved current-level
 * index, fills the name, time and bomb texts, and raises MapController's shared isMenuOn flag so
 * other map clicks are ignored. Escape or the Menu key lowers the flag again. LoadLevel relies on
 * currentLevel having been set by such a click.
 */
using UnityEngine;
using UnityEngine.UI;


public class iconControl : MonoBehaviour
{
	public PlayerData gameSaveData;
	public ProcessDataStorage processDataStorage = new ProcessDataStorage ();
	public SupportFuncs Supporter = new SupportFuncs ();
	private Level currentLevel;

	public GameObject UILevelInfoMenu;
    public Text UITextLevelName;
    public Text UITextLevelRecordTime;
    public Text UITextLevelRecordBombs;
	public GameObject UILoadingScreen;
	public Text LoadingScreenText;

	private float bestTime;

	void Start ()
	{
		gameSaveData = processDataStorage.Load ();
	}

	void Update ()
	{
		if (((UILevelInfoMenu.activeSelf) && Input.GetKeyDown (KeyCode.Escape)) || Input.GetKeyDown (KeyCode.Menu)) {
			CloseLevelInfoMenu(true);
		}
	}


	void OnMouseOver ()
	{
		if (MapController.mapController.isMenuOn) {
			return;
		}
		if (Input.GetMouseButtonDown (0)) {
			gameSaveData = processDataStorage.Load ();
			currentLevel = (Level)gameSaveData.levels [gameSaveData.currentLevel];

			// The name joins world and level, e.g. world 1, level 3 gives "Level 1 - 3".
			UITextLevelName.text = "Level " + gameSaveData.currentWorld 
				+ " - " + (gameSaveData.currentLevel);

			// The best time is floored and then capped for display, e.g. 123.7 becomes 99 and 12.9
			// becomes 12.
			bestTime = Mathf.Floor (currentLevel.bestTime);
			if (bestTime > 99f) {
				bestTime = 99f;
			}
	
            UITextLevelRecordTime.text = "Time: " + currentLevel.challengeTime + " | Best: " + bestTime;
            UITextLevelRecordBombs.text = "Bombs: " + currentLevel.challengeBombs + " | Best: " + currentLevel.bestBombs;
			UILevelInfoMenu.SetActive (true);

			MapController.mapController.isMenuOn = true;
			MapController.mapController.stopEscPropagation = true;

		}
	}

	public void LoadLevel ()
	{
		// Nothing starts for a level that is unavailable or locked, or for a completed one whose
		// levelType is 3.
		if ((!(currentLevel.available)) 
			|| ((currentLevel.completed) && (currentLevel.levelType == 3)) 
			|| (currentLevel.locked)
			) {
			return;
		}
		UILoadingScreen.SetActive (true);
		Application.LoadLevelAsync ("Main");
		StartCoroutine (Supporter.LoadLevelAsync (LoadingScreenText));
	}


	public void CloseLevelInfoMenu (bool stopEscPropagation)
	{
		UILevelInfoMenu.SetActive (false);

		MapController.mapController.isMenuOn = false;
		MapController.mapController.stopEscPropagation = stopEscPropagation;

	}
}
