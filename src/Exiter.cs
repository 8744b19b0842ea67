using UnityEngine;
using UnityEngine.InputSystem;

public class Exiter : MonoBehaviour
{
	/// <summary>
	/// First instance persists across scenes; later copies destroy themselves in Start.
	/// </summary>
	public static Exiter instance { get; private set; }

	public InputAction pauseAction;

	private void OnExit(InputAction.CallbackContext context)
	{
		SceneFader.Instance.LoadScene("Menu");
	}

	private void OnEnable()
	{
		// Subscribed in OnEnable and released in OnDisable, so a re-enable adds no second handler.
		pauseAction.Enable();
		pauseAction.performed += OnExit;
	}

	private void OnDisable()
	{
		// A copy destroyed in Start leaves no handler on its action.
		pauseAction.performed -= OnExit;
		pauseAction.Disable();
	}

	private void Start()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
