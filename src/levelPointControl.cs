/*
 * Marks one selectable level on the world map. A click passes only when no UI element is under the
 * pointer and no menu is open; it then hides the level info panel, moves jumperIcon onto this
 * point and saves levelNumber as the current level, which iconControl later reads.
 */
using UnityEngine;
using UnityEngine.EventSystems; 

public class levelPointControl : MonoBehaviour
{
	
	public int levelNumber;
	
	public GameObject jumperIcon;
	
	public PlayerData gameSaveData;
	public ProcessDataStorage processDataStorage = new ProcessDataStorage ();


	private GameObject UILevelInfoMenu;

	void Awake ()
	{
		gameSaveData = processDataStorage.Load ();
		jumperIcon = GameObject.Find("jumperIcon");
	}




	void Start ()
	{
	}


	void Update ()
	{
		
	}


	void OnMouseOver ()
	{
		if (Input.GetMouseButtonDown (0)) {
			if (EventSystem.current.IsPointerOverGameObject ()) {
				return;
			}
			if (MapController.mapController.isMenuOn) {
				return;
			}

			UILevelInfoMenu = GameObject.Find ("UILevelInfoMenu");
			if (UILevelInfoMenu != null) {
				UILevelInfoMenu.SetActive (false);
			}
			// Availability is checked against the data loaded in Awake. The save is reloaded just
			// before currentLevel is changed and written back.
			Level lev = (Level)gameSaveData.levels [levelNumber];
			if (lev.available) {
				gameSaveData = processDataStorage.Load ();
				jumperIcon.transform.position = new Vector3 (gameObject.transform.position.x,
	                                              gameObject.transform.position.y, -1.3f);
				gameSaveData.currentLevel = levelNumber; 
				processDataStorage.Save (gameSaveData);
			}
		}
	}
	
	
}
