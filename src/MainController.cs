/*
 * Runs one playable level of a bomb-and-jumper game and is reachable through the static
 * mainController field. Awake loads saved progress, picks the current Level record, sets the bomb
 * counts, loads the level scene additively and chooses background materials. Start sets HP,
 * tutorial panels, camera size and UI layout. Each frame, Update handles pause input, turns clicks
 * into blasts that push nearby Rigidbody2D bodies, makes the camera follow the jumper, and moves
 * gameState from 1 to 3 and then to 5 on a fall, death or running out of bombs. State 5 leads to
 * CompleteLevel on bonus levels (levelType 3) and to GameOver on other levels. CompleteLevel
 * awards stars and SaveLocal writes records and unlocks.
 */
using UnityEngine;
using UnityEngine.UI;



public class MainController : MonoBehaviour {

    // bomb settings
    public static MainController mainController;

    /// <summary>
    /// Impulse scale passed to AddExplosionForce; Start overwrites it with 26 when the level uses
    /// power bombs.
    /// </summary>
    public float force; //how powerful the explosion is
    public float radius;
    public float uplift; //like pulling body up
    /// <summary>
    /// Copied into bombTimer after each blast; clicks are ignored until Update has counted
    /// bombTimer back down to zero.
    /// </summary>
    private float bombTimerCooldown = 0.4f; //time between allowed bombs
	
	public GameObject explosionAnimation;
	public GameObject bombTimerAnimation;

	float bombTimer;
	Vector3 worldPoint;

	//level stage state
	bool stageCompleted;

	GameObject bombTimerInstance;

	/// <summary>
	/// Last camera Y set by CameraControl; Update fails the level once the jumper drops 7.3 units
	/// below it.
	/// </summary>
	private float minCameraCoordY = 5f;
	public GameObject jumper;

	//timer variables
	float timer;
	public Text timerText;

	//level number
	public Text levelNumberText;
	
	//borders for jumper
	public float borderLeft = -119f;
	/// <summary>
	/// RestrictByBorders clamps the jumper's x to this range and cancels velocity pushing outward.
	/// </summary>
	public float borderRight = 119f;
	Vector3 scrollVector;
    Vector3 newPos;
    bool EditorMode;

    public GameObject UIGameMenu = null;
	public GameObject UILevelEndMenu = null;
	public GameObject UILevelFailMenu = null;
	public GameObject UIBonusLevelEndMenu = null;
	public GameObject UITutorial = null;
	public Text UIBombCountText;
	public Text UIResultTime;
	public Text UIResultBombs;
	public Text UIResultCoinsCollected;
	public GameObject UIBombsInfinity;
	public GameObject UILevelRestartButton;
	GameObject interactable;
	GameObject interactable2;
	/// <summary>
	/// Zero means unlimited bombs: the infinity icon is shown and the out-of-bombs failure check is
	/// skipped.
	/// </summary>
	int bombsMax;
	int bombsCurrent;
	Level currentLevel;
	/// <summary>
	/// Counts down each frame on bonus levels only; when it reaches zero the bonus level completes.
	/// </summary>
	float timeLimit;
	/// <summary>
	/// Shown divided by gameSaveData.obfCoins, but added undivided to gameSaveData.coins in
	/// SaveLocal.
	/// </summary>
	public float coinsCollected;
	/// <summary>
	/// Lower bound above which the camera follows the jumper; SetCamera may raise it on narrow
	/// screens.
	/// </summary>
	public float initialCameraY = 5.3f;

	public GameObject background1;
	public GameObject background2;
	public GameObject background3;
	public GameObject background4;
	/// <summary>
	/// Delay in seconds between state 3 (falling or dead) and state 5, which ends the level.
	/// </summary>
	float timerToGameOver = 1.5f;

	int maxHP;
	int currentHP;
	/// <summary>
	/// Set to 3 seconds by ProcessDamage; while positive, further damage is ignored and the sprite
	/// flickers.
	/// </summary>
	float blinkTimer;
	float blinkRate = 0.1f;
	float nextBlink;
	bool helpOn;
	public Sprite heartFull;
	public Sprite heartHalf;
	public Sprite heartEmpty;
	public Sprite[] jumperSprites;
	public Sprite jumperDamaged;
	public AudioClip sfxDamage1;
	public AudioClip sfxDamage2;
	public AudioClip[] musicTracks;

	/// <summary>
	/// StartGame sets 1, ProcessPause toggles between 1 and 2, a fall or death sets 3, Update turns
	/// 3 into 5 after timerToGameOver, and CompleteLevel sets 0.
	/// </summary>
	int gameState; // 0 - stop; 1 - run; 2 - pause; 3- game over; 4 - level complete; 5 - game over with pause; 
	bool playStarted;
	public ProcessDataStorage processDataStorage = new ProcessDataStorage();
	public PlayerData gameSaveData;

