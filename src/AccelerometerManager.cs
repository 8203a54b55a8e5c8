/*
 * Smooths the accelerometer reading every frame and rotates it by a stored calibration. While tilt
 * control is selected in game and no controller is active, the x component drives the touch
 * horizontal axis.
 */
using UnityEngine;

public class AccelerometerManager : MonoBehaviour
{
	public static AccelerometerManager Instance;

	public float LerpSpeed = 20;

	public Vector3 RawSmoothedAngle {get; private set;}
	private Matrix4x4 CalibrationMatrix;

	void Awake()
	{
        Instance = this;
    }

	public void SetCalibrationAngle()
	{
		GetAngle(true);
		Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0, 0, -1), RawSmoothedAngle);
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, Vector3.one);
        // Keeping the inverse makes a later reading equal to the calibrated one map onto the (0,
        // 0, -1) direction.
        CalibrationMatrix = matrix.inverse;
    }

	public Vector3 GetAngle(bool DoInstant = false)
	{
        //Smooth the angle
        Vector3 NewAngle = Vector3.Lerp(RawSmoothedAngle, Input.acceleration, DoInstant? 1 : LerpSpeed * Time.unscaledDeltaTime);

        // When z is positive, a negative y becomes -1 and any other y becomes 2y + 1, so 0.2 gives
        // 1.4; the adjusted value also seeds the next frame's smoothing.
        NewAngle.y = (NewAngle.z > 0) ? (NewAngle.y < 0) ? NewAngle.y - (1 + NewAngle.y) : NewAngle.y + (1 + NewAngle.y) : NewAngle.y;
        RawSmoothedAngle = NewAngle;
        return CalibrationMatrix.MultiplyVector(RawSmoothedAngle);
    }

	public void Update()
	{
        if (GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Tilt) { return; }
        if (!ScreenManager.Instance.IsIngame()) { return; }
        if (InputManager.Instance.IsControllerActive) { return; }

		Vector3 FinalAngle = GetAngle();
		InputManager.Instance.SetAxis("Horizontal_TouchInput", FinalAngle.x);
    }
}
