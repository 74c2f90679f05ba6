/*
 * Runs the in-level UI for six specials (indices 0 to 5), whose counts live in
 * DataManager.Instance.PlayerData.UpgradesData and are mirrored into specialsTexts. Awake
 * refreshes every counter and may spawn the tutorial. Start shows intro dialogs on certain level
 * ids and grants free items once, remembered through AddedBonusesFlags. Special buttons call the
 * Special* methods, which spend an item only when GameController accepts the action and open the
 * buy dialog when the count is zero. CanTap lets other code block board input while any dialog,
 * the dialog background or the tutorial is up, and Update maps Escape to closing one layer at a
 * time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UISpecialsScript : MonoBehaviour {
    public LivesDialog livesDialog;
    public ContinueDialog continueDialog;

    [SerializeField]
    private Button replayTutorialButton;
    [SerializeField]
    private SettingsBar settingsBar;
    [SerializeField]
    private IntroDialog introDialog;
    [SerializeField]
    private SettingsDialog settingsDialog;
    [SerializeField]
    private IntroNewSpecial introSpecialDialog;
    [SerializeField]
    private GameObject dialogBg;
    [SerializeField]
    private Button jokerButton;
    [SerializeField]
    private Button candyCaneButton;
    [SerializeField]
    private Button bombButton;
    [SerializeField]
    private Button shuffleButton;
    [SerializeField]
    private Button skipPatternButton;
    [SerializeField]
    private GameObject bonusGameResultContainer;
    [SerializeField]
    private IAPDialog iabDialog;

    /// <summary>
    /// Indexed by star position; ShowAllStars activates the first three, so at least three entries
    /// are needed.
    /// </summary>
    [SerializeField]
    private Animator[] starsAnimators;
    [SerializeField]
    private Animator bonusPanelAnimator;

    [SerializeField]
    private GameDialog gameOverDialog;
    [SerializeField]
    private PauseDialog pauseDialog;

    /// <summary>
    /// The icon, title, description and intro arrays are all indexed by the same item id as
    /// UpgradesData and specialsTexts.
    /// </summary>
    [SerializeField]
    private Sprite[] specialsIcons;
    [SerializeField]
    private string[] specialsTitles;
    [SerializeField]
    private string[] specialsDesc;
    [SerializeField]
    private string[] specialsIntroDesc;
    [SerializeField]
    private Sprite frozenIcon;
    [SerializeField]
    private string frozenDesc;
    [SerializeField]
    private Sprite sugarSweetIcon;
    [SerializeField]
    private string sugarSweetDesc;
    /// <summary>
    /// Not serialized; Start loads it only on level 4, just before ShowIntroSpecial instantiates
    /// it.
    /// </summary>
    private GameObject specialResultGridPrefab;
    [SerializeField]
    private string specialLevelDesc;

    [SerializeField]
    private GameController gameController;
    [SerializeField]
    private GameObject mixerObject;
    [SerializeField]
    private GameObject eatGameObject;
    [SerializeField]
    private GameObject movesObject;
    /// <summary>
    /// One label per special; Awake refreshes every index, so each index must also exist in
    /// UpgradesData.
    /// </summary>
    [SerializeField]
    private Text[] specialsTexts;

    [SerializeField]
    private BuyItemDialog buyItemDialog;

    [SerializeField]
    private UnityEngine.EventSystems.EventSystem eventSystem;

    /// <summary>
    /// Set when the tutorial prefab is spawned; while true, CanTap returns false. The public setter
    /// lets other code clear it.
    /// </summary>
    private bool hasTutorial;
    /// <summary>
    /// Lets CheckHideSpecialsPanel fire the panel's exit trigger only once per scene.
    /// </summary>
    private bool hasSpecialBonus = true;
    /// <summary>
    /// Number of stars currently shown; animators below this index are the active ones.
    /// </summary>
    private int currentStarsCount;
    /// <summary>
    /// Toggle state read and flipped by ShowBonusLevelPattern.
    /// </summary>
    private bool isBonusGameResultContainerBig;
    /// <summary>
    /// Counts joker, candy cane and bomb uses in this scene; the third use hides the specials
    /// panel.
    /// </summary>
    private int noSpecialsAdded;


    public bool HasTutorial {
        get {
            return this.hasTutorial;
        }
        set {
            this.hasTutorial = value;
        }
    }

    void Awake() {
        noSpecialsAdded = 0;

        // Special bonus levels lose the skip button and the bonus panel.
        if (DataManager.Instance.CurrentLevel.IsSpecialBonus) {
            skipPatternButton.interactable = false;
            bonusPanelAnimator.gameObject.SetActive(false);
        }

        currentStarsCount = 0;

        hasSpecialBonus = true;

        for (int i = 0; i < specialsTexts.Length; i++) {
            UpdateSpecialText(i);
        }

        // Cleared first so that only ShowTutorial, on level 0, can turn it on.
        hasTutorial = false;
        ShowTutorial();
	}

    void Start() {
        // CanTap reads this static counter, so a count left over from a previous scene would block
        // taps here.
        PauseDialog.NoDialogs = 0;

        // Flag indices do not match item indices: level 10 sets flag 2 and grants nothing, level
        // 11 sets flag 3 and grants item 2, and level 14 sets flag 6 and grants items 3, 4 and 5.
        // Each grant happens only while its flag is still false, so replaying a level grants
        // nothing.
        if (DataManager.Instance.CurrentLevel.Id <= 23) {
            if (DataManager.Instance.CurrentLevel.Id == 7) {
                ShowIntroDialog(0);

                if (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[0]) {
                    DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[0] = true;
                    CheckAddBonus(0);
                }
            } else if (DataManager.Instance.CurrentLevel.Id == 9) {
                ShowIntroDialog(1);

                if (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[1]) {
                    DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[1] = true;
                    CheckAddBonus(1);
                }
            } else if (DataManager.Instance.CurrentLevel.Id == 10) {
                ShowIntroDialogFrozen();

                if (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[2]) {
                    DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[2] = true;
                }
            } else if (DataManager.Instance.CurrentLevel.Id == 11) {
                ShowIntroDialog(2);

                if (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[3]) {
                    DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[3] = true;
                    CheckAddBonus(2);
                }
            } else if (DataManager.Instance.CurrentLevel.Id == 14) {
                // Chains three intro pages, one each for items 3, 4 and 5.
                ShowIntrosDialog(new int[] { 3, 4, 5 }, 0);

                if (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[6]) {
                    DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[6] = true;
                    CheckAddBonus(3);
                    CheckAddBonus(4);
                    CheckAddBonus(5);
                }
            } else if (DataManager.Instance.CurrentLevel.Id == 22) {
                ShowIntroSweet();

                if (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[4]) {
                    DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[4] = true;
                }
            } else if (DataManager.Instance.CurrentLevel.Id == 4) {
                if (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[5]) {
                    DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[5] = true;
                }

                specialResultGridPrefab = Resources.Load("Prefabs/ResultsSpecial") as GameObject;

                ShowIntroSpecial();
            }

            // Hides the bonus panel on levels 1 to 23 until flag 6 is set on level 14. For
            // example, a first play of level 12 hides it, but once level 14 has run it stays.
            // Level 0 is skipped because ShowTutorial shows the panel.
            if ((DataManager.Instance.CurrentLevel.Id != 0) && (!DataManager.Instance.PlayerData.UpgradesData.AddedBonusesFlags[6])) {
                bonusPanelAnimator.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds one item and refreshes its label, with no further checks.
    /// </summary>
    private void CheckAddBonus(short bonusIndex) {
        DataManager.Instance.PlayerData.UpgradesData[bonusIndex].Amount++;
        UpdateSpecialText(bonusIndex);
    }

    public void ShowTutorial() {
        if (DataManager.Instance.CurrentLevel.Id == 0) {
            bonusPanelAnimator.gameObject.SetActive(true);
            replayTutorialButton.gameObject.SetActive(true);

            hasTutorial = true;

            // The tutorial is parented with worldPositionStays false, so it keeps its prefab's
            // local layout under this object.
            GameObject tutorialPrefab = Resources.Load("Prefabs/Tutorial") as GameObject;

            GameObject tutorialContainer = GameObject.Instantiate(tutorialPrefab);
            tutorialContainer.transform.SetParent(this.gameObject.transform, false);
        }
    }

    void Update () {
		// Each press closes at most one layer, in this priority: buy, pause, IAP, intro, settings
		// dialogs, then the settings bar. Only when no dialog is open does it pause a running game
		// or load the menu.
		if(Input.GetKeyDown(KeyCode.Escape)) {
            if (buyItemDialog.gameObject.activeInHierarchy) {
                DismissBuyDialog();
            } else if (pauseDialog.gameObject.activeInHierarchy) {
                pauseDialog.DismissDialog();
            } else if(iabDialog.gameObject.activeInHierarchy) {
                iabDialog.DismissDialog();
            } else if (introSpecialDialog.gameObject.activeInHierarchy) {
                introSpecialDialog.DismissDialog();
            } else if (introDialog.gameObject.activeInHierarchy) {
                introDialog.DismissDialog();
            } else if(settingsDialog.gameObject.activeInHierarchy) {
                settingsDialog.DismissDialog();
            } else if (introSpecialDialog.gameObject.activeInHierarchy) {
                introSpecialDialog.DismissDialog();
            } else if (settingsBar.gameObject.activeInHierarchy) {
                settingsBar.ShowBarMap();
            } else if(gameController.GameStarted && !gameOverDialog.gameObject.activeInHierarchy) {
                pauseDialog.ShowDialog();
            } else if(!gameController.GameStarted || gameController.GameOver) {
                GameController.LoadMenu();
            }
        }
	}

    /// <summary>
    /// Toggles the bonus result container between its enlarge and shrink animations. dialogBg stays
    /// visible while the container is enlarged, which also makes CanTap return false.
    /// </summary>
    public void ShowBonusLevelPattern() {
        Animator bonusGameResultContainerAnimator = this.bonusGameResultContainer.GetComponent<Animator>();

        if (this.isBonusGameResultContainerBig) {
            this.dialogBg.SetActive(false);
            this.isBonusGameResultContainerBig = false;
            bonusGameResultContainerAnimator.SetTrigger("shrink");
        } else {
            this.dialogBg.SetActive(true);
            this.isBonusGameResultContainerBig = true;
            bonusGameResultContainerAnimator.SetTrigger("enlarge");
        }
    }

    public bool CanTap() {
        if ((PauseDialog.NoDialogs > 0) || dialogBg.activeInHierarchy) {
            return false;
        }

        if (hasTutorial) {
            return false;
        }

        return true;
    }

    public void UpdateSpecialText(int index) {
        // The count is concatenated with string.Empty to produce the label text.
        specialsTexts[index].text = DataManager.Instance.PlayerData.UpgradesData[index].Amount + string.Empty;
    }

    public void PlayMovesAddAnimation() {
        movesObject.SetActive(true);
    }

    public void PlayMixerAnimation() {
        mixerObject.SetActive(true);
    }

    /// <summary>
    /// The eat effect moves to the target's position before it is activated.
    /// </summary>
    public void PlayEatAnimation(Transform trans) {
        eatGameObject.transform.position = trans.position;
        eatGameObject.SetActive(true);
    }

    /// <summary>
    /// Shared Special* pattern: short-circuit evaluation means GameController is asked only when an
    /// item is held. If the controller refuses, nothing is spent and no dialog opens; the buy
    /// dialog appears only when the count is zero.
    /// </summary>
    public void SpecialAddMoves() {
        bool canAdd = DataManager.Instance.PlayerData.UpgradesData[0].Amount > 0;
        if (canAdd && gameController.CheckAddMoves()) {
            AudioManager.Instance.PlaySpecialMoves();

            DataManager.Instance.PlayerData.UpgradesData[0].Amount--;
            UpdateSpecialText(0);
        } else if(!canAdd) {
            ShowBuyDialog(0);
        }
    }

    public void SpecialSkipRound() {
        bool canAdd = DataManager.Instance.PlayerData.UpgradesData[1].Amount > 0;
        if (canAdd && gameController.CheckSkipSequence()) {
            AudioManager.Instance.PlaySpecialSkipSeq();

            DataManager.Instance.PlayerData.UpgradesData[1].Amount--;
            UpdateSpecialText(1);
        } else if (!canAdd) {
            ShowBuyDialog(1);
        }
    }

    /// <summary>
    /// After a shuffle the button stays disabled until EnableShuffleButton is called.
    /// </summary>
    public void SpecialShuffleRound() {
        bool canAdd = DataManager.Instance.PlayerData.UpgradesData[2].Amount > 0;
        if (canAdd && gameController.CheckShuffleBoard()) {
            DataManager.Instance.PlayerData.UpgradesData[2].Amount--;
            UpdateSpecialText(2);

            this.shuffleButton.interactable = false;
        } else if (!canAdd) {
            ShowBuyDialog(2);
        }
    }

    /// <summary>
    /// Joker, candy cane and bomb each go through CheckSpecialsHideSpecialsPanel, which also
    /// disables their button.
    /// </summary>
    public void SpecialJoker() {
        bool canAdd = DataManager.Instance.PlayerData.UpgradesData[3].Amount > 0;
        if (canAdd && gameController.CheckAddJoker()) {
            DataManager.Instance.PlayerData.UpgradesData[3].Amount--;
            UpdateSpecialText(3);
            CheckSpecialsHideSpecialsPanel(jokerButton);
        } else if(!canAdd){
            ShowBuyDialog(3);
        }
    }

    public void SpecialCandyCane() {
        bool canAdd = DataManager.Instance.PlayerData.UpgradesData[4].Amount > 0;
        if (canAdd && gameController.CheckAddCandyCaneExtras()) {
            DataManager.Instance.PlayerData.UpgradesData[4].Amount--;
            UpdateSpecialText(4);
            CheckSpecialsHideSpecialsPanel(candyCaneButton);
        } else if (!canAdd) {
            ShowBuyDialog(4);
        }
    }

    public void SpecialBomb() {
        bool canAdd = DataManager.Instance.PlayerData.UpgradesData[5].Amount > 0;
        if (canAdd && gameController.CheckAddBomb()) {
            DataManager.Instance.PlayerData.UpgradesData[5].Amount--;
            UpdateSpecialText(5);
            CheckSpecialsHideSpecialsPanel(bombButton);
        } else if (!canAdd) {
            ShowBuyDialog(5);
        }
    }

    /// <summary>
    /// Passed to buyItemDialog as the purchase callback by ShowBuyDialog.
    /// </summary>
    public void OnItemBought(int itemId) {
        // Lives return without refreshing a counter. Other ids index specialsTexts directly.
        if (itemId == (int)UpgradeType.Lives) {
            return;
        }

        UpdateSpecialText(itemId);
    }

    /// <summary>
    /// The first page opens the dialog and later pages only swap its content. Listeners are cleared
    /// each step so a click runs just the next page. With {3,4,5}, index 0 shows item 3 and wires
    /// Next to index 1. Index 1 shows item 4 and wires Next to index 2. Index 2 shows item 5 and
    /// raises the index to 3, which equals the length, so the button reads Ok, no listener is
    /// added, and dismissal is re-enabled.
    /// </summary>
    public void ShowIntrosDialog(int[] itemIds, int currentIndex) {
        if  (currentIndex == 0) {
            introSpecialDialog.ShowDialog(specialsIcons[itemIds[currentIndex]], specialsIntroDesc[itemIds[currentIndex]], false, true);
        } else {
            introSpecialDialog.SetDialogInfo(specialsIcons[itemIds[currentIndex]], specialsIntroDesc[itemIds[currentIndex]], false);
        }

        introSpecialDialog.nextButton.onClick.RemoveAllListeners();
        currentIndex++;
        if (currentIndex < itemIds.Length) {
            introSpecialDialog.nextButtonText.text = "Next";
            introSpecialDialog.nextButton.onClick.AddListener(() => {
                ShowIntrosDialog(itemIds, currentIndex);
            });
        } else {
            introSpecialDialog.disableDismiss = false;
            introSpecialDialog.nextButtonText.text = "Ok";
        }
    }

    public void ShowIntroDialog(int itemId) {
        introSpecialDialog.ShowDialog(specialsIcons[itemId], specialsIntroDesc[itemId], false, false);
    }

    public void ShowIntroDialogFrozen() {
        introSpecialDialog.ShowDialog(frozenIcon, frozenDesc, true, false);
    }

    public void ShowIntroSweet() {
        introSpecialDialog.ShowDialog(sugarSweetIcon, sugarSweetDesc, false, false);
    }

    public void ShowIntroSpecial() {
        // A new grid instance is created on every call.
        introSpecialDialog.ShowDialog(Instantiate(specialResultGridPrefab, Vector3.zero, Quaternion.identity), this.specialLevelDesc, false);
    }

    public void ShowBuyDialog(int itemId) {
        buyItemDialog.ShowDialog(specialsIcons[itemId], specialsTitles[itemId], specialsDesc[itemId], itemId, OnItemBought, gameController.GameOver);
    }

    public void ShowLivesDialog() {
        livesDialog.ShowDialog();
    }

    public void DismissBuyDialog() {
        buyItemDialog.DismissDialog();
    }

    /// <summary>
    /// Resets the count so the coroutine activates animators 0, 1 and 2, a quarter second apart.
    /// </summary>
    public void ShowAllStars() {
        currentStarsCount = 0;

        StartCoroutine("CheckCurrentStarsCoroutine", 3);
    }

    /// <summary>
    /// Stars come from moves on bonus levels and from score otherwise. Losing stars triggers exit
    /// right away: with the count at 3 and stars at 1, animators 1 and 2 exit and the count becomes
    /// 1. Gaining stars runs the coroutine: from 1 to 3, animators 1 and 2 activate 0.25s apart.
    /// </summary>
    public void CheckCurrentStars(bool useMoves) {
        int stars = 0;

        if (useMoves) {
            stars = DataManager.Instance.CalcStarsBonusLevel(DataManager.Instance.MaxMoves);
        } else {
            stars = DataManager.Instance.CalcStars(DataManager.Instance.CurrentScore);
        }

        if (stars != currentStarsCount) {
            if (stars < currentStarsCount) {
                for (int i = stars; i < currentStarsCount; i++) {
                    this.starsAnimators[i].SetTrigger("exit");
                }

                currentStarsCount = stars;
            } else if (stars > currentStarsCount) {
                StartCoroutine("CheckCurrentStarsCoroutine", stars);
            }
        }
    }

    private IEnumerator CheckCurrentStarsCoroutine(int currentStars) {
        for (int i = currentStarsCount; i < currentStars; i++) {
            this.starsAnimators[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.25f);
        }

        // The count is updated only after the last activation.
        currentStarsCount = currentStars;
    }

    /// <summary>
    /// Pre-increment means the third call hides the panel; the button is disabled on every call.
    /// </summary>
    public void CheckSpecialsHideSpecialsPanel(Button specialButton) {
        if (++noSpecialsAdded >= 3) {
            CheckHideSpecialsPanel();
        }
        specialButton.interactable = false;
    }

    public void CheckHideSpecialsPanel() {    
        // Only the first call plays the exit animation.
        if (hasSpecialBonus) {
            hasSpecialBonus = false;
            this.bonusPanelAnimator.SetTrigger("exit");
        }
    }

    /// <summary>
    /// Re-enables the button that SpecialShuffleRound disabled.
    /// </summary>
    public void EnableShuffleButton() {
        this.shuffleButton.interactable = true;
    }
}