	public Material[] materials1world;
	public Material[] materials2world;
	public Material[] materials3world;
	SpriteRenderer jumperRenderer;

	public Image UIBombImage;
	public Sprite powerBombSprite;
	float blinkRateBombs = 0.3f;
	float nextBlinkBombs;

	public GameObject bombsCounter;

	public Button RestartButton;

	public GameObject[] Panels;
	public GameObject CornerPanel;

	/// <summary>
	/// FinishLevel moves to the next world once the level index passes this value.
	/// </summary>
	int worldLevels = 41;
	public SupportFuncs Supporter = new SupportFuncs();

    // Use this for initialization
    private void Awake()
    {
		bool isWebMode = true;
		if (Application.isWebPlayer) {
			isWebMode = false;
		}
        
		//Singleton pattern
	
		if (mainController == null) {
			// The first instance becomes the shared one; a duplicate calls Destroy, which in Unity
			// takes effect only at the end of the frame, so the rest of Awake still runs for it.
			mainController = this;
		} else if (mainController != this) {
			Destroy (gameObject);
		}

		// The level record is found by indexing the saved level list with currentLevel.
		gameSaveData = processDataStorage.Load();
		currentLevel = (Level)gameSaveData.levels[gameSaveData.currentLevel];
		// For example, 3 base bombs plus 2 additional gives bombsMax 5.
		bombsMax = currentLevel.bombs + currentLevel.additionalBombs;
		bombsCurrent = bombsMax;

		// World 2, level 7 shows "Level 2-7".
		levelNumberText.text = "Level " + gameSaveData.currentWorld + "-" + gameSaveData.currentLevel;

		if (bombsMax == 0) {
			UIBombCountText.text = string.Empty;
			UIBombsInfinity.SetActive(true);
		} else {
			// Update rewrites this each frame as used/max, so 5/5 here becomes 0/5 on the first
			// running frame.
			UIBombCountText.text = bombsCurrent + "/" + bombsMax;
		}

        //if powerbomb - other image
        
		if (currentLevel.powerBombs)
		{
            UIBombImage.sprite = powerBombSprite;
		}
		

        //start the level
        
	    StartLevel();


        //select background images and materials
        
		if (gameSaveData.currentWorld == 1)
		{
			// locationType values 1 to 3 pick the material indices for the four background layers;
			// any other value leaves the scene's materials as they are.
			switch (currentLevel.locationType)
			{
			case 1:
				background1.GetComponent<Renderer>().sharedMaterial = materials1world[0];
				background2.GetComponent<Renderer>().sharedMaterial = materials1world[2];
				background3.GetComponent<Renderer>().sharedMaterial = materials1world[8];
				background4.GetComponent<Renderer>().sharedMaterial = materials1world[11];
				break;
			case 2:
				background1.GetComponent<Renderer>().sharedMaterial = materials1world[1];
				background2.GetComponent<Renderer>().sharedMaterial = materials1world[4];
				background3.GetComponent<Renderer>().sharedMaterial = materials1world[10];
				background4.GetComponent<Renderer>().sharedMaterial = materials1world[13];
				break;
			case 3:
				background1.GetComponent<Renderer>().sharedMaterial = materials1world[0];
				background2.GetComponent<Renderer>().sharedMaterial = materials1world[2];
				background3.GetComponent<Renderer>().sharedMaterial = materials1world[8];
				background4.GetComponent<Renderer>().sharedMaterial = materials1world[11];
				break;
			}

			// In world 1, every fifth level overrides the switch above; for example level 10 uses
			// materials 0, 3, 9 and 12.
			if (gameSaveData.currentLevel % 5 == 0)
			{
				background1.GetComponent<Renderer>().sharedMaterial = materials1world[0];
				background2.GetComponent<Renderer>().sharedMaterial = materials1world[3];
				background3.GetComponent<Renderer>().sharedMaterial = materials1world[9];
				background4.GetComponent<Renderer>().sharedMaterial = materials1world[12];
			}
		}

		if (gameSaveData.currentWorld == 2)
		{
			switch (currentLevel.locationType)
			{
			case 1:
				background1.GetComponent<Renderer>().sharedMaterial = materials2world[0];
				background2.GetComponent<Renderer>().sharedMaterial = materials2world[3];
				background3.GetComponent<Renderer>().sharedMaterial = materials2world[6];
				background4.GetComponent<Renderer>().sharedMaterial = materials2world[9];
				break;
			case 2:
				background1.GetComponent<Renderer>().sharedMaterial = materials2world[1];
				background2.GetComponent<Renderer>().sharedMaterial = materials2world[4];
				background3.GetComponent<Renderer>().sharedMaterial = materials2world[7];
				background4.GetComponent<Renderer>().sharedMaterial = materials2world[10];
				break;
			case 3:
				background1.GetComponent<Renderer>().sharedMaterial = materials2world[2];
				background2.GetComponent<Renderer>().sharedMaterial = materials2world[5];
				background3.GetComponent<Renderer>().sharedMaterial = materials2world[8];
				background4.GetComponent<Renderer>().sharedMaterial = materials2world[11];
				break;
			}
		}

		if (gameSaveData.currentWorld == 3)
		{
			switch (currentLevel.locationType)
			{
			case 1:
				background1.GetComponent<Renderer>().sharedMaterial = materials3world[0];
				background2.GetComponent<Renderer>().sharedMaterial = materials3world[3];
				background3.GetComponent<Renderer>().sharedMaterial = materials3world[6];
				background4.GetComponent<Renderer>().sharedMaterial = materials3world[9];
				break;
			case 2:
				background1.GetComponent<Renderer>().sharedMaterial = materials3world[1];
				background2.GetComponent<Renderer>().sharedMaterial = materials3world[4];
				background3.GetComponent<Renderer>().sharedMaterial = materials3world[7];
				background4.GetComponent<Renderer>().sharedMaterial = materials3world[10];
				break;
			case 3:
				background1.GetComponent<Renderer>().sharedMaterial = materials3world[2];
				background2.GetComponent<Renderer>().sharedMaterial = materials3world[5];
				background3.GetComponent<Renderer>().sharedMaterial = materials3world[8];
				background4.GetComponent<Renderer>().sharedMaterial = materials3world[11];
				break;
			}
		}

        //set the jumper position
		jumper.transform.Translate(new Vector3(currentLevel.start_x, currentLevel.start_y, 0f)); //put jumper on its place
	}

