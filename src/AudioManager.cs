/*
 * A scene-wide sound player. Awake stores itself in the static Instance, so other scripts play
 * effects through AudioManager.Instance without holding a reference. Each PlayX method hands one
 * inspector-assigned object to PlaySound. PlaySound checks the MusicSound preference on every
 * call, so a toggle takes effect on the next sound. A field left unassigned, or an object without
 * an AudioSource, fails only when that sound is played while effects are on.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	/// <summary>
	/// Holds whichever AudioManager woke last; nothing in this class clears it when that object is
	/// destroyed.
	/// </summary>
	public static AudioManager Instance;

	public GameObject VictorySound;
	public GameObject RunningSound;
	public GameObject HorseSound;
	public GameObject BicycleSound;
	public GameObject MotorbikeSound;
	public GameObject TankSound;
	public GameObject LonelySound;
	public GameObject HelicopterSound;
	public GameObject AirPlaneSound;
	public GameObject Helicopter2Sound;
	public GameObject WarningSound;
	public GameObject ClickTowerSound;
	public GameObject BuildSuccessSound;
	public GameObject BuildErrorSound;
	public GameObject BuildingSound;
	public GameObject ArrowSound;
	public GameObject CanonSound;
	public GameObject RocketStartSound;
	public GameObject NuclearStartSound;
	public GameObject FlameSound;
	public GameObject BombSound;
	public GameObject RocketSound;
	public GameObject NuclearSound;
	public GameObject ArrowFrozenSound;
	public GameObject ArrowFlameSound;
	public GameObject EagleSound;

	void Awake () {
		Instance = this;
	}

	// Plays the object's AudioSource while effects are on (MusicSound 0).
	public static void PlaySound (GameObject sound) {
		// PlayerPrefs.GetInt gives 0 for a key that was never saved, so effects play until a
		// player turns them off.
		if (PlayerPrefs.GetInt("MusicSound") == 0) {
			// AudioSource.Play restarts the clip from its beginning if that source is already
			// playing, so rapid calls cut the sound off rather than layering it.
			sound.GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Each wrapper takes no arguments and differs from the others only in the field it passes, so
	/// every one of them follows the PlaySound rules above.
	/// </summary>
	public void PlayVictory () { PlaySound(VictorySound); }
	public void PlayRunning () { PlaySound(RunningSound); }
	public void PlayHorse () { PlaySound(HorseSound); }
	public void PlayBicycle () { PlaySound(BicycleSound); }
	public void PlayMotorbike () { PlaySound(MotorbikeSound); }
	public void PlayTank () { PlaySound(TankSound); }
	public void PlayLonely () { PlaySound(LonelySound); }
	public void PlayHelicopter () { PlaySound(HelicopterSound); }
	public void PlayAirPlane () { PlaySound(AirPlaneSound); }
	public void PlayHelicopter2 () { PlaySound(Helicopter2Sound); }
	public void PlayWarning () { PlaySound(WarningSound); }
	public void PlayClickTower () { PlaySound(ClickTowerSound); }
	public void PlayBuildSuccess () { PlaySound(BuildSuccessSound); }
	public void PlayBuildError () { PlaySound(BuildErrorSound); }
	public void PlayBuilding () { PlaySound(BuildingSound); }
	public void PlayArrowSound () { PlaySound(ArrowSound); }
	public void PlayCanon () { PlaySound(CanonSound); }
	public void PlayRocketStart () { PlaySound(RocketStartSound); }
	public void PlayNuclearStart () { PlaySound(NuclearStartSound); }
	public void PlayFlame () { PlaySound(FlameSound); }
	public void PlayBomb () { PlaySound(BombSound); }
	public void PlayRocket () { PlaySound(RocketSound); }
	public void PlayNuclear () { PlaySound(NuclearSound); }
	public void PlayArrowFrozen () { PlaySound(ArrowFrozenSound); }
	public void PlayArrowFlame () { PlaySound(ArrowFlameSound); }
	public void PlayEagle () { PlaySound(EagleSound); }
}
