/*
 * Plays a timed onboarding sequence of nine steps, numbered 0 to 8. Most steps lift one HUD
 * element's canvas to maxLayer 15, above the tutorial background at order 10 or 7, and show a
 * caption; the next step lowers that element back to minLayer 6. Start finds the HUD objects by
 * name, gives each a Canvas with overrideSorting and launches tutorialCoroutine at step 0. A click
 * restarts that coroutine at currentIndex+1. Step 1 also runs MoveColUp, which chains
 * MoveRowRight. After the last step all canvases return to order 10, the replay button appears and
 * the object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayTutorial : MonoBehaviour {

	/// <summary>
	/// One serialized row of grid cells; the indexer forwards to cols, so rows[r][c] addresses a
	/// cell directly.
	/// </summary>
	[System.Serializable]
	public class TutoriaGrid
	{
		public GameObject[] cols;
		public GameObject this[int key]
		{
			get{
				return cols[key];
			}
			set{
				cols[key] = value;
			}
		}
	}

	/// <summary>
	/// Shown during step 2 and hidden again at step 3.
	/// </summary>
	[SerializeField] GameObject tutorialSet2;
	/// <summary>
	/// Shown for two seconds after MoveRowRight finishes its slide.
	/// </summary>
	[SerializeField] GameObject[] resultsOnBoard;
	[SerializeField] GameObject tutorialBG;
	[SerializeField] GameObject gameGrid;
	/// <summary>
	/// Caption per step, but not in step order: step 1 uses entry 3, steps 3 and 4 use entries 1
	/// and 2, and steps 5 to 8 use entries 4 to 7, so eight entries are needed.
	/// </summary>
	[SerializeField] Text[] tutorialText;
	/// <summary>
	/// Read as rows[row][col]; the slide animations index rows and columns 0 to 4.
	/// </summary>
	[SerializeField] public TutoriaGrid[] rows;


	GameObject resultsContainer;
	GameObject extrasContainer;
	GameObject spcialsContainer;
	GameObject CurrentScoreText;
	GameObject LeftPatternsText;
	GameObject MovesLeftText;
	GameObject MenuButton;

	Canvas resultsContainerCanvas;
	Canvas extrasContainerCanvas;
	Canvas spcialsContainerCanvas;
	Canvas CurrentScoreTextCanvas;
	Canvas LeftPatternsTextCanvas;
	Canvas MovesLeftTextCanvas;
	Canvas MenuButtonCanvas;
	Canvas tutorialBGCanvas;

	GameObject gameControllerObj;

	int minLayer = 6;
	int maxLayer = 15;
	int gameCanvasLayer = 11;

	/// <summary>
	/// Step currently on screen; SkipToNext resumes from the step after it.
	/// </summary>
	int currentIndex;
	UISpecialsScript uiSpecialScript;
	GameController gameController;
	GameObject resultCenter;
	GameObject replayTutorialObject;

	/// <summary>
	/// Each HUD object is found by name and gets a Canvas if it lacks one. overrideSorting makes
	/// that canvas's own sortingOrder apply instead of its parent's. GameObject.Find returns null
	/// for a missing or inactive object, which would throw on the next line.
	/// </summary>
	void Start () {

		currentIndex = 0;

		resultsContainer 		= GameObject.Find("Results");
		resultsContainerCanvas 	= resultsContainer.GetComponent<Canvas>();
		if(resultsContainerCanvas == null) resultsContainerCanvas = resultsContainer.AddComponent<Canvas>();
		resultsContainerCanvas.overrideSorting = true;
		resultsContainerCanvas.sortingOrder = minLayer;

		extrasContainer 		= GameObject.Find("Extras");
		extrasContainerCanvas 	= extrasContainer.GetComponent<Canvas>();
		if(extrasContainerCanvas == null) extrasContainerCanvas = extrasContainer.AddComponent<Canvas>();
		extrasContainerCanvas.overrideSorting = true;
		extrasContainerCanvas.sortingOrder = minLayer;

		spcialsContainer 		= GameObject.Find("SpecialsPanel");
		spcialsContainerCanvas 	= spcialsContainer.GetComponent<Canvas>();
		if(spcialsContainerCanvas == null) spcialsContainerCanvas = spcialsContainer.AddComponent<Canvas>();
		spcialsContainerCanvas.overrideSorting = true;
		spcialsContainerCanvas.sortingOrder = minLayer;
		spcialsContainer.SetActive(false);

		CurrentScoreText 		= GameObject.Find("CurrentScore");
		CurrentScoreTextCanvas 	= CurrentScoreText.GetComponent<Canvas>();
		if(CurrentScoreTextCanvas == null) CurrentScoreTextCanvas = CurrentScoreText.AddComponent<Canvas>();
		CurrentScoreTextCanvas.overrideSorting 	= true;
		CurrentScoreTextCanvas.sortingOrder 	= minLayer;

		LeftPatternsText 		= GameObject.Find("LeftPatterns");
		LeftPatternsTextCanvas 	= LeftPatternsText.GetComponent<Canvas>();
		if(LeftPatternsTextCanvas == null) LeftPatternsTextCanvas = LeftPatternsText.AddComponent<Canvas>();
		LeftPatternsTextCanvas.overrideSorting 	= true;
		LeftPatternsTextCanvas.sortingOrder 	= minLayer;

		MovesLeftText 			= GameObject.Find("MovesLeft");
		MovesLeftTextCanvas 	= MovesLeftText.GetComponent<Canvas>();
		if(MovesLeftTextCanvas == null) MovesLeftTextCanvas = MovesLeftText.AddComponent<Canvas>();
		MovesLeftTextCanvas.overrideSorting 	= true;
		MovesLeftTextCanvas.sortingOrder 		= minLayer;

		MenuButton = GameObject.Find("MenuButton");
		MenuButtonCanvas = MenuButton.GetComponent<Canvas>();
		if(MenuButtonCanvas == null) MenuButtonCanvas = MenuButton.AddComponent<Canvas>();
		MenuButtonCanvas.overrideSorting = true;
		MenuButtonCanvas.sortingOrder 	= minLayer;

		// No Canvas is added here, so tutorialBG must already carry one.
		tutorialBGCanvas	= tutorialBG.GetComponent<Canvas>();

		GameObject gameCanvasObject = GameObject.Find("GameCanvas");
		uiSpecialScript 			= gameCanvasObject.GetComponent<UISpecialsScript>();

		// Takes the first object tagged GameController and throws if none exists.
		gameControllerObj = GameObject.FindGameObjectsWithTag ("GameController") [0];
		gameController = gameControllerObj.GetComponent<GameController> ();


		// Started by name so SkipToNext can stop it by name. resultCenter and replayTutorialObject
		// are assigned after this call; that works because step 0 yields before either is read.
		StartCoroutine("tutorialCoroutine", 0);

		// The first child of the Results object holds the result markers that steps 2 and 3 clear
		// and refill.
		resultCenter = resultsContainerCanvas.transform.GetChild(0).gameObject;

		replayTutorialObject = GameObject.Find("ReplayTutorialButton");
		replayTutorialObject.SetActive(false);
	}

	/// <summary>
	/// Each block tests startFrom &lt;= n, so a call runs every step from startFrom through 8 in
	/// order. For example, startFrom 5 skips blocks 0 to 4. Most blocks begin by hiding the
	/// previous step's caption and lowering its canvas, so a skip still leaves the screen
	/// consistent. A startFrom of 9 or more runs only the final cleanup.
	/// </summary>
	IEnumerator tutorialCoroutine(int startFrom)
	{

		if(startFrom <= 0)
		{
			resultsContainerCanvas.sortingOrder 	= maxLayer;
			tutorialText[0].gameObject.SetActive(true);

			yield return new WaitForSeconds(4);
			currentIndex = 0;
		}
		if(startFrom <= 1)
		{
			// The background drops to 10 while the results canvas stays at 15 above it.
			tutorialBGCanvas.sortingOrder = 10;
			tutorialText[0].gameObject.SetActive(false);
			resultsContainerCanvas.sortingOrder = maxLayer;

			gameGrid.SetActive(true);
			tutorialText[3].gameObject.SetActive(true);
			currentIndex = 1;

			yield return new WaitForSeconds(1);

			// Column 3 slides first; MoveColUp starts the row slide itself.
			StartCoroutine("MoveColUp", 3);

			// Leaves time for both slides, about 0.77 s each at the 1.3 rate, and the two-second
			// flash.
			yield return new WaitForSeconds(6);
		}
		if(startFrom <= 2)
		{
			gameGrid.SetActive(false);

			ArrayList results = new ArrayList();

			results.Add(new Vector3(1,1,-100));
			results.Add(new Vector3(0,0,-100));
			results.Add(new Vector3(1,0,-100));
			results.Add(new Vector3(2,0,-100));
			results.Add(new Vector3(1,2,-100));

			// Every marker is hidden first, so only what ShowResDelaid shows for this list stays
			// visible.
			foreach (Transform trans in resultCenter.transform) 
			{	
				trans.gameObject.SetActive(false);
			}

			// ShowResDelaid receives a two-item list: the marker container, then the Vector3 list.
			ArrayList args = new ArrayList();
			args.Add(resultCenter);
			args.Add(results);

			gameController.ShowResDelaid(args);

			currentIndex = 2;

			tutorialSet2.SetActive(true);

			yield return new WaitForSeconds(9);

		}
		if(startFrom <= 3)
		{
			gameController.StopResDelaid();

			// The second pattern differs from step 2 in two points: (0,1) and (2,1) replace (0,0)
			// and (2,0).
			ArrayList results = new ArrayList();

			results.Add(new Vector3(1,1,-100));
			results.Add(new Vector3(0,1,-100));
			results.Add(new Vector3(1,0,-100));
			results.Add(new Vector3(2,1,-100));
			results.Add(new Vector3(1,2,-100));

			foreach (Transform trans in resultCenter.transform) 
			{	
				trans.gameObject.SetActive(false);
			}

			ArrayList args = new ArrayList();
			args.Add(resultCenter);
			args.Add(results);

			gameController.ShowResDelaid(args);

			tutorialSet2.SetActive(false);

			resultsContainerCanvas.sortingOrder = minLayer;
			tutorialText[3].gameObject.SetActive(false);

			resultsContainerCanvas.sortingOrder = minLayer;
			tutorialText[0].gameObject.SetActive(false);

			extrasContainerCanvas.sortingOrder = maxLayer;
			tutorialText[1].gameObject.SetActive(true);
			currentIndex = 3;

			yield return new WaitForSeconds(4);
		}
		if(startFrom <= 4)
		{
			extrasContainerCanvas.sortingOrder = minLayer;
			tutorialText[1].gameObject.SetActive(false);

			// Order 7 still keeps the background above the HUD canvases resting at minLayer 6.
			tutorialBGCanvas.sortingOrder = 7;
			tutorialText[2].gameObject.SetActive(true);
			currentIndex = 4;
			yield return new WaitForSeconds(4);
		}
		if(startFrom <= 5)
		{
			tutorialText[2].gameObject.SetActive(false);
			spcialsContainerCanvas.sortingOrder = maxLayer;
			// The panel was deactivated in Start, so it must be activated here to show.
			spcialsContainer.SetActive(true);
			tutorialText[4].gameObject.SetActive(true);

			currentIndex = 5;
			yield return new WaitForSeconds(8);
		}
		if(startFrom <= 6)
		{
			spcialsContainerCanvas.sortingOrder = minLayer;
			tutorialText[4].gameObject.SetActive(false);
			spcialsContainer.SetActive(false);


			CurrentScoreTextCanvas.sortingOrder 	= maxLayer;
			tutorialText[5].gameObject.SetActive(true);
			currentIndex = 6;
			yield return new WaitForSeconds(3);
		}
		if(startFrom <= 7)
		{
			CurrentScoreTextCanvas.sortingOrder 	= minLayer;
			tutorialText[5].gameObject.SetActive(false);


			LeftPatternsTextCanvas.sortingOrder 	= maxLayer;
			tutorialText[6].gameObject.SetActive(true);
			currentIndex = 7;
			yield return new WaitForSeconds(3);
		}
		if(startFrom <= 8)
		{
			LeftPatternsTextCanvas.sortingOrder 	= minLayer;
			tutorialText[6].gameObject.SetActive(false);


			MovesLeftTextCanvas.sortingOrder 		= maxLayer;
			tutorialText[7].gameObject.SetActive(true);
			currentIndex = 8;
			yield return new WaitForSeconds(3);
		}
		// Cleanup runs whatever startFrom was, including after a skip past step 8.
		MovesLeftTextCanvas.sortingOrder 		= minLayer;
		tutorialText[7].gameObject.SetActive(false);

		// Every HUD canvas ends at order 10, so no element stays lifted above the others.
		resultsContainerCanvas.sortingOrder 	= 10;
		extrasContainerCanvas.sortingOrder 		= 10;
		spcialsContainerCanvas.sortingOrder 	= 10;
		CurrentScoreTextCanvas.sortingOrder 	= 10;
		LeftPatternsTextCanvas.sortingOrder 	= 10;
		MovesLeftTextCanvas.sortingOrder 		= 10;
		MenuButtonCanvas.sortingOrder 			= 10;

		extrasContainer.AddComponent<GraphicRaycaster>();
		MenuButton.AddComponent<GraphicRaycaster>();
		replayTutorialObject.SetActive(true);
		uiSpecialScript.HasTutorial = false;

		// Destroying the object ends this component, so Update no longer turns clicks into skips.
		Destroy(gameObject);
	}

	void Update () 
	{
		// A left click anywhere advances one step.
		if(Input.GetMouseButtonDown(0))
		{
			SkipToNext();
		}
	}
	/// <summary>
	/// Stops the step sequence and both slides by name, then restarts at currentIndex+1. For
	/// example, a click during step 1 restarts at 2, which hides the grid. A slide stopped midway
	/// leaves its cells at their current offset.
	/// </summary>
	public void SkipToNext()
	{
		StopCoroutine("tutorialCoroutine");
		StopCoroutine("MoveColUp");
		StopCoroutine("MoveRowRight");
		StartCoroutine("tutorialCoroutine", currentIndex+1);
	}
	/// <summary>
	/// Moves the five cells of column col upward by one cell width, taken from the rect of cell
	/// [1][1]. Start positions are copied first, so each frame sets an absolute offset instead of
	/// adding to the last one.
	/// </summary>
	IEnumerator MoveColUp(int col)
	{
		Image img = rows[1][1].GetComponent<Image>();

		float width = 0f;
		float startTime = Time.time;

		Vector3[] startPos = new Vector3[5];
		for(int i=0; i<5; i++)
		{
			startPos[i] = new Vector3(rows[i][col].transform.localPosition.x, rows[i][col].transform.localPosition.y, rows[i][col].transform.localPosition.z);
		}

		// Lerp clamps its factor at 1, so width reaches the full cell width after about 1/1.3 ≈
		// 0.77 s and the loop exits within 0.05 of it. If the cell width is 0 or less, the loop
		// does not run.
		while(width < img.rectTransform.rect.width - 0.05f)
		{
			width = Mathf.Lerp(0f, img.rectTransform.rect.width, (Time.time - startTime)*1.3f);
			for(int i=0; i<5; i++)
			{
				rows[i][col].transform.localPosition = new Vector3(startPos[i].x, startPos[i].y+width, startPos[i].z);
			}
			yield return null;
		}

		// Chains the row slide on row 4 once the column is in place.
		StartCoroutine("MoveRowRight", 4);



	}

	/// <summary>
	/// Moves one row right by a cell width at the same rate as MoveColUp. Column 3 is taken from
	/// row-1 because MoveColUp(3) shifted that column up one cell. For row 4 the cells moved are
	/// [4][0], [4][1], [4][2], [3][3] and [4][4]. row must be at least 1 so that row-1 is a valid
	/// index.
	/// </summary>
	IEnumerator MoveRowRight(int row)
	{
		Image img = rows[1][1].GetComponent<Image>();

		float width = 0f;
		float startTime = Time.time;

		Vector3[] startPos = new Vector3[5];
		for(int i=0; i<5; i++)
		{

			int moveRow = row;
			if(i == 3) {moveRow--;}
			startPos[i] = new Vector3(rows[moveRow][i].transform.localPosition.x, rows[moveRow][i].transform.localPosition.y, rows[moveRow][i].transform.localPosition.z);
		}

		while(width < img.rectTransform.rect.width - 0.05f)
		{
			width = Mathf.Lerp(0f, img.rectTransform.rect.width, (Time.time - startTime)*1.3f);
			for(int i=0; i<5; i++)
			{
				int moveRow = row;
				if(i == 3) {moveRow--;}
				rows[moveRow][i].transform.localPosition = new Vector3(startPos[i].x+width, startPos[i].y, startPos[i].z);
			}
			yield return null;
		}

		// Flashes the board results for two seconds once the row stops.
		foreach(GameObject gObj in resultsOnBoard){gObj.SetActive(true);}

		yield return new WaitForSeconds(2);

		foreach(GameObject gObj in resultsOnBoard){gObj.SetActive(false);}

	}

}
