/*
 * Plays the opening story as a slideshow. After starting the music and fitting the panel, it steps
 * through the texts and images on each left click, or on its own every autoMoveRate seconds. It
 * finally loads the WorldMap scene behind a loading screen.
 */
using UnityEngine;
using UnityEngine.UI;


public class storyControllerStart : MonoBehaviour
{
	public PlayerData gameSaveData;
	public ProcessDataStorage processDataStorage = new ProcessDataStorage ();
	public SupportFuncs Supporter = new SupportFuncs ();
	
	public GameObject Image1;
	public GameObject Image2;
	public GameObject Image3;
	
	public GameObject Text1;
	public GameObject Text2;
	public GameObject Text3;
	
	public GameObject LoadScreen;	

	
	public AudioClip musicTheme;
	
	private int showState = 0;
	private float nextMove = 0;
	private float autoMoveRate = 3;
	
	public Text LoadingScreenText;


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
			MoveState ();
			// Resetting the timer after a click gives the next slide a full autoMoveRate delay
			// before it advances on its own.
			nextMove = 0;
		}
		
		nextMove += Time.deltaTime;
		if (nextMove > autoMoveRate) {

			nextMove = 0;
			MoveState();
		}		
	}
	
	private void MoveState ()
	{
		
		// Cases 1 and 3 hide the previous text and reveal the next image. Once step 5 has run,
		// showState is past every case and further calls do nothing.
		switch (showState) {
		case 0:
			Text1.SetActive (true);
			break;
		case 1:
			Text1.SetActive (false);
			Image2.SetActive (true);
			break;
		case 2:
			Text2.SetActive (true);
			break;
		case 3:
			Text2.SetActive (false);
			Image3.SetActive (true);
			break;
		case 4:
			Text3.SetActive (true);
			break;
		case 5:
			LoadScreen.SetActive (true);	
			Application.LoadLevelAsync ("WorldMap");	
			StartCoroutine (Supporter.LoadLevelAsync(LoadingScreenText));
			
			break;
		}
		showState++;
	}
	
}
