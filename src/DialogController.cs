/*
 * Shows one message at a time in a child TextMeshPro label. ShowText scales the box in along
 * appearCurve, then types the text out, and HideText shrinks the box to zero. The shown flag makes
 * later ShowText calls return false until HideText is called, which lets callers tell whether
 * their text was accepted.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class DialogController : MonoBehaviour
{
	[SerializeField] private float showTime = 0.25f;
	[SerializeField] private AnimationCurve appearCurve;

	[SerializeField] private float printTextSpeed = 1;

	private TextMeshProUGUI tmp;

	private bool shown;

	public bool ShowText(string text)
	{
		if (shown)
		{
			return false;
		}

		// Stops a hide that is still running so it does not shrink the box during the new show.
		StopAllCoroutines();
		tmp.text = "";

		shown = true;

		StartCoroutine(ShowRoutine(text));

		return true;
	}

	public void HideText()
	{
		shown = false;

		StartCoroutine(HideRoutine());
	}

	private IEnumerator ShowRoutine(string text)
	{
		float start = Time.time;
		float passed = 0;

		while (passed < showTime)
		{
			passed = Time.time - start;

			float t = passed / showTime;

			transform.localScale = Vector3.one * appearCurve.Evaluate(t);

			yield return new WaitForEndOfFrame();
		}
		transform.localScale = Vector3.one;

		yield return PrintRoutine(text);
	}

	private IEnumerator HideRoutine()
	{
		float start = Time.time;
		float passed = 0;

		while (passed < showTime)
		{
			passed = Time.time - start;

			float t = passed / showTime;

			transform.localScale = (1 - t) * Vector3.one;

			yield return new WaitForEndOfFrame();
		}
		transform.localScale = Vector3.zero;
	}

	private IEnumerator PrintRoutine(string text)
	{
		float start = Time.time;
		float passed = 0;

		// printTextSpeed is seconds per character: 20 characters at 1 take 20 seconds, and at t
		// 0.5 the loop below shows the first 10.
		float printTextTime = printTextSpeed * text.Length;

		while (passed < printTextTime)
		{
			passed = Time.time - start;

			float t = passed / printTextTime;

			string str = "";
			for (int i = 0; i < t * text.Length; i++)
			{
				if (i < text.Length)
				{ str += text[i]; }
				else
				{ break; }
			}

			tmp.text = str;

			yield return new WaitForEndOfFrame();
		}
		tmp.text = text;
	}

	private void Awake()
	{
		tmp = GetComponentInChildren<TextMeshProUGUI>();
		transform.localScale = Vector3.zero;
	}
}
