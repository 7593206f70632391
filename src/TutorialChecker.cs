/*
 * Hides the main menu, then shows the tutorial on first use and the normal screen after that.
 */
using System;
using UnityEngine;


[Serializable]
public partial class TutorialChecker : MonoBehaviour {
	public GameObject GOMainMenu;
	public GameObject GOTutorial;
	public GameObject GOWideTutorial;
	public GameObject GONormalScreen;
	
	public virtual void OnClick() {
		if (PlayerPrefs.HasKey("TutorialShown")) {
			GOMainMenu.SetActive (false);
			this.GONormalScreen.SetActive(true);
		} else {
			GOMainMenu.SetActive (false);
			// A 4:3 screen (1.333) gets the regular tutorial, while wider ones such as 16:9 (1.78)
			// get the wide version.
			if (Screen.width * 1f / Screen.height <= 1.34f)
				GOTutorial.SetActive(true);
			else {
				GOWideTutorial.SetActive(true);
			}
			PlayerPrefs.SetInt("TutorialShown", 1);
		}
	}
}