	// Use this for initialization
	void Start () {
        //make camera setting
        CameraControl(); // scroll the camera

        // Shows the starting countdown; for example 75.3 gives "1:15:3". Seconds are not
        // zero-padded, so 65 shows "1:5:0".
        timeLimit = currentLevel.timeLimit;
		if (timeLimit > 0)
		{
			float minutes = Mathf.FloorToInt(timeLimit / 60F);
			float seconds = Mathf.FloorToInt(timeLimit % 60F);
			// The third field holds tenths of a second.
			float milliseconds = Mathf.FloorToInt((timeLimit * 10F) % 10F);
			timerText.text = minutes + ":" + seconds + ":" + milliseconds;
		}

        //HP
		maxHP = gameSaveData.healthPoints + currentLevel.additionalHP;
		if (gameSaveData.permanentHP)
		{
			maxHP += 1;
		}
		currentHP = maxHP;

		if (currentLevel.powerBombs) {
			force = 26f;
		}

		UpdateHP();

        //helppanel
        UITutorial.SetActive(false);

		// World 1 shows a tutorial on levels 1, 6, 8 and 12 only until they are completed, and on
		// level 5 every time. Each case keeps one panel and hides the rest. helpOn blocks bombs
		// until closeHelp runs. GameObject.Find only finds active objects, so these panels must be
		// active in the scene.
		if (gameSaveData.currentWorld == 1) {
			if (gameSaveData.currentLevel == 1 && !currentLevel.completed)
			{
				helpOn = true;
				UITutorial.SetActive(true);
				GameObject.Find("PanelBombsLimit").SetActive(false);
				GameObject.Find("PanelBonusLevel").SetActive(false);
				GameObject.Find("PanelHostilePlatforms").SetActive(false);
				GameObject.Find("PanelEnemies").SetActive(false);
			}
			if (gameSaveData.currentLevel == 5)
			{
				helpOn = true;
				UITutorial.SetActive(true);
				GameObject.Find("PanelFirstHelp").SetActive(false);
				GameObject.Find("PanelBombsLimit").SetActive(false);
				GameObject.Find("PanelHostilePlatforms").SetActive(false);
				GameObject.Find("PanelEnemies").SetActive(false);
			}
			if (gameSaveData.currentLevel == 6 && !currentLevel.completed)
			{
				helpOn = true;
				UITutorial.SetActive(true);
				GameObject.Find("PanelFirstHelp").SetActive(false);
				GameObject.Find("PanelBonusLevel").SetActive(false);
				GameObject.Find("PanelHostilePlatforms").SetActive(false);
				GameObject.Find("PanelEnemies").SetActive(false);
			}
			if (gameSaveData.currentLevel == 8 && !currentLevel.completed)
			{
				helpOn = true;
				UITutorial.SetActive(true);
				GameObject.Find("PanelFirstHelp").SetActive(false);
				GameObject.Find("PanelBombsLimit").SetActive(false);
				GameObject.Find("PanelBonusLevel").SetActive(false);
				GameObject.Find("PanelEnemies").SetActive(false);
			}
			if (gameSaveData.currentLevel == 12 && !currentLevel.completed)
			{
				helpOn = true;
				UITutorial.SetActive(true);
				GameObject.Find("PanelFirstHelp").SetActive(false);
				GameObject.Find("PanelBombsLimit").SetActive(false);
				GameObject.Find("PanelBonusLevel").SetActive(false);
				GameObject.Find("PanelHostilePlatforms").SetActive(false);
			}
        }

        jumperRenderer = jumper.GetComponent<SpriteRenderer>();

		//blocked restart button
		if (currentLevel.levelType == 3) {
			// Bonus levels cannot be restarted.
			RestartButton.interactable = false;
		}

		//level complete choice

		if (currentLevel.levelType == 3) { //bonus level

			// A bonus level is marked completed and unavailable, and the saved index is moved to a
			// neighbour as soon as it starts, so the save already treats it as used. The index
			// moves back one when the next level has levelType 2, and forward one otherwise.
			currentLevel.available = false;
			currentLevel.completed = true;
			Level trackLevel = (Level)gameSaveData.levels[gameSaveData.currentLevel+1];
			if (trackLevel.levelType == 2) {
				gameSaveData.currentLevel--;
			}else {
				gameSaveData.currentLevel++;
			}
			processDataStorage.Save(gameSaveData);
			gameSaveData = processDataStorage.Load();
		}

        //scale UI for web
        //recalculate positions

        SetCamera();

        // Needs at least ten entries in Panels; indices 0 to 9 are passed.
        Supporter.AdjustUISize(new GameObject[] {
            Panels[0], Panels[1], Panels[2], Panels[3],
            Panels[4], Panels[5], Panels[6], Panels[7],
            Panels[8], Panels[9]
        });

		// For example, a 400-pixel-wide screen gives diff 80 and pow 8, which moves the corner
		// panel by (18.4, 8). Screens wider than 480 move it the other way.
		float diff = 480.0f - Screen.width;
		float pow = diff / 10;

        CornerPanel.transform.position = CornerPanel.transform.position + new Vector3(pow * 2.3f, pow, 0f);
	}

