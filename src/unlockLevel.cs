/*
 * Opens the level unlock panel when this object is clicked and no other map menu is open, sharing
 * MapController's isMenuOn flag with the level info panel.
 */
using UnityEngine;

public class unlockLevel : MonoBehaviour
{
	
	public GameObject UILevelUnlockMenu;

	void Start ()
	{
	}


	void Update ()
	{
		// The Menu key closes the panel even when it is not showing, and this still clears
		// isMenuOn.
		if (((UILevelUnlockMenu.activeSelf) && Input.GetKeyDown(KeyCode.Escape)) || Input.GetKeyDown (KeyCode.Menu)) {
			CloseLevelUnlockMenu (true);
		}		
		
	}

	void OnMouseOver ()
	{
		if (Input.GetMouseButtonDown (0)) {
			if (MapController.mapController.isMenuOn) {
				return;
			}		

			UILevelUnlockMenu.SetActive(true);
			
			MapController.mapController.isMenuOn = true;
			MapController.mapController.stopEscPropagation = true;

		}
	}

	public void CloseLevelUnlockMenu(bool stopEscPropagation)
	{
		
		UILevelUnlockMenu.SetActive(false);
		
		MapController.mapController.isMenuOn = false;
		MapController.mapController.stopEscPropagation = stopEscPropagation;
		
	}	
	

}
