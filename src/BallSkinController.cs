/*
 * Drives one ball tile in the skins screen. Init stores the Ball, shows its sprite and hooks up
 * the button. UpdateImages marks the tile active, unlocked or locked from UnlockManager state. A
 * click activates an unlocked ball and then refreshes all active BallSkin-tagged tiles, or it
 * shows the lock conditions dialog.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BallSkinController : MonoBehaviour
{
	public Image BallImage;
	public Image SelectedImage;
	public Sprite ActiveSprite;
	public Sprite UnlockedSprite;

	private Ball ball;

	public void Init(Ball ball)
	{
		this.ball = ball;

		BallImage.sprite = ball.MySprite;

		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive (true);

		GetComponent<Button> ().onClick.AddListener (Clicked);

		UpdateImages ();
	}

	public void UpdateImages()
	{
		if (UnlockManager.Instance.IsActiveBall (ball)) {
			BallImage.color = new Color (1, 1, 1, 1);
			SelectedImage.gameObject.SetActive (true);
			SelectedImage.sprite = ActiveSprite;
		}
		else if (UnlockManager.Instance.IsUnlocked (ball)) {			
			BallImage.color = new Color (1, 1, 1, 1);
			SelectedImage.gameObject.SetActive (true);
			SelectedImage.sprite = UnlockedSprite;
		} else {			
			SelectedImage.gameObject.SetActive (false);
			// Locked balls are drawn white at 0.3 alpha and lose the selection marker.
			BallImage.color = new Color (1, 1, 1, 0.3f);
		}		
	}

	void Clicked()
	{		
		if (UnlockManager.Instance.IsUnlocked (ball)) {
			UnlockManager.Instance.SetActiveBall (ball);

			var skins = GameObject.FindGameObjectsWithTag ("BallSkin");
			foreach (var skin in skins) {
				skin.GetComponent<BallSkinController> ().UpdateImages ();
			}
		} else {
			UnlockCanvasController.Instance.ShowLockConditions (ball);
		}
	}
}
