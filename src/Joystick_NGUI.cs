/*
 * On-screen NGUI joystick. Drag deltas add up into an offset, and the knob sprite follows that
 * offset within a circle of radius MoveDistance. The offset, as a fraction of MoveDistance, is
 * written to the touch input axes, and releasing the drag recenters the knob.
 */
using UnityEngine;

public class Joystick_NGUI : MonoBehaviour
{
	public static Joystick_NGUI Instance;

	public GameObject JoystickObject;
	UISprite JoystickSprite;

	public float LerpSpeed = 10.0f;
	public float MoveDistance = 50.0f;

	Vector2 CurPos = Vector2.zero;

	bool isEnabled = true;
	bool _isStalled = false;

	Vector2 _PercentMovement = Vector2.zero;
	public Vector3 PercentMovement
	{
		get
		{
			return _PercentMovement;
		}
		private set
		{
			_PercentMovement = value;
		}
	}

	public bool isStalled
	{
		get
		{
			return _isStalled;
		}
		set
		{
			_isStalled = value;
		}
	}

	/// <summary>
	/// A second instance destroys its own GameObject; the first one stays in Instance.
	/// </summary>
	void Awake()
	{
		if (!Instance)
		{
			Instance = this;
		}
		else
		{
			Debug.LogWarning("Joystick_NGUI has been used multiple times!");
			Destroy(gameObject);
		}

		JoystickSprite = JoystickObject.GetComponent<UISprite>();

		if (!JoystickSprite)
		{
			Debug.LogWarning("Failed to find the Joystick UISprite!", gameObject);
		}
	}

	void ToggleJoystickControl(bool active)
	{
		isEnabled = active;
		JoystickSprite.enabled = active;
	}

	void OnDrag(Vector2 Movement)
	{
		if (!isEnabled)
		{
			return;
		}

		// CurPos keeps the unclamped sum, so after dragging past the edge the finger must come
		// back past it before the knob moves.
		CurPos += Movement;
		SetPosition(CurPos);
	}

	void OnDragEnd()
	{
		if (!isEnabled)
		{
			return;
		}

		ResetPosition();
	}

	public void ResetPosition()
	{
		SetPosition(Vector2.zero);
		CurPos = Vector2.zero;
	}

	/// <summary>
	/// With isPercentage, the input is a fraction of MoveDistance; e.g. (0.5, -1) with MoveDistance
	/// 50 becomes (25, -50).
	/// </summary>
	public void SetPosition(Vector2 Position, bool isPercentage = false)
	{
		if (isPercentage)
		{
			Position = new Vector2(Position.x * MoveDistance, Position.y * MoveDistance);
		}

		if (isStalled)
		{
			// While stalled, any downward offset is zeroed when MoveDistance is positive, leaving
			// only upward and sideways movement.
			Position = new Vector2(Position.x, Position.y / MoveDistance <= 0.0f ? 0.0f * MoveDistance : Position.y);
		}

		Vector3 direction = (Vector2.zero - Position).normalized;
		Vector2 max_direction = new Vector2((direction * MoveDistance).x, (direction * MoveDistance).y);

		// Clamping each axis to the unit direction times MoveDistance caps the length at
		// MoveDistance; e.g. (60, 80) with 50 becomes (30, 40), while (3, 4) is unchanged.
		Position = new Vector2(Mathf.Clamp(Position.x, -Mathf.Abs(max_direction.x), Mathf.Abs(max_direction.x)), Mathf.Clamp(Position.y, -Mathf.Abs(max_direction.y), Mathf.Abs(max_direction.y)));
		PercentMovement = new Vector2(Position.x / MoveDistance, Position.y / MoveDistance);

		JoystickSprite.transform.localPosition = Position;

		InputManager.Instance.SetAxis("Horizontal_TouchInput", PercentMovement.x);
		InputManager.Instance.SetAxis("Vertical_TouchInput", PercentMovement.y);
	}
}
