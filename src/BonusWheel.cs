/*
 * Runs a bonus wheel dialog that picks its prize before the wheel is drawn turning. ShowDialog
 * activates the object, and OnEnable resets the flags and rotation. StartSpin then rolls a
 * weighted sector and starts the WheelAccelRotation coroutine, which keeps turning the wheel one
 * revolution per second. A press on the spin button sets doBreak, so the coroutine eases the wheel
 * onto the chosen sector and onStop sets collectPrize. The next press pays that sector through
 * GivePowerUp, which saves the data and closes the dialog. The PauseDialog.NoDialogs counter is
 * shared with the other dialogs, and the background is hidden only when it drops to zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class BonusWheel : MonoBehaviour {
	
	[SerializeField]
	private GameObject jackPotText;
	
	[SerializeField]
	private Button toggleSpinButton;

	private bool doBreak = false;
	private bool startBreak = false;

	[SerializeField]
	private Text livesText;

	[SerializeField]
	private Text coinsText;

	public float maxRotAngle = 190f;

	[SerializeField]
	private GameObject wheelObject;

	private bool doSpin = true;

	private bool isSpinning = false;

	private bool collectPrize = false;

	/// <summary>
	/// Percentage bands for sectors 0 to 7, each taken as lower inclusive and upper exclusive.
	/// Their widths are 7, 20, 30, 1, 10, 10, 7 and 15. Unity's float Random.Range can return
	/// exactly 100, so the last upper bound sits just above 100 to keep that roll in sector 7.
	/// </summary>
	private float[][] indexChances = new float[][] 
		{
		new float[] {0,7},
		new float[] {7,27},
		new float[] {27,57},
		new float[] {57,58}, //jackpot
		new float[] {58,68},
		new float[] {68,78},
		new float[] {78,85},
		new float[] {85,100.001f}
	};

	/// <summary>
	/// Indexed by sector number in onStop, so this array needs one sprite per sector in the same
	/// order.
	/// </summary>
	[SerializeField]
	private Sprite[] winSprites;

	[SerializeField]
	private Text buttonText;

	[SerializeField]
	private Image winImage;

	[SerializeField]
	private GameObject imageConatainer;

	private int winIndex = 0;

	private float wheelSpinAngle = 0;

	private float[][] indexAngles;

	private int selectedIndex = 0;

	[SerializeField]
	private GameObject DialogBg;
	
	void Awake(){
		
		// Splits the wheel into 8 sectors of 45 degrees each. For example, sector 2 spans 90 to
		// 135.
		indexAngles = new float[8][];
		for (int i=0;i<8;i++) 
		{
			indexAngles[i] = new float[2];
			indexAngles[i][0] = i*45;
			indexAngles[i][1] = (i+1)*45;
		}
	}
	
	void OnEnable()
	{
		doSpin = true;
		doBreak = false;
		startBreak = false;
		isSpinning = false;
		
		collectPrize = false;
		wheelObject.transform.rotation = Quaternion.identity;
		toggleSpinButton.gameObject.SetActive(true);
	}

	public void StartSpin()
	{		
		isSpinning = true;

		int index = 0;
		float offsetchance = Random.Range(0f,100f);
		for (int i=0;i<indexChances.Length;i++){
			if (offsetchance >= indexChances[i][0] && offsetchance < indexChances[i][1]){
				index = i;
				break;
			}
		}
			
		selectedIndex = index;
		
		// A random angle within the sector, shifted back half a sector, lands within 22.5 degrees
		// of index*45. For sector 0 the range is -22.5 to 22.5, and a negative value such as -10
		// wraps to 350.
		float rot = Random.Range(indexAngles[index][0],indexAngles[index][1]);
		rot -= 22.5f;
		if (rot < 0){
			rot = 360 + rot;
		}
		
		wheelSpinAngle = rot;
		
		StartCoroutine("WheelAccelRotation");
	}

	public delegate void OnSpinClicked();
	public event OnSpinClicked onSpinClickedEvent;
	
	public void SpinToggle(){
		// The first press asks the wheel to stop and uses up one wheel spin. Once
		// none are left, the wheel time is recorded. After the wheel stops, the next press
		// collects the prize.
		if (!collectPrize && !doBreak){
			doBreak = true;
			toggleSpinButton.gameObject.SetActive(false);

			if (DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.WheelSpin].Amount > 0) {
				DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.WheelSpin].Amount--;
				DataManager.Instance.InvalidateData();
			}
			
			if (DataManager.Instance.PlayerData.UpgradesData[(int)UpgradeType.WheelSpin].Amount <= 0){
				DataManager.Instance.SetLastWheelTime(DataManager.Instance.GetCurrentTime());
			}

			if (onSpinClickedEvent != null) {
				onSpinClickedEvent();
			}
		}
		else if (collectPrize) {
			
			switch (selectedIndex){

				// Sector numbers map to UpgradesData slots. Only case 2 names its slot by type;
				// case 3 pays credits rather than an upgrade.
				case 0: 
					GivePowerUp(1,false);
					break;
				case 1:
					GivePowerUp(3,false);
					break;
				case 2:
					GivePowerUp((int)UpgradeType.Lives,false);
					break;
				case 3:
					GivePowerUp(0,true);// jackpot
					break;
				case 4:
					GivePowerUp(2,false);
					break;
				case 5:
					GivePowerUp(5,false);
					break;
				case 6:
					GivePowerUp(0,false);
					break;
				case 7:
					GivePowerUp(4,false);
					break;
			}
		}
	}
	
	public void ShowDialog()
	{
		imageConatainer.SetActive(false);
		PauseDialog.NoDialogs++;
		// The object is activated before StartSpin because OnEnable resets doSpin to true, which
		// the coroutine loop needs, and a coroutine cannot start on an inactive object.
		gameObject.SetActive(true);
		DialogBg.SetActive(true);
		buttonText.text = "Stop";
		StartSpin ();
	}
	
	public void HideDialog()
	{
		if (jackPotText.activeInHierarchy)
		{
			jackPotText.SetActive (false);
		}
		// The shared counter drops on every hide, and only the last open dialog turns the
		// background off.
		if (--PauseDialog.NoDialogs <= 0)
		{
			DialogBg.SetActive(false);
		}
		
		GetComponent<Animator>().SetTrigger ("exit");
	}
	
	IEnumerator WheelAccelRotation(){

		Quaternion finalRotation = Quaternion.AngleAxis(wheelSpinAngle,Vector3.forward);

		bool hasReset = false;
		float breakDistance = 725.3911f;

		float differance = breakDistance - wheelSpinAngle;
		if (differance < 0) {
			differance = Mathf.Abs(differance);
			float reminder = differance % 360;

			int q = (int)differance / 360;
			differance = q*360 + (360 - reminder);
		}

		float startTime = Time.time;

		
		Quaternion startRotation = wheelObject.transform.rotation;

		UnclampedRotation finalRotationUnclamped = new UnclampedRotation();
		finalRotationUnclamped.angles = new Vector3(0,0,-wheelSpinAngle);

		UnclampedRotation dummyfinalRotationUnclamped = new UnclampedRotation();
		dummyfinalRotationUnclamped.angles = new Vector3(0,0,-360);

		float fraction = 0;
		float fractionAccel = 1f/1f;
		bool startBreak = false;

		// In the free-spin phase, fraction is the elapsed time clamped to one, so each second
		// lerps the wheel from its start through a full -360 turn. When fraction reaches one, the
		// cycle restarts a frame back. The first restart after a stop press sets hasReset.
		while(doSpin)
		{

			if (startBreak) {
				// Braking closes a share of the remaining gap to 1 each frame, about deltaTime of
				// it. At 60 fps that is roughly 1.7%, so the wheel slows smoothly toward
				// -wheelSpinAngle.
				fraction = Mathf.Lerp(fraction, 1,fractionAccel*Time.deltaTime);
				wheelObject.transform.rotation = UnclampedRotation.Lerp(startRotation,finalRotationUnclamped,fraction);

				// Stops once the wheel is within 0.2 degrees of the target, since the eased
				// fraction only approaches 1 and may never reach it exactly.
				if (Quaternion.Angle(wheelObject.transform.rotation,Quaternion.Euler(finalRotationUnclamped.angles)) <= 0.2f){
					doSpin = false;
				}
			}
			else {
				fraction = Mathf.Lerp(0, 1,fractionAccel*(Time.time-startTime));

				if (fraction >= 1){
					startTime = Time.time-Time.deltaTime;
					fraction = Mathf.Lerp(0, 1,fractionAccel*(Time.time-startTime));

					if (doBreak){
						hasReset = true;
					}
				}

				wheelObject.transform.rotation = UnclampedRotation.Lerp(startRotation,dummyfinalRotationUnclamped,fraction);
				
				// Braking begins partway through the revolution after the stop press. For
				// wheelSpinAngle 350 that happens at fraction 0.972, and the current rotation
				// becomes the braking start.
				if (hasReset && fraction >= Mathf.Abs(wheelSpinAngle/360f)){

					startRotation = wheelObject.transform.rotation;
					startTime = Time.time;

					startBreak = true;
					fraction = 0;
				}
			}
		
			yield return 0;
		}
		
		onStop(wheelSpinAngle);
		
	}
	
	private void onStop(float offsetAngle){

		toggleSpinButton.gameObject.SetActive(true);
		winIndex = selectedIndex;

		if (selectedIndex == 3)
		{
			jackPotText.SetActive(true);
		}

		// winIndex copies selectedIndex, so the shown sprite matches the sector that GivePowerUp
		// will pay.
		winImage.sprite = winSprites[winIndex];

		imageConatainer.SetActive(true);

		collectPrize = true;

		buttonText.text = "Collect";

		AudioManager.Instance.PlayChocolateWheel ();
	}

	public void GivePowerUp(int index, bool jackPot){

		if (!jackPot) {
			// Only lives refresh livesText.
			DataManager.Instance.PlayerData.UpgradesData[index].Amount ++;
			
			if (index == (int)UpgradeType.Lives)
			{
				livesText.text = ""+DataManager.Instance.PlayerData.UpgradesData[index].Amount;
			}
		}
		else {
			float oldCoinsCount = DataManager.Instance.PlayerData.Credits;
			// The jackpot adds 50 credits. The label shows the value read before the add, plus 50.
			DataManager.Instance.PlayerData.Credits += 50;
			oldCoinsCount += 50;
			coinsText.text = ""+oldCoinsCount;
		}

		// Both branches save the changed data before the dialog closes.
		DataManager.Instance.InvalidateData();

		HideDialog ();
	}
}
