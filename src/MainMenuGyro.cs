/*
 * Turns the object toward the device roll read from the gyroscope. Start asks for 60 gyro updates
 * a second if the device has a gyroscope. Update keeps a fixed 90° X angle and adds the roll as Y,
 * in the main menu or everywhere when onlyInMainMenu is false.
 */
using UnityEngine;

public class MainMenuGyro : MonoBehaviour
{
	private Gyroscope gyro;
	public bool controlledByGyro;
	public bool onlyInMainMenu;
    private Vector3 angleTarget;
	
	public float rollAngle, tiltAngle;
	
	// Use this for initialization
	void Start ()
	{
		controlledByGyro = SystemInfo.supportsGyroscope;	
		if(controlledByGyro)
		{
			gyro = Input.gyro;
			gyro.updateInterval = 1f/60;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(controlledByGyro && gyro != null)
		{
			rollAngle = 270 - gyro.attitude.eulerAngles.z;
			tiltAngle = (Mathf.Repeat(gyro.attitude.eulerAngles.y + 180, 360) - 180f) / 180;
		}

        angleTarget = 90 * Vector3.right;

        if (GameState.GetCurrentState() == GameStates.MainMenu || !onlyInMainMenu) {
            angleTarget.y = rollAngle;
        }

		transform.localEulerAngles = angleTarget;
	}
}
