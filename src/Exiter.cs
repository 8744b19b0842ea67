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
		// Subscribed in OnEnable, so each re-enable adds another handler.
		pauseAction.Enable();
		pauseAction.performed += OnExit;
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
