/*
 * Drives one background tile in the skins screen. Init binds the tile to a Background asset and to
 * the click handler. UpdateImages gives it an active, unlocked or locked look from UnlockManager
 * state. A click either makes the background active and refreshes all active tiles tagged
 * BackgroundSkin, or opens the lock conditions dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundSkinController : MonoBehaviour 
{
	public Image SpriteImage;
	public Image BackgroundImage;
	public Image SelectedImage;
	public Sprite ActiveSprite;
	public Sprite UnlockedSprite;

	private Background background;

	/// <summary>
	/// Must run before UpdateImages or Clicked, since both read the stored background.
	/// </summary>
	public void Init(Background background)
	{
		this.background = background;

		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive (true);

		GetComponent<Button> ().onClick.AddListener (Clicked);

		UpdateImages ();
	}

	public void UpdateImages()
	{
		var color = background.SpriteColor;
		var backgroundColor = background.BackgroundColor;

		// Active and unlocked tiles use the asset colors at full alpha, while locked ones use them
		// at 0.3 alpha without a marker.
		if (UnlockManager.Instance.IsActiveBackground (background)) {
			SelectedImage.gameObject.SetActive (true);
			SelectedImage.sprite = ActiveSprite;
			color.a = 1;
			backgroundColor.a = 1;
		}
		else if (UnlockManager.Instance.IsUnlocked (background)) {
			SelectedImage.gameObject.SetActive (true);
			SelectedImage.sprite = UnlockedSprite;
			color.a = 1;
			backgroundColor.a = 1;
		} else {
			color.a = 0.3f;
			backgroundColor.a = 0.3f;
            SelectedImage.gameObject.SetActive(false);
		}

		SpriteImage.color = color;
		BackgroundImage.color = backgroundColor;
	}

	void Clicked()
	{
		if (UnlockManager.Instance.IsUnlocked (background)) {
			UnlockManager.Instance.SetActiveBackground (background);

			// Every found tile is refreshed, so the previously active background loses its marker.
			var skins = GameObject.FindGameObjectsWithTag ("BackgroundSkin");
			foreach (var skin in skins) {
				skin.GetComponent<BackgroundSkinController> ().UpdateImages ();
			}
		} else {
			UnlockCanvasController.Instance.ShowLockConditions (background);
		}
	}
}
