/*
 * Plays the ending sequence. It starts the theme music if sound is on in the save and fits the
 * panel to the screen. Each left click then advances one step through the end texts and the
 * credits before returning to the main menu.
 */
using UnityEngine;


public class storyControllerEnd : MonoBehaviour
{
	public PlayerData gameSaveData;
	public ProcessDataStorage processDataStorage = new ProcessDataStorage ();
	public SupportFuncs Supporter = new SupportFuncs ();

	
	public GameObject TextEnd;
	public GameObject TextEnd1;
	public GameObject TextCreditsTitle;
	public GameObject TextCredits;
	public GameObject TextCredits2;
	
	public AudioClip musicTheme;
	
	private int showState = 0;


	public GameObject AllPanel;

	void Start ()
	{
		gameSaveData = processDataStorage.Load ();

		if ((SoundManager.instance != null) && (gameSaveData.soundsOn)) {
			SoundManager.instance.PlaySingle (1, musicTheme, 1f);
		}

		Supporter.AdjustUISize (new GameObject[]{AllPanel});	
	}

	void Update ()
	{
		if (Input.GetMouseButtonDown (0)) {
			
			// close old one
			if (showState > 1) {
				TextEnd.SetActive(false);
				TextEnd1.SetActive(false);
			}
			
			// Click 1 shows TextEnd, click 2 adds TextEnd1, click 3 hides both and shows the
			// credits, and click 4 loads MainMenu. Later clicks match no case.
			switch (showState) {
			case 0:
				TextEnd.SetActive(true);
				break;
			case 1:
				TextEnd1.SetActive(true);
				break;
			case 2:
				TextCreditsTitle.SetActive(true);				
                TextCredits.SetActive(true);
                TextCredits2.SetActive(true);                
                break;
			case 3:
				Application.LoadLevel ("MainMenu");
				break;
			}
			showState++;
		}		
	}

}
