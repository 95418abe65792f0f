/*
 * Main menu buttons start Level1, swap the credits panel with the options panel, or quit the
 * application.
 */
using UnityEngine;

public class MainMenuScript : MonoBehaviour {

	public GameObject _credits;
	public GameObject _options;

	private bool _inCredits;
	void Start () {
		// Undoes the zero time scale that a paused or finished game leaves behind.
		Time.timeScale = 1;
	}

	public void playGame () {
		Application.LoadLevel ("Level1");
	}

	public void credits() {
		_inCredits = !_inCredits;
		_options.SetActive (!_inCredits);
		_credits.SetActive (_inCredits);
	}

	public void exit () {
		if (!_inCredits) {
			Application.Quit ();
		} else {
			credits ();
		}
	}
}
