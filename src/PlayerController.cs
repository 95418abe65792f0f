using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flies the bird with forces from two separately driven wings; also runs pause, victory and
/// game-over screens.
/// </summary>
public class PlayerController : MonoBehaviour {

	// Public variables, visible in the Editor
	public float _wingSmoothnessFactor = 10f;
	public float _liftOnFlap = 20f;
	public float _forwardMotionOnFlap = 5f;
	public float _lateralMotionOnFlap = 5f;
	public float _maxForwardSpeed = 20f;
	public float _maxVerticalSpeed = 50f;
	public float _verticalLimit = 200f;
	public GameObject _rightWingPivot;
	public GameObject _leftWingPivot;
	public GameObject _uiCanvas;

	// SFX sources
	private AudioSource _rightWingSoundSource;
	private AudioSource _leftWingSoundSource;

	// Instances of EventSystem to make button input possible
	public GameObject _eventSystem;

	// Angles of the wing pivots
	private float _rightWingAngle = 0;
	private float _leftWingAngle = 0;

	private float _initialZPosition;

	private bool _isPaused = false;

	void Start () {
		// Initialize variables
		_initialZPosition = this.gameObject.transform.position.z;
		_rightWingSoundSource = _rightWingPivot.transform.Find("wing").GetComponent<AudioSource>();
		_leftWingSoundSource = _leftWingPivot.transform.Find("wing").GetComponent<AudioSource>();
	}
	
	void Update () {
		// Read outside the pause check so the pause button can also unpause.
		getButtonInput ();
		// Process movement if game is not paused
		if (!_isPaused) {
			getLeftInput ();
			getRightInput ();
			fastDescent ();
			clampVelocity ();
		}

		updateUI ();
	}
	
	void getLeftInput() {
		var LX = Input.GetAxis ("LeftHorizontal");
		// Stick and keyboard axes add up; the clamp caps their sum at full deflection.
		var LY = Mathf.Clamp(Input.GetAxis ("LeftVertical") + Input.GetAxis("KBLeft"), -1, 1);

		// If joystick is pressed as far as possible to the right, gets the desired angle
		if (LX > 0.4) {
			// LX = 1, LY = 1 gives 45 degrees.
			_leftWingAngle = Mathf.Rad2Deg * Mathf.Atan2(LY, LX);
		// We would rarely want to flap our wings downwards or upwards completely, so
		// let's restrict these movements as well
		} else if (LY >= 0.1 || LY <= -0.1) {
			_leftWingAngle = LY < 0? -75: 75;
		// By default, if the joystick isn't in use and no key is pressed,
		// we'll set the wing to steady angle (0 degrees)
		} else {
			_leftWingAngle = 0; 
		}

		//Get the angle of outdent of the wings.
		var localAngle = _leftWingPivot.transform.localEulerAngles;

		//Smooth the angle change of wings
		var flapDist = Mathf.LerpAngle(localAngle.x,  _leftWingAngle, Time.deltaTime * _wingSmoothnessFactor);
		// With factor 10 at 60 fps each frame covers about 17% of the remaining angle, the short
		// way round.
		_leftWingPivot.transform.localEulerAngles = new Vector3(flapDist, 0, 0);
		
		var flapAmount = flapDist - localAngle.x;
		// If the wing is flapping upwards
		if (flapAmount > 0) {
			// Apply upwards force
			applyFlapForce(flapAmount);
		
			// Apply lateral motion force
			// Calculate how much we want to travel laterally
			var localVel = flapAmount/Mathf.PI;
			// The left wing pushes along +x and the right along -x, so flapping one wing more
			// steers sideways.
			var lateralVelocity = new Vector3(localVel * _lateralMotionOnFlap * Time.deltaTime, 0, 0);
		
			this.gameObject.rigidbody.AddForce(lateralVelocity);
		}
		
	}
	

	
	void getRightInput() {
		var RX = Input.GetAxis ("RightHorizontal");
		var RY = Mathf.Clamp(Input.GetAxis ("RightVertical") + Input.GetAxis("KBRight"), -1, 1);
		
		// If joystick is pressed as far as possible to the left, get the desired angle
		if (RX > 0.4) {
			_rightWingAngle = Mathf.Rad2Deg * Mathf.Atan2(RY, RX);
		// We would rarely want to flap our wings downwards or upwards completely, so
		// let's restrict these movements as well
		} else if (RY >= 0.1 || RY <= -0.1) {
			_rightWingAngle = RY < 0? -75: 75;
		// By default, if the joystick isn't in use and no key is pressed,
		// we'll set the wing to steady angle (0 degrees)
		} else {
			_rightWingAngle = 0; 
		}
		
		//Get the angle of outdent of the wings.
		var localAngle = _rightWingPivot.transform.localEulerAngles;
		
		//Smooth the angle change of wings
		var flapDist = Mathf.LerpAngle(localAngle.x,  _rightWingAngle, Time.deltaTime * _wingSmoothnessFactor);
		_rightWingPivot.transform.localEulerAngles = new Vector3( flapDist, 0, 0);
		
		var flapAmount = flapDist - localAngle.x;
		// IF the wing is flapping upwards
		if (flapAmount < 0) {
			// Apply upwards force
			applyFlapForce(-flapAmount);
			
			// Apply lateral motion force
			// Calculate lateral travel distance
			var localVel = -flapAmount/Mathf.PI;
			var lateralVelocity = new Vector3(-localVel * _lateralMotionOnFlap * Time.deltaTime, 0, 0);
			
			this.gameObject.rigidbody.AddForce(lateralVelocity);
		}
	}
	
