/*
 * Plays one Animation clip forward to open the settings submenu and backward to close it,
 * following SettingsModel.ShowSettingsSubMenu. GameCanvasController calls ResetPositions whenever
 * the menu changes.
 */
using System;
using UnityEngine;
using UniRx;

public class SettingsButtonController : MonoBehaviour
{
	private Animation anim;
	private const string animationName = "settingsSubMenuAnim";
	private CompositeDisposable disposables = new CompositeDisposable ();

	void Start()
	{
		anim = GetComponent<Animation> ();

		// skip 1 as that's the default value anyway.
		disposables.Add (SettingsModel.Instance.ShowSettingsSubMenu.Skip(1).Subscribe (show =>
			{
				if(show) {
					anim[animationName].speed = 1.0f;
					anim.Play(animationName);
				}
				else {
					anim[animationName].speed = -1f;
					// Playing backward from time 0 would end at once, so a clip sitting at its
					// start is moved to its end first.
					if (anim [animationName].time == 0) {
						anim [animationName].time = anim [animationName].length;
					}
					anim.Play (animationName);
				}
			}));
	}

	void OnDestroy()
	{
		disposables.Clear ();
	}

	public void ResetPositions()
	{
		foreach( RectTransform c in gameObject.transform )
		{
			c.anchoredPosition = new Vector2( c.anchoredPosition.x, -140 );
		}
	}
}
