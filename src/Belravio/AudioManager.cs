/*
 * Plays background music and sound effects on two AudioSources attached to a persistent
 * GameObject: a looping one for BGM and one that plays effects as overlapping one-shots. Clips are
 * taken from AudioConfig lists by enum value. Fades run as a coroutine on a private behaviour, and
 * only one fade is tracked at a time. Each BGM operation cancels that fade first, so two fades
 * never drive the volume at once.
 */
using UnityEngine;
using System;
using System.Collections;
using Belravio;

namespace Belravio {
	public class AudioManager : ManagerBase<AudioManager> {
		public enum Type {
			BGM,
			SE,
		}
		
		public const float DefaultFadeTime = 1f;
		
		private AudioSource bgmSource;
		private AudioSource seSource;
		private Coroutine executeingCoroutine;
		private GameObject gameObject;
		private AudioBehaviour behaviour;
		
		/// <summary>
		/// -1 means no track is playing; PlayBGM compares against this value to skip repeat
		/// requests.
		/// </summary>
		private int currentBGMIndex = -1;
		
		private class AudioBehaviour : MonoBehaviour {
			// none
		}
		
		private AudioSource getAudioSource(Type type) {
			if (type == Type.SE) {
				return seSource;
			}
			return bgmSource;
		}
		
		private bool mute = false;
		public bool Mute {
			get {
				return mute;
			}
			set {
				getAudioSource(Type.BGM).mute = value;
				getAudioSource(Type.SE).mute = value;
				mute = value;
			}
		}
		
		public override void OnInitialize() {
			gameObject = new GameObject("~" + GetType().Name);
			GameObject.DontDestroyOnLoad(gameObject);
			
			behaviour = gameObject.AddComponent<AudioBehaviour>();
			
			bgmSource = gameObject.AddComponent<AudioSource>();
			bgmSource.loop = true;
			seSource = gameObject.AddComponent<AudioSource>();
			
			if (AudioConfig.Instance.CreateAudioListener) {
				gameObject.AddComponent<AudioListener>();
			}
			
			bgmSource.playOnAwake = false;
			seSource.playOnAwake = false;
		}
		
		// Volumes
		public float GetVolume(Type type = Type.BGM) {
			return getAudioSource(type).volume;
		}
		
		public void SetVolume(float volume, Type type = Type.BGM) {
			getAudioSource(type).volume = volume;
		}
		
		// BGM audio setting
		public void PlayBGM(Audio.BGM bgm) {
			// Asking for the track already playing is ignored and does not restart it. StopBGM, and
			// StopBGMWithFade as its fade starts, reset the index to -1 so the next play always starts.
			if (currentBGMIndex == (int)bgm) {
				return;
			}
			currentBGMIndex = (int)bgm;
			
			cancelCoroutine();
			
			bgmSource.clip = AudioConfig.Instance.BGM.AudioList[(int)bgm];
			bgmSource.Play();
		}
		
		public void StopBGM() {
			cancelCoroutine();
			
			bgmSource.Stop();
			bgmSource.clip = null;
			currentBGMIndex = -1;
		}
		
		public void PauseBGM() {
			cancelCoroutine();
			
			bgmSource.Pause();
		}

		public void ResumeBGM() {
			cancelCoroutine();
			
			bgmSource.UnPause();
		}
		
		public void ChangeBGM(Audio.BGM bgm) {
			StopBGM();
			PlayBGM(bgm);
		}
		
		// BGM fade
		public void PlayBGMWithFade(Audio.BGM bgm, float fadeTime = DefaultFadeTime, Action onCompleted = null) {
			// Skips PlayBGM's repeat check, so this always restarts the track from silence.
			currentBGMIndex = (int)bgm;
			
			cancelCoroutine();
			bgmSource.clip = AudioConfig.Instance.BGM.AudioList[(int)bgm];
			bgmSource.Play();
			
			SetVolume(0f, Type.BGM);
			executeingCoroutine = behaviour.StartCoroutine(
				fadeInBGM(fadeTime, onCompleted)
				);
		}
		
		public void StopBGMWithFade(float fadeTime = DefaultFadeTime, Action onCompleted = null) {
			currentBGMIndex = -1;
			cancelCoroutine();
			executeingCoroutine = behaviour.StartCoroutine(
				fadeOutBGM(fadeTime, onCompleted)
				);
		}
		
		public void ChangeBGMWithFade(Audio.BGM bgm, float fadeTime = DefaultFadeTime, Action onCompleted = null) {
			StopBGMWithFade(fadeTime, () => {
				PlayBGMWithFade(bgm, fadeTime, onCompleted);
			});
		}
		
		/// <summary>
		/// Raises the volume linearly from 0 to 1 over fadeTime; with 1 s it is about 0.5 halfway.
		/// It always ends at 1, whatever volume was set earlier. Progress is measured with
		/// Time.time, while each step waits 1/30 s of real time.
		/// </summary>
		private IEnumerator fadeInBGM(float fadeTime, Action onCompleted = null) {
			var startTime = Time.time;
			while (Time.time < startTime + fadeTime) {
				var rate = (Time.time - startTime) / fadeTime;
				SetVolume(rate, Type.BGM);
				yield return new WaitForSecondsRealtime(1f / 30f);
			}
			SetVolume(1f, Type.BGM);

			executeingCoroutine = null;

			if (onCompleted != null) {
				onCompleted();
			}
		}
		
		/// <summary>
		/// Lowers the volume from its starting level, so 0.8 becomes 0.4 halfway. The source is
		/// stopped, but it keeps its clip and its volume stays at the last step.
		/// </summary>
		private IEnumerator fadeOutBGM(float fadeTime, Action onCompleted = null) {
			var startTime = Time.time;
			var startVolume = bgmSource.volume;
			while (Time.time < startTime + fadeTime) {
				var rate = (1f - (Time.time - startTime) / fadeTime) * startVolume;
				SetVolume(rate, Type.BGM);
				yield return new WaitForSecondsRealtime(1f / 30f);
			}
			
			currentBGMIndex = -1;
			bgmSource.Stop();

			executeingCoroutine = null;

			if (onCompleted != null) {
				onCompleted();
			}
		}
		
		/// <summary>
		/// A cancelled fade's onCompleted never runs, which also drops the fade-in half of
		/// ChangeBGMWithFade.
		/// </summary>
		private void cancelCoroutine() {
			if (executeingCoroutine == null) {
				return;
			}
			behaviour.StopCoroutine(executeingCoroutine);
			executeingCoroutine = null;
		}
		
		// Others
		public AudioClip GetPlayingBGMClip() {
			return bgmSource.clip;
		}
		
		// SE setting
		public void PlaySE(Audio.SE se) {
			var clip = AudioConfig.Instance.SE.AudioList[(int)se];
			// PlayOneShot lets several effects overlap on the single SE source.
			seSource.PlayOneShot(clip);
		}
	}
}
