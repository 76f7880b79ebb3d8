/*
 * Singleton new-high-score panel that hides itself in Awake; Show and Hide switch the whole object
 * on and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewHighscoreController : MonoBehaviour
{
	public static NewHighscoreController Instance;

	public Image BackgroundImage;
	public Text HighscoreText;

	void Awake()
	{
		Instance = this;
		gameObject.SetActive (false);
	}

	public void Show()
	{
		gameObject.SetActive (true);
	}

	public void Hide()
	{
		gameObject.SetActive (false);
	}
}
