/*
 * Drives the title screen. It restores the music and sound toggles from PlayerPrefs and opens the
 * training map or the level menu. When a wave is stored it offers to resume, and it asks before
 * quitting on Escape. state remembers which entry button opened the resume panel so clickCancel
 * knows whether to go to Map or MapMenu; clickOk goes to Tower in both cases.
 */
using UnityEngine;
using Assets.Scripts.Util;
using UnityEngine.UI;

public class StartManager : MonoBehaviour
{
	public GameObject pnConfirm;
	public Image imgLoading;
	public GameObject pnResume;

	public Button btnCancel;
	public Button btnOk;
	public Button btnClose;
	public Button btnBackSound;
	public Button btnSound;

	/// <summary>
	/// 0 after clickTrain, 1 after clickLoadMapMenu; read only by clickCancel.
	/// </summary>
	private int state;

	public GameObject clickSound;
	public GameObject bgSound;

	// Use this for initialization
	void Start ()
	{
		// For both BGSound and MusicSound, 0 means on and any other value means off; the button
		// sprites mirror that.
		if (PlayerPrefs.GetInt ("BGSound") == 0) {
			btnBackSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_music");
			bgSound.GetComponent<AudioSource>().volume = 1;
		} else {
			btnBackSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_music_off");
			bgSound.GetComponent<AudioSource>().volume = 0;
		}

		if (PlayerPrefs.GetInt ("MusicSound") == 0) {
			btnSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_sound");
		} else {
			btnSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_sound_off");
		}
		pnConfirm.SetActive (false);
		imgLoading.gameObject.SetActive (false);
		pnResume.SetActive (false);
		Global.showBanner ();
	}
	void Update () { 
		if (Input.GetKeyDown (KeyCode.Escape)) {
			pnConfirm.SetActive(true);
		}
	}
	/// <summary>
	/// Global.showFullScreen is called before the application quits.
	/// </summary>
	public void clickYes() {
		Global.showFullScreen ();
		AudioManager.PlaySound (clickSound);
		Application.Quit ();
	}
	public void clickNo() {
		AudioManager.PlaySound (clickSound);
		pnConfirm.SetActive (false);
	}

	public void clickClose() {
		AudioManager.PlaySound (clickSound);
		pnResume.SetActive (false);
	}

	/// <summary>
	/// Discards the stored wave and goes to the screen picked by the button that opened the panel.
	/// </summary>
	public void clickCancel() {
		AudioManager.PlaySound (clickSound);
		imgLoading.gameObject.SetActive (true);
		pnResume.SetActive (false);
		PlayerPrefs.SetString ("wave", string.Empty);
		if (state == 0) {
			Application.LoadLevel ("Map");			
		} else {
			Application.LoadLevel ("MapMenu");	
		}

	}

	public void clickOk() {
		AudioManager.PlaySound (clickSound);
		imgLoading.gameObject.SetActive (true);
		pnResume.SetActive (false);
		Application.LoadLevel ("Tower");
	}

	public void clickTrain() {
		AudioManager.PlaySound (clickSound);
		state = 0;
		// Set before either branch, so resuming through clickOk also uses the training map.
		Global.Map = "train";
		if (!PlayerPrefs.GetString("wave").Equals(string.Empty)) {
			pnResume.SetActive(true);
		} else {
			imgLoading.gameObject.SetActive (true);
			Application.LoadLevel ("Map");
		}
	}

	public void clickLoadMapMenu() {
		AudioManager.PlaySound (clickSound);
		state = 1;
		if (!PlayerPrefs.GetString("wave").Equals(string.Empty)) {
			pnResume.SetActive(true);
		} else {
			imgLoading.gameObject.SetActive (true);
			Application.LoadLevel ("MapMenu");
		}
	}

	/// <summary>
	/// Flips the stored flag, sprite and background volume together so they stay in step.
	/// </summary>
	public void clickBGSound() {
		AudioManager.PlaySound (clickSound);
		if (PlayerPrefs.GetInt ("BGSound") == 0) {
			PlayerPrefs.SetInt ("BGSound", 1);
			btnBackSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_music_off");
			bgSound.GetComponent<AudioSource>().volume = 0;
		} else {
			PlayerPrefs.SetInt ("BGSound", 0);
			btnBackSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_music");
			bgSound.GetComponent<AudioSource>().volume = 1;
		}
	}

	/// <summary>
	/// Only the flag and sprite change here; StartRunning reads the flag before playing its effect
	/// sound.
	/// </summary>
	public void clickMusicSound() {
		AudioManager.PlaySound (clickSound);
		if (PlayerPrefs.GetInt ("MusicSound") == 0){
			PlayerPrefs.SetInt ("MusicSound", 1);
			btnSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_sound_off");
		} else {
			PlayerPrefs.SetInt ("MusicSound", 0);
			btnSound.GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/StartBackground", "ic_sound");
		}
	}
}
