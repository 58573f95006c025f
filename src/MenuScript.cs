using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MenuScript : MonoBehaviour {

	//Menu Backgrounds
	public GameObject image0, image1, image2, image3;
    //Menu main panel buttons objects
    public GameObject btnContinueObj, btnNewGameObj, btnLoadObj, btnOptionsObj, btnQuitObj;
    //Subtitle Object
    public GameObject subtitleObject;
    //Panel objects
    public GameObject panelMainMenu, panelLevels, panelOptions, panelControls, panelGraphics;
    //Cheat input field and button
    public GameObject inputCheat, btnCheat;
    public Text textCheat;
    //Buttons in panelLevels
    public GameObject[] buttonsLevels;
    //Button's components
    private Button btnNewGame, btnLoad, btnOptions, btnQuit;
    //Current Selectable UI Object
    private Selectable current;
    //Panels' animator
    private Animator mainMenuAnim, levelsAnim, optionsAnim, controlsAnim, graphicsAnim;
    //Animators for menu backgrounds
    private Animator[] anims = new Animator[4];
    //"Loading..." text
    private Text subtitle;
    //Index of the current menu background animator
    private int currentIndex;

	void Start() {
		// Resets the time scale so the menu's timed coroutines and animators run even if a level
		// left the game paused at zero.
		Time.timeScale = 1;

		anims[0] = image0.GetComponent<Animator>();
		anims[1] = image1.GetComponent<Animator>();
		anims[2] = image2.GetComponent<Animator>();
		anims[3] = image3.GetComponent<Animator>();

		// The first background switch happens after 4 seconds and each later one after 13, since
		// the coroutine restarts itself with 13.
		StartCoroutine(MenuImageTransition(4.0f));

		btnNewGame = btnNewGameObj.GetComponent<Button>();
        btnLoad = btnLoadObj.GetComponent<Button>();
        btnOptions = btnOptionsObj.GetComponent<Button>();
        btnQuit = btnQuitObj.GetComponent<Button>();

        mainMenuAnim = panelMainMenu.GetComponent<Animator>();
        levelsAnim = panelLevels.GetComponent<Animator>();
        optionsAnim = panelOptions.GetComponent<Animator>();
        controlsAnim = panelControls.GetComponent<Animator>();
        graphicsAnim = panelGraphics.GetComponent<Animator>();

		subtitle = subtitleObject.GetComponent<Text>(); 

        // The selection starts on "New Game" so that arrow-key navigation in Update has a starting
        // point in current.
        btnNewGame.Select();
        current = btnNewGame;
	}

	void Update() {
        //With arrow keys, selects the button below or above the current button 

        if (Input.GetKeyDown(KeyCode.DownArrow)) {
            // The neighbour found, if any, is selected and becomes current.
            Selectable sel = current.FindSelectableOnDown();
            if (sel != null) {
                sel.Select();
                current = sel;
            }
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow)) {
            Selectable sel = current.FindSelectableOnUp();
            if (sel != null) {
                sel.Select();
                current = sel;
            }
        }
	}

    //Loads levelselected in the canvas e.g. Tutorial, Nivel1, etc
	public void LoadLevel(string level) {

        subtitle.text = "Loading..."; //Sets the text to Loading...
		subtitleObject.SetActive(true); //Shows text animation

		// Clears the flag before loading so the new level starts as a fresh load rather than a
		// restart after death.
		LevelCinematics.DeadRestart = false;
		Application.LoadLevel(level); 	// Loads the level selected by the parameter
	}

    //Quits the game
	public void Quit() {
		Application.Quit(); //Exits the game
	}

    //Let the panelMainMenu be the only panel being build in the canvas
	public void ShowMainMenu() {

        subtitleObject.SetActive(false); //Deactivates "Loading..." text

        //Deactivate all panel animations except panelMainMenu
		levelsAnim.SetBool ("Slide", false);
		optionsAnim.SetBool ("Slide", false);
        controlsAnim.SetBool("Slide", false);
        graphicsAnim.SetBool("Slide", false);
		mainMenuAnim.SetBool ("Slide", true);

        btnNewGame.Select(); //Select panelMainMenu button "New Game"
        current = btnNewGame;
	}
	
	//Let the panelLevels be the only panel being build in the canvas
	public void ShowLevels() {
		// Only the options and levels panels are toggled here, so the main menu keeps its current
		// Slide value.
		optionsAnim.SetBool("Slide", false);
		levelsAnim.SetBool ("Slide", true);
	}
	
	//Let the panelOptions be the only panel being invoked in the canvas
	public void ShowOptions() {
		levelsAnim.SetBool("Slide", false);
		optionsAnim.SetBool ("Slide", true);
	}

    //Let the panelControls be the only panel being build in the canvas and shows its sub title "Controls"
    public void ShowControls() {
        subtitle.text = "Controls";
        subtitleObject.SetActive(true);

        // Clearing the main menu's Slide along with the others is what hides it behind the
        // controls panel.
        mainMenuAnim.SetBool("Slide", false);
        levelsAnim.SetBool ("Slide", false);
        graphicsAnim.SetBool("Slide", false);
        optionsAnim.SetBool("Slide", false);
        controlsAnim.SetBool("Slide", true);
    }

    //Let the panelGraphics be the only panel being build in the canvas and shows its sub title "Graphics"
    public void ShowGraphics() {
        subtitle.text = "Graphics";
        subtitleObject.SetActive(true);

        mainMenuAnim.SetBool("Slide", false);
        levelsAnim.SetBool("Slide", false);
        optionsAnim.SetBool("Slide", false);
        controlsAnim.SetBool("Slide", false);
        graphicsAnim.SetBool("Slide", true);
    }

    //Transition the menu background animations (4 in total)
    IEnumerator MenuImageTransition(float time) {

		yield return new WaitForSeconds(time);

		// All four animators are disabled first so that exactly one background animates after each
		// switch.
		foreach (Animator a in anims) {
			a.enabled = false;
		}

		anims[currentIndex].enabled = true;
		currentIndex++;

		// Wraps the index so the backgrounds cycle 0, 1, 2, 3, 0 and so on.
		if (currentIndex == anims.Length) {
			currentIndex = 0;
		}

		StartCoroutine(MenuImageTransition(13.0f));
	}

    //Hidden button in panelLevels to choose the level (Admin Feature)
	public void OverwriteLevel() {
		// Whatever text is in the field is stored under "Level", even an empty string, and Save
		// writes it to disk at once.
		PlayerPrefs.SetString("Level", textCheat.text);
		PlayerPrefs.Save();
	}
}
