/*
 * Central audio player that survives scene loads. Awake maps each SoundEffect value to an
 * AudioSource assigned in the inspector, and PlaySoundEffect looks effects up in that map.
 * Background music changes per stage: the music source fades out, a stage clip is loaded from
 * Resources, and the source fades back in. Volumes from Game.Instance.UserSettings decide whether
 * anything plays and are also pushed to exposed mixer parameters in decibels.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using DG.Tweening;

namespace Assets.Scripts
{
	public class AudioScript : MonoBehaviour 
	{
		/// <summary>
		/// Awake maps every value except None to a source. None maps to null, so playing it does
		/// nothing and logs no error.
		/// </summary>
		public enum SoundEffect
		{
			None,
			MenuClick,
			PlayerWin,
			PlayerLose,
			EndLevelChevron,
            EndLevelBonus,
			ChevronPowerup,
            EnemyFire1,
            EnemyFire2
		}

		[SerializeField] AudioSource _audioLose;
		[SerializeField] AudioMixer _audioMixer;
		[SerializeField] AudioSource _audioMusic;
		[SerializeField] AudioSource _audioWin;
		[SerializeField] AudioSource _chevronPowerup;
        [SerializeField] AudioSource _endLevelBonus;
		[SerializeField] AudioSource _endLevelChevron;
        [SerializeField] AudioSource _enemyFire1;
        [SerializeField] AudioSource _enemyFire2;
		[SerializeField] AudioSource _menuClick;

		/// <summary>
		/// Stage whose music is playing or being faded toward. 0 means no music, so any positive
		/// stage counts as a change after a stop.
		/// </summary>
		private int _stage = 0;

		private float _musicStartVolume = 1.0f;
		private Dictionary<SoundEffect, AudioSource> _soundEffects = new Dictionary<SoundEffect, AudioSource>();

		public AudioMixer AudioMixer
		{
			get { return _audioMixer; }
		}

		public AudioSource BackgroundAudioSource
		{
			get { return _audioMusic; }
		}


		public void EnableGameAudio(bool enable)
		{
			// 0 dB leaves the GameVolume parameter at full level, and -80 dB, the mixer's lowest
			// value, silences it.
			if (enable)
			{
				_audioMixer.SetFloat("GameVolume", 0.0f);
			}
			else
			{
				_audioMixer.SetFloat("GameVolume", -80.0f);
			}
		}

		public void PlayBackgroundMusic(int stage)
		{
			if (Game.Instance.UserSettings.MusicVolume > 0.0f)
			{
				// Asking for the stage that is already current does nothing, so repeated calls
				// never restart the track.
				if (_stage != stage)
				{
					_stage = stage;
					// Fades the current volume to zero over half a second. SetUpdate(true) makes
					// the tween ignore Time.timeScale, so the fade still runs while the game is
					// paused.
					DOTween.To(() => _audioMusic.volume, x => _audioMusic.volume = x, 0.0f, 0.5f).SetUpdate(true).OnComplete(() => 
						{
							// A stop or another stage asked for during the fade cancels this one.
							if (_stage == stage)
							{
								StartMusicTrack(stage);
							}
						});
				}
			}
			else
			{
				StopBackgroundMusic();
			}
		}

		public void PlaySoundEffect(SoundEffect soundEffect, float pitch = 1.0f)
		{
			if (Game.Instance.UserSettings.SoundVolume > 0.0f)
			{
				if (_soundEffects.ContainsKey(soundEffect))
				{
					var audioSource = _soundEffects[soundEffect];
					if (audioSource != null)
					{
						audioSource.pitch = pitch;
						audioSource.Play();
					}
				}
				else
				{
					Debug.LogError("Could not find sound effet: " + soundEffect.ToString());
				}
			}
		}

		public void StopBackgroundMusic()
		{
			_stage = 0;
			if (_audioMusic.isPlaying)
			{
				_audioMusic.Stop();
			}
		}

		public void UpdateMixerVolumes()
		{
			var effectVolumeDB = LinearToDecibels(Game.Instance.UserSettings.SoundVolume);
			// Example: a setting of 0.5 gives 20 × log10(0.5) ≈ -6 dB, 1.0 gives 0 dB and 0 gives
			// -80 dB.
			Game.Instance.Audio.AudioMixer.SetFloat("SoundVolume", effectVolumeDB);

			var musicVolumeDB = LinearToDecibels(Game.Instance.UserSettings.MusicVolume);
			Game.Instance.Audio.AudioMixer.SetFloat("MusicVolume", musicVolumeDB);
		}

		private static float LinearToDecibels(float x)
		{
			if (x > 0.0f)
			{
				return 20.0f * Mathf.Log10(x);
			}
			else
			{
				return -80.0f;
			}
		}

		private void Awake()
		{
			DontDestroyOnLoad(this.gameObject);
			_soundEffects[SoundEffect.None] = null;
			_soundEffects[SoundEffect.PlayerLose] = _audioLose;
			_soundEffects[SoundEffect.PlayerWin] = _audioWin;
			_soundEffects[SoundEffect.MenuClick] = _menuClick;
            _soundEffects[SoundEffect.EndLevelBonus] = _endLevelBonus;
			_soundEffects[SoundEffect.EndLevelChevron] = _endLevelChevron;
			_soundEffects[SoundEffect.ChevronPowerup] = _chevronPowerup;
            _soundEffects[SoundEffect.EnemyFire1] = _enemyFire1;
            _soundEffects[SoundEffect.EnemyFire2] = _enemyFire2;
			// Remembers the volume set in the inspector as the level each new track fades back up
			// to.
			_musicStartVolume = _audioMusic.volume;
		}

		private void Start()
		{
			UpdateMixerVolumes();
		}

		private void StartMusicTrack(int stage)
		{
			if (_audioMusic.isPlaying)
			{
				_audioMusic.Stop();
			}
			// The clip path is Music/Stage-N inside a Resources folder, so stage 2 loads
			// Music/Stage-2.
			string musicRes = "Stage-" + stage;
			var clip = Resources.Load<AudioClip>("Music/" + musicRes);
			_audioMusic.clip = clip;
			_audioMusic.Play();
			DOTween.To(() => _audioMusic.volume, x => _audioMusic.volume = x, _musicStartVolume, 0.5f).SetUpdate(true);
		}
	}
}
