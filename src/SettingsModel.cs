/*
 * Holds the game settings and the high score as reactive properties on a lazily created singleton,
 * so views can subscribe to changes. LoadGameSettings copies values from a GameData object into
 * the properties, and SaveGameSettings copies the toggle values back.
 */
using UnityEngine;
using UniRx;

public class SettingsModel {

	static SettingsModel _instance;
	public ReactiveProperty<bool> BgmOn = new ReactiveProperty<bool> (false);
	public ReactiveProperty<bool> SeOn = new ReactiveProperty<bool> (true);
	public ReactiveProperty<bool> AdsOn = new ReactiveProperty<bool> (true);
	public ReactiveProperty<bool> VibrationOn = new ReactiveProperty<bool> (true);
	public ReactiveProperty<bool> NewSkins = new ReactiveProperty<bool> (false);
	public ReactiveProperty<bool> ShowSettingsSubMenu = new ReactiveProperty<bool> (false);
	public ReactiveProperty<int> HighScore = new ReactiveProperty<int>(0);

	/// <summary>
	/// The private constructor makes Instance the only way to reach the model.
	/// </summary>
	SettingsModel(){}

	public static SettingsModel Instance {
		get {
			if (_instance == null) {
				_instance = new SettingsModel ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Setting Value notifies subscribers only when the new value differs from the current one.
	/// </summary>
	public void LoadGameSettings(GameData data){
		NewSkins.Value = data.NewSkin;
		BgmOn.Value = data.BgmOn;
		SeOn.Value = data.SeOn;
		AdsOn.Value = data.AdsOn;
		HighScore.Value = data.HighScore;
		VibrationOn.Value = data.VibrationOn;
	}

	public void SaveGameSettings(GameData data){
		data.NewSkin = NewSkins.Value;
		data.BgmOn = BgmOn.Value;
		data.SeOn = SeOn.Value;
		data.AdsOn = AdsOn.Value;
		data.VibrationOn = VibrationOn.Value;
	}
}