	/// <summary>
	/// Walks the hearts named heart1 to heart7, shows the first maxHP of them, and switches to the
	/// empty sprite each heart whose number is above currentHP. For example, maxHP 5 and currentHP
	/// 3 leave hearts 4 and 5 empty.
	/// </summary>
	void UpdateHP()
	{
		for(int i = 1; i <= 7; i++)
		{
			GameObject heart = GameObject.Find("heart"+i);
			if (heart != null) 
			{
				if(i <= maxHP)
				{
					
					heart.SetActive(true);
				}
				else
				{
					heart.SetActive(false);
				}
			}

			if(currentHP < maxHP && maxHP >= i && currentHP < i)
			{
				heart.GetComponent<SpriteRenderer>().sprite = heartEmpty;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		
		// Whenever the level is not running, the bomb counter is forced visible again so its
		// blinking cannot leave it hidden.
		if (gameState != 1) {
			bombsCounter.SetActive(true);
		}
		// Escape or Pause toggles pause in every state except 0. The return skips the rest of the
		// frame even when ProcessPause leaves the state unchanged, as it does in states 3 and 5.
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Pause)) //pause
		{
			if (gameState != 0) { 
				ProcessPause();
				return;
			}
		}
        

		// A bonus level sets state 1 first so that CompleteLevel's guard passes. A regular level
		// calls GameOver, which keeps state 5, so this branch runs again on each frame while the
		// fail menu is shown.
		if (gameState == 5) {
			if (currentLevel.levelType == 3) { //bonus level
				gameState = 1;
	            CompleteLevel();
			}else { // regular level
            	GameOver();
			}
            return;
        }
			
		//When run
		if ((gameState == 0) || (gameState == 2)) { return;}
		
        // The cooldown uses Time.deltaTime, so it freezes while timeScale is 0.
        if (bombTimer > 0) { bombTimer -= Time.deltaTime; }

			//Bomb explosion
			if (Input.GetMouseButtonDown (0) && bombTimer <= 0)  
			{
				// A blast needs either remaining bombs or unlimited bombs. The tutorial blocks it
				// without starting the cooldown.
				if (bombsCurrent > 0 || bombsMax == 0) {
					if (helpOn) {return;}
					
					worldPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					// Z is reset to 0 because ScreenToWorldPoint returns the camera's depth.
					worldPoint.Set (worldPoint.x, worldPoint.y, 0f);
					Instantiate (explosionAnimation, worldPoint, Quaternion.identity);
	
					bombTimer = bombTimerCooldown;
	
					bombTimerInstance = Instantiate (bombTimerAnimation, worldPoint, Quaternion.identity) as GameObject;
	
					// Each collider in the radius that has a Rigidbody2D gets pushed, so a body
					// with several colliders is pushed once per collider.
					Collider2D[] cols = Physics2D.OverlapCircleAll (worldPoint, radius);
	
					foreach (Collider2D c in cols) {
						if (c.GetComponent<Rigidbody2D> () == null) {
							continue;
						}
	
						AddExplosionForce (c.GetComponent<Rigidbody2D> (), force, worldPoint, radius, uplift);
					}
	
					// The first blast starts the level timer.
					if (!playStarted) {
						playStarted = true;
					}
	
					// Bonus levels never consume bombs.
					if (bombsCurrent > 0 && currentLevel.levelType != 3) {
						bombsCurrent--;
					}
				}
			}

		// Returns how far the camera moved this frame, which drives the parallax below.
		scrollVector = CameraControl (); //scroll the camera


		// While the camera follows, the jumper's Y equals the camera's Y, so this only triggers
		// after the camera has stopped, for example below initialCameraY. If the camera last
		// stopped at 5.4, the jumper fails below -1.9.
		if (jumper.transform.position.y < (minCameraCoordY - 7.3f) && gameState == 1) { //below min point
			gameState = 3;
        }

		if (gameState == 3 && timerToGameOver > 0)
		{
			timerToGameOver -= Time.deltaTime;
		}

		if (gameState == 3 && timerToGameOver <= 0) {
			gameState = 5;
		}

		// With bombs spent, the level fails only once the jumper's velocity is exactly zero.
		if (bombsMax > 0 && bombsCurrent <= 0 && gameState == 1) {
			if (jumper.GetComponent<Rigidbody2D>().velocity.magnitude == 0.0f) {
				gameState = 5;
			}
		}


		//parallax
		background1.transform.Translate(0, scrollVector.y * 0.75f, 0);
		// With a camera rise of 2, background1 moves 1.5, background2 moves 1.2 and background4
		// moves -0.2. background3 is not moved.
		background2.transform.Translate(0, scrollVector.y * 0.6f, 0);
		background4.transform.Translate (0, scrollVector.y * -0.1f, 0);

		//Timer update
		if (playStarted) {
			//not bonus level - timer ++
			//bonus level - timer --
			if (currentLevel.levelType != 3) {

				// Counts up from the first blast; CompleteLevel compares it with the best time and
				// the time challenge.
				timer += Time.deltaTime;

				float minutes = Mathf.FloorToInt (timer / 60F);
				float seconds = Mathf.FloorToInt (timer % 60F);
				float milliseconds = Mathf.FloorToInt ((timer * 10F) % 10F);

				timerText.text = minutes + ":" + seconds + ":" + milliseconds;
			} else if (timeLimit > 0) {
				// Clamped at zero so that the display never shows negative time.
				timeLimit -= Time.deltaTime;
				if (timeLimit < 0) {
					timeLimit = 0;
				}


				float minutes = Mathf.FloorToInt (timeLimit / 60F);
				float seconds = Mathf.FloorToInt (timeLimit % 60F);
				float milliseconds = Mathf.FloorToInt ((timeLimit * 10F) % 10F);

				timerText.text = minutes + ":" + seconds + ":" + milliseconds;
			}
		}

		//count bombs
		if (bombsMax > 0) {
			// Shows bombs used over the maximum; for example 2 used out of 5 shows "2/5".
			UIBombCountText.text = (bombsMax - bombsCurrent) + "/" + bombsMax;
		}


		RestrictByBorders();


		//bonus level end
		if (currentLevel.levelType == 3 && timeLimit <= 0) {
            CompleteLevel();
		}

		//timer
		if (blinkTimer > 0) {
			// Toggles visibility every blinkRate seconds during invulnerability, then forces the
			// sprite visible.
			if (Time.time > nextBlink) {
				nextBlink = Time.time + blinkRate;
				if (jumperRenderer.enabled) {
					jumperRenderer.enabled = false;
				} else {
					jumperRenderer.enabled = true;
				}
			}
			blinkTimer -= Time.deltaTime;

		} else {
			if(!jumperRenderer.enabled)
			{
				jumperRenderer.enabled = true;
			}
		}

		// Each threshold that passes overwrites the sprite, so the lowest one reached wins. For
		// example, y_velo 1.0 ends on index 4. Above 5 the sprite is left as it was. jumperSprites
		// needs 12 entries.
		float y_velo = jumper.GetComponent<Rigidbody2D>().velocity.y;
		if (blinkTimer <= 0 && gameState != 3) {
			
			if (y_velo <= 5) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[11];
			}
			if (y_velo <= 4.5){
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[10];
			}
			if (y_velo <= 4){
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[9];
			}
			if (y_velo <= 3.5){
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[8];
			}
			if (y_velo <= 3){
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[7];
			}
			if (y_velo <= 2.3) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[6];
			}

