/*
 * Handlers for menu buttons: each resets Time.timeScale to 1 so a paused game runs again, then
 * loads a scene by name or hides its own object.
 */
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

public class StartClick : MonoBehaviour {

    public void clickMap(string map) {
        Time.timeScale = 1;
        // Other scripts read Global.Map after the load; moveCamera.Start picks its zoom factor
        // from it.
        Global.Map = map;
        Application.LoadLevel("Map");
    }

    public void clickMap(){
        Time.timeScale = 1;
        Application.LoadLevel("Map");
    }

    public static void clickLoadMap() {
        Time.timeScale = 1;
        Application.LoadLevel("MapMenu");
    }

    public void clickClose() {
        Time.timeScale = 1;
        gameObject.SetActive(false);
    }

    public static void clickResetMap() {
        PlayerPrefs.SetString("wave", string.Empty);
        Time.timeScale = 1;
        Application.LoadLevel("Map");
    }

    public void clickLoadStart() {
        Time.timeScale = 1;
        Application.LoadLevel("Start");
    }

    public void clickLoadTower(){
        Time.timeScale = 1;
        Application.LoadLevel("Tower");
    }
}