	// Apply the upwards and forwards forces
	void applyFlapForce(float flapDist) {
		// Scale the flap distance down by PI
		var localVel = flapDist/Mathf.PI;

		// If you are already at vertical limit, limit the flap.
		var upwardsSpeed = this.gameObject.transform.position.y>_verticalLimit? 0.01f*localVel * _liftOnFlap * Time.deltaTime: localVel * _liftOnFlap * Time.deltaTime;

		// Only lift is cut to 1% above _verticalLimit; forward thrust stays full.
		var forwardSpeed = localVel * _forwardMotionOnFlap * Time.deltaTime;
		var velocity = new Vector3(0, upwardsSpeed, forwardSpeed);
		this.gameObject.rigidbody.AddForce(velocity);
	}
	
	// Check if the pause button is pressed.
	void getButtonInput() {
		// Time stopped while not paused means victory or game over; pausing then does nothing.
		if (Input.GetButtonDown ("Pause") && (_isPaused || Time.timeScale > 0)) {
			_isPaused = !_isPaused;
			// At timeScale 0 physics stops, but Update keeps polling input.
			Time.timeScale = _isPaused ? 0: 1;
			_uiCanvas.transform.FindChild("PauseMenu").gameObject.SetActive(_isPaused);
		}
	}
	
	// Apply fast downward motion if both joysticks are at extreme positions
	void fastDescent () {
		// Exact equality holds for the fixed ±75 fallback angles: left input down, right up,
		// little horizontal.
		if (_leftWingAngle == -75f && _rightWingAngle == 75f) {
			// Four times the flap lift: with the default 20, -80 scaled by frame time.
			var velocity = new Vector3(0, -4*_liftOnFlap*Time.deltaTime, 0);
			this.gameObject.rigidbody.AddForce(velocity);
		}
	}
	
	void clampVelocity () {
		// Forward speed is kept in 0.._maxForwardSpeed so the bird never moves back along z; x is
		// left free.
		this.gameObject.rigidbody.velocity = new Vector3(
			this.gameObject.rigidbody.velocity.x,
			Mathf.Clamp(this.gameObject.rigidbody.velocity.y, -_maxVerticalSpeed, _maxVerticalSpeed),
			Mathf.Clamp(this.gameObject.rigidbody.velocity.z, 0, _maxForwardSpeed)
		);
	}
	
	void updateUI() {
		Text DistanceText = _uiCanvas.transform.FindChild("DistanceText").gameObject.GetComponent<Text>();
		// World z divided by 10 and truncated: 125 units travelled shows 12 meters.
		DistanceText.text = "Traversed: "+(int)((this.gameObject.transform.position.z-_initialZPosition)/10)+" meters!";
	}
	
	// Check if the bird has hit something. Collision with the target shows the victory menu,
	// collision with any other object shows the game over menu
	void OnCollisionEnter (Collision collision) {
		// Any collider not tagged Target ends the game.
		if (collision.transform.tag == "Target") {
			doVictory();
		} else {
			doGameOver();
		}
	}
	
	void doVictory() {
		Time.timeScale = 0;
		
		GameObject VictoryMenu = _uiCanvas.transform.FindChild ("VictoryMenu").gameObject;
		VictoryMenu.SetActive (true);
	}

	void doGameOver() {
		this.gameObject.GetComponent<AudioSource>().Play();

		Time.timeScale = 0;
		
		GameObject GameoverMenu = _uiCanvas.transform.FindChild ("GameoverMenu").gameObject;
		GameoverMenu.SetActive (true);
		GameoverMenu.transform.FindChild("Highscore").GetComponent<Text>().text = "You got as far as " + (int)((this.gameObject.transform.position.z-_initialZPosition)/10) + "m";
	}

	public void UnPause () {
		_isPaused = false;
		Time.timeScale = 1;
		_uiCanvas.transform.FindChild("PauseMenu").gameObject.SetActive(_isPaused);
	}

	public void Retry () {
		// timeScale outlives the scene load, so it is reset or the reloaded level would start
		// frozen.
		Time.timeScale = 1;
		Application.LoadLevel (Application.loadedLevel);
	}

	public void goToMenu () {
		Application.LoadLevel ("MainMenu");
	}

}