			if (y_velo <= 1.7) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[5];
			}

			if (y_velo <= 1.2) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[4];
			}

			if (y_velo <= 0.8) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[3];
			}

			if (y_velo <= 0.5) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[2];
			}

			if (y_velo <= 0.2) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[1];
			}

			if (y_velo <= 0) {
				jumper.GetComponent<SpriteRenderer>().sprite = jumperSprites[0];
			}
		}

		// A dead jumper keeps the damaged sprite over the velocity frames.
		if (gameState == 5 && currentHP <= 0) {
			jumper.GetComponent<SpriteRenderer>().sprite = jumperDamaged;
		}

		//play music
		if (gameSaveData.musicOn && SoundManager.instance != null && !SoundManager.instance.musicSource.isPlaying) {
			// The integer Random.Range excludes its upper bound, so the track is 0 to 8 and
			// musicTracks needs nine entries. A new track starts only when nothing is playing.
			int track = Random.Range(0, 9);
			SoundManager.instance.PlaySingle(1, musicTracks[track], 1f);
		}

		//blink bomb counter
		if (bombsMax > 0 && bombsCurrent <= 3 && Time.time > nextBlinkBombs) {
			nextBlinkBombs = Time.time + blinkRateBombs;
			if(bombsCounter.activeSelf){
				bombsCounter.SetActive(false);
			}else {
				bombsCounter.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The push falls off linearly from full force at the centre to zero at the radius. For
	/// example, radius 5, distance 2 and force 10 give an impulse of 6 away from the blast. A body
	/// exactly at the centre gets a zero direction and no push.
	/// </summary>
	void AddExplosionForce(Rigidbody2D body, float expForce, Vector3 expPosition, float expRadius, float uplift)
	{
		var calc_pos = body.transform.position - expPosition;
		var calc = 1 - (calc_pos.magnitude / expRadius);
		if (calc <= 0) {calc = 0;}

		body.AddForce(calc_pos.normalized * expForce * calc, ForceMode2D.Impulse);
	}
	
	//camera control
	Vector3 CameraControl()
	{
		// The camera copies the jumper's Y only while it lies strictly between initialCameraY and
		// 150. Outside that range the camera stays still and a zero vector is returned.
		// minCameraCoordY records the last followed height.
		float jumperY = jumper.transform.position.y;
		Vector3 newCameraPosition = Camera.main.transform.position;
		newCameraPosition.y = jumperY; 
		Vector3 dynamicCameraMoveVector = Vector3.zero;

		if (newCameraPosition.y > initialCameraY && newCameraPosition.y < 150f) 
		{
			dynamicCameraMoveVector = newCameraPosition - Camera.main.transform.position;
			Camera.main.transform.position = newCameraPosition;
			minCameraCoordY = newCameraPosition.y; 
		}
			
		return dynamicCameraMoveVector;
	}

	//borders
	void RestrictByBorders()
	{
		// Snaps x back to the border, then zeroes x velocity only if it points outward, so the
		// jumper can still move back inward.
		Vector3 tmpPos = jumper.transform.position;
		if (jumper.transform.position.x <= borderLeft) 
		{
			tmpPos.x = borderLeft;
		}
		if (jumper.transform.position.x >= borderRight) 
		{
			tmpPos.x = borderRight;
		}
    
		jumper.transform.position = tmpPos;

		Vector2 jumpveloc = jumper.GetComponent<Rigidbody2D> ().velocity;
		if((jumpveloc.x < 0 && tmpPos.x == borderLeft) || (jumpveloc.x > 0 && tmpPos.x == borderRight))
		{
			jumpveloc.x = 0;
			jumper.GetComponent<Rigidbody2D> ().velocity = jumpveloc;
		}
        
	}

	public void SetStageState(bool state)
	{
		stageCompleted = state;
	}

	public void StartGame()
	{
		// Also restores timeScale, which pause, completion and game over set to 0.
		gameState = 1;
		Time.timeScale = 1f;
	}

	public void ProcessPause()
	{
		
		// Only states 1 and 2 toggle; every other state is left unchanged.
		if (gameState == 1) { // pause
			gameState = 2;
			Time.timeScale = 0f;
			ShowGameMenu (true);
		} else if(gameState == 2){// unpause
			gameState = 1;
			Time.timeScale = 1f;
			ShowGameMenu (false);
		}
		return;

	}

	public void SetGameState(int state)
	{
		gameState = state;
	}

	public void ShowGameMenu(bool action)
	{
		UIGameMenu.SetActive (action);
	}


	//Exit Game
	public void GameExit()
	{
		Application.Quit ();
	}

	public void CompleteLevel()
	{
		// The guard stops a second completion in the same run, because the state drops to 0 right
		// after.
		if (gameState != 1) {
			return;
		}

		SetGameState (0);
		Time.timeScale = 0f;

		if (currentLevel.levelType == 3) { //bonus level
			UIBonusLevelEndMenu.SetActive (true);
			// Shows coinsCollected divided by gameSaveData.obfCoins.
			UIResultCoinsCollected.text = "Coins collected: " + coinsCollected/gameSaveData.obfCoins;
		} else {
			UILevelEndMenu.SetActive (true);

			//time
			float timeMinutes = Mathf.FloorToInt (timer / 60F);
			float timeSeconds = Mathf.FloorToInt (timer % 60F);
			float timeMilliseconds = Mathf.FloorToInt ((timer * 10F) % 10F);

			float timeBestMinutes = Mathf.FloorToInt (currentLevel.bestTime / 60F);
			float timeBestSeconds = Mathf.FloorToInt (currentLevel.bestTime % 60F);
			float timeBestMilliseconds = Mathf.FloorToInt ((currentLevel.bestTime * 10F) % 10F);

			UIResultTime.text = "Level time: ";
			if(timeMinutes > 0){
				UIResultTime.text += timeMinutes + ".";
			}
			UIResultTime.text += timeSeconds + "." + timeMilliseconds + "\nBest result: ";
			if(timeBestMinutes > 0){
				UIResultTime.text += timeBestMinutes + ".";
			}
			UIResultTime.text += timeBestSeconds + "." + timeBestMilliseconds;

			//bombs
			UIResultBombs.text = "Bombs used: " + (bombsMax - bombsCurrent) + "\nBest result: " + currentLevel.bestBombs;

			// Each star adds gameSaveData.obfStars to the total. The first clear, the bomb
			// challenge and the time challenge each pay out once, so a first run that meets both
			// challenges earns three stars.
			if (!currentLevel.completed) {
				gameSaveData.stars += gameSaveData.obfStars;
				currentLevel.starsCollected++;
			}

			if (!currentLevel.challengeBombsCompleted && currentLevel.challengeBombs >= (bombsMax - bombsCurrent)){
				gameSaveData.stars += gameSaveData.obfStars;
				currentLevel.starsCollected++;
				currentLevel.challengeBombsCompleted = true;
			}

			if (!currentLevel.challengeTimeCompleted && currentLevel.challengeTime >= timer){
				gameSaveData.stars += gameSaveData.obfStars;
				currentLevel.starsCollected++;
				currentLevel.challengeTimeCompleted = true;
			}
		}
        SetStageState (true);
        // The jumper is hidden and then SaveLocal stores completion, records and unlocks.
        jumper.SetActive(false);
        //unlock next level
        
        SaveLocal ();
	}

	public void RestartLevel()
	{
		// Reloads the whole "Main" scene, so every field here starts over from Awake.
		Application.LoadLevel("Main");
	}

	public void SaveLocal()
	{
        
		// Bonus coins are added undivided, and the bonus level is hidden from later lists.
		currentLevel.completed = true;


		if(currentLevel.levelType == 3) {
			//collect up coins
			gameSaveData.coins += coinsCollected;
            
			//not show in list - advanced is here
			currentLevel.available = false;
		}

        //unlock next level if played fully
        if (gameSaveData.currentLevel <= worldLevels && currentLevel.levelType != 3) {
		    Level nextLevel = (Level)gameSaveData.levels[gameSaveData.currentLevel+1];
		    if(!nextLevel.available && !nextLevel.completed){
		    	nextLevel.available = true;
		    	if(nextLevel.levelType == 3){ //unlock next level if bonus is here
		    		nextLevel = (Level)gameSaveData.levels[gameSaveData.currentLevel+2];
		    		nextLevel.available = true;
		    	}
		    }
        }

        if(currentLevel.levelType != 3) {
			// A bestTime of 0 counts as no record yet; bestBombs is only ever lowered.
			if(currentLevel.bestTime > timer || currentLevel.bestTime == 0) { currentLevel.bestTime = timer; }
			if(currentLevel.bestBombs > bombsMax - bombsCurrent) { currentLevel.bestBombs = bombsMax - bombsCurrent; }
        }

		processDataStorage.Save(gameSaveData);
	}

	public void FinishLevel(bool next)
	{
		// When advancing, the index moves forward only if the next level is unlocked and
		// available; a bonus level facing a locked next level steps back instead. On bonus levels,
		// Start has already shifted currentLevel, so this step starts from that shifted index.
		// Passing worldLevels opens the next world, or in world 3 loads the end story.
		if (next) {
			Level trackLevel = (Level)gameSaveData.levels[gameSaveData.currentLevel+1];
			//if not locked
			if (!trackLevel.locked && trackLevel.available) {
				gameSaveData.currentLevel++;

			}else if (trackLevel.locked && currentLevel.levelType == 3) { //bonus level
				gameSaveData.currentLevel--;
			}

			if (gameSaveData.currentLevel > worldLevels && gameSaveData.currentWorld < 3)
			{
				gameSaveData = processDataStorage.NewWorld(gameSaveData.currentWorld + 1, gameSaveData.coins, gameSaveData);
			}
			if (gameSaveData.currentLevel > worldLevels && gameSaveData.currentWorld == 3)
			{
				Time.timeScale = 1f;
				Application.LoadLevel("StoryScreenEnd");
				return;
			}

			// Only the advancing path saves; with next false the world map opens without saving.
			processDataStorage.Save(gameSaveData);
		}

		LoadWorldMap ();
	}

	public void LoadWorldMap()
	{
        // timeScale persists across scene loads, so it is reset from the 0 that the end menus set.
        Time.timeScale = 1f;
		Application.LoadLevel("WorldMap");
	}

	public void StartLevel()
	{
        // World 1, level 3 loads "3Level1World". The additive load keeps this scene's controller
        // and UI. StartGame sets state 1 at once, and the tutorial, if shown, still blocks bombs.
        string levelAddr = gameSaveData.currentLevel + "Level" + gameSaveData.currentWorld + "World";
		Application.LoadLevelAdditive(levelAddr);
		StartGame();
	}

	//GameOver - fail level
	public void GameOver()
	{
		// Freezes time and shows the fail menu once; Update reaches this again on each frame while
		// in state 5.
		gameState = 5;
		Time.timeScale = 0f;

		if (!UILevelFailMenu.activeSelf) {
			UILevelFailMenu.SetActive (true);
		}
	}

	public void ProcessDamage()
	{
		// Ignored while the blink timer runs, which gives 3 seconds without damage after each hit.
		if (blinkTimer > 0) { return;}

		currentHP--;
		jumper.GetComponent<SpriteRenderer>().sprite = jumperDamaged;

		if (gameSaveData.soundsOn && SoundManager.instance != null) {
			SoundManager.instance.RandomizeSfx(2, sfxDamage1, sfxDamage2);
		}

		UpdateHP ();

		// At zero HP the state becomes 3 and the BoxCollider2D is disabled. After timerToGameOver,
		// Update moves to state 5 and GameOver.
		if (currentHP >= 1) {
			blinkTimer = 3f;
		}else {
			gameState = 3;
			jumper.GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	//Off help
	public void closeHelp(){
		// Clearing helpOn lets clicks place bombs again.
		helpOn = false;
		UITutorial.SetActive(false);
	}

    //FUNCTION FOR WEB SUPPORT
    private void SetCamera()
    {
        // build the default camera's viewport
        float targetWidth = 480.0f;
        // The base orthographic size is 800 / 2 / 48.16, about 8.305. On screens at least as wide
        // as 480:800 that size is used as is.
        float targetHeight = 800.0f;
        float worldScreenHeight = 48.16f;

        float targetaspect = targetWidth / targetHeight; // aspect that you need in screenspace
        float windowaspect = (float)Screen.width / (float)Screen.height; // aspect that you have in screenspace


        if (windowaspect >= targetaspect)
        {
            Camera.main.orthographicSize = targetHeight / 2 / worldScreenHeight;
        }
        else
        {
            // A narrower window scales the size up. For example, 1080x2160 has aspect 0.5, giving
            // a scale of 1.2 and a size of about 9.97. The correction of about 1.67 then raises
            // initialCameraY to about 6.97 and moves the camera up by the same amount.
            float scaleheight = targetaspect / windowaspect;
            Camera.main.orthographicSize = targetHeight / 2 / worldScreenHeight;
            Camera.main.orthographicSize *= scaleheight;

            float correction = Camera.main.orthographicSize - 8.3f;
            if (correction > 0)
            {
                initialCameraY += correction;
                Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, initialCameraY , Camera.main.transform.position.z);
            }
        }
    }
}
