/*
 * When attached to a Button, plays the select sound effect through AudioManager on each click.
 */
using UnityEngine;
using UnityEngine.UI;
using Belravio;
using Belravio.Audio;

public class PlayUIButtonSound : MonoBehaviour
{
	void Start () {
		this.GetComponent<Button> ().onClick.AddListener (() =>
			{
				ManagerBase<AudioManager>.Instance.PlaySE(SE.se_game_selectbutton);
			});
	}
}
