/*
 * Plays the end-of-level summary after a win. StartAnimation fills in stage colours, required
 * times, best time and milliseconds, then fades the screen in. It also lays out one bonus icon per
 * wing chevron, plus one for the floating pixel bonus. Update then runs two timed phases.
 * AnimateBonus reveals the bonus row and dims its icons one by one while subtracting the chevron
 * bonus from the goal's score display. Once the icons run out, AnimateBigChevrons shows the three
 * big chevrons, lights as many as the level's big chevron score, and offers leaderboard and replay
 * buttons. A double click shortens every later delay and silences the steps.
 */
using Assets.Scripts.Level;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Assets.Scripts.Ui
{
	public class WinLevelScript : MonoBehaviour
	{
		/// <summary>
		/// Chooses the phase Update runs: false while bonus icons are counted, true once they are
		/// done.
		/// </summary>
		private bool _animateBigChevrons;
		private bool _animating;
		[SerializeField]
		private TextMeshProUGUI _bestTimeText;
		private int _bigChevronIndex;
		[SerializeField]
		private GameObject _bigChevronParticlePrefab;
		[SerializeField]
		private GameObject _bigChevrons;
		private float _bigChevronTimer;
		[SerializeField]
		private Transform _bigChevronTimesParent;
		private int _bonusChevronIndex;
		/// <summary>
		/// Bonus icons in layout order, placed right to left. AnimateBonus walks through them with
		/// _bonusChevronIndex.
		/// </summary>
		private System.Collections.Generic.List<GameObject> _bonusChevrons = new System.Collections.Generic.List<GameObject>();
		private float _bonusTimer;
		[SerializeField]
		private GameObject _chevronBonusPrefab;
		[SerializeField]
		private DoubleClickHandlerScript _doubleClickHandler;
		[SerializeField]
		private GameObject _endBonus;
		[SerializeField]
		private GameObject _floatingPixelBonusPrefab;
		private LevelScript _level;
		[SerializeField]
		private TextMeshProUGUI _millisecondsText;
		[SerializeField]
		private Button _showLeaderboardButton;
        [SerializeField]
        private Button _showReplayButton;
		private bool _skipAnimation;
		/// <summary>
		/// Scales every step delay. SkipAnimations drops it to 0.01, so each 0.5 s wait becomes 5
		/// ms. Timers already counting keep their old value.
		/// </summary>
		private float _skipTimerMultiplier = 1.0f;
		[SerializeField]
		private Image _timeBonusBackground;

		public void SkipAnimations()
		{
			_skipAnimation = true;
			_skipTimerMultiplier = 0.01f;
		}

		public void StartAnimation(LevelScript level)
		{
			var color = Game.Instance.GetStageColor(LevelScript.Stage);
			for (int i = 0; i < 3; i++)
			{
				var child = _bigChevrons.transform.GetChild(i);
				var image = child.GetComponent<Image>();
				// Tints the first three children, which match the three steps AnimateBigChevrons
				// counts. Earned chevrons are later turned white.
				image.color = color * 0.5f;
			}
			_timeBonusBackground.color = color * 0.9f;
			// The times parent needs at least as many children as there are required times. Each
			// label shows whole seconds followed by a smaller ".0".
			for (int i = 0; i < level.RequiredTimes.Length; i++)
			{
				var child = _bigChevronTimesParent.GetChild(i);
				var text = child.GetComponent<TextMeshProUGUI>();
				text.text = level.RequiredTimes[i].ToString() + ".<size=70%>0</size>";
				text.color = color;
			}

			var bestTime = level.GetBestTimeForCurrentLevel();
			// -1 means no best time is stored, so the label is hidden.
			if (bestTime != -1)
			{
				if (level.NewBestTime)
				{
					_bestTimeText.text = "NEW BEST TIME";
				}
				else
				{
					var score = PlayerScore.CreateFromFixedPointScore(bestTime);
					_bestTimeText.text = string.Format("BEST TIME: {0}s", score.ToString());
				}
			}
			else
			{
				_bestTimeText.gameObject.SetActive(false);
			}
			// Zero-padded to three digits, so 7 ms reads ".007".
			_millisecondsText.text = string.Format(".{0:000}", level.Score.Milliseconds);

			gameObject.SetActive(true);

			var winLevelCanvas = GetComponent<CanvasGroup>();
			winLevelCanvas.alpha = 0.0f;

			// Fades the canvas in after a one-second delay. The independent update keeps the tween
			// running even when the time scale is zero.
			DOTween.To(() => winLevelCanvas.alpha, (a) => winLevelCanvas.alpha = a, 2.0f, 1.0f).SetDelay(1.0f).SetUpdate(true);

			_level = level;
			_animating = true;

			var numChevrons = _level.Wing.ChevronCount;
			if (level.FloatingPixelBonus)
				numChevrons++;

			// Icons are 40 units apart, centred and placed right to left. Three chevrons give 40,
			// 0 and -40. With the pixel bonus the count is four, so the chevrons sit at 60, 20 and
			// -20, and the pixel bonus sits at -70 after an extra 10-unit gap.
			var bonusChevronPosition = new Vector3((numChevrons - 1) * 40.0f / 2.0f, 0.0f, 0.0f);
			for (int i = 0; i < _level.Wing.ChevronCount; i++)
			{
				var chev = Instantiate(_chevronBonusPrefab);
				chev.transform.SetParent(_endBonus.transform, false);
				chev.transform.localPosition = bonusChevronPosition;
				chev.gameObject.SetActive(true);
				bonusChevronPosition.x -= 40.0f;
				_bonusChevrons.Add(chev);
			}
			if (level.FloatingPixelBonus)
			{
				bonusChevronPosition.x -= 10.0f;
				var floatingPixelBonus = Instantiate(_floatingPixelBonusPrefab);
				floatingPixelBonus.transform.SetParent(_endBonus.transform, false);
				floatingPixelBonus.transform.localPosition = bonusChevronPosition;
				floatingPixelBonus.gameObject.SetActive(true);
				_bonusChevrons.Add(floatingPixelBonus);
			}
			// The first bonus step waits two seconds, or 0.02 s if skipping was requested before
			// this call.
			_bonusTimer = 2.0f * _skipTimerMultiplier;
		}

		protected virtual void Awake()
		{
			_endBonus.SetActive(false);
			_bigChevrons.SetActive(false);
            _showReplayButton.gameObject.SetActive(false);
			_showLeaderboardButton.gameObject.SetActive(false);

            _doubleClickHandler.OnDoubleClick += OnDoubleClick;
		}

		private void AnimateBigChevrons(float deltaTime)
		{
			if (_bigChevronIndex < 3)
			{
				_bigChevronTimer -= deltaTime;
				if (_bigChevronTimer < 0.0f)
				{

					if (!_bigChevrons.activeSelf)
					{
						_bigChevrons.SetActive(true);
						_bigChevronTimer = 0.5f * _skipTimerMultiplier;

						if (Game.Instance.GameService.Enabled)
						{
							int stageNumber = LevelScript.Stage;
							int levelNumber = LevelScript.Level;
							// Stage and level are copied into locals, so the leaderboard opened
							// later uses the values taken at this moment.
							_showLeaderboardButton.onClick.AddListener(delegate 
							{ 
								Game.Instance.GameService.ShowLeaderboard(stageNumber, levelNumber); 
							});

							_showLeaderboardButton.gameObject.SetActive(true);
						}

						// If a recording is running, it is tagged with the level name and time and
						// then stopped. The replay button then pops in with a scale and spin
						// tween.
						if (Everyplay.IsRecording())
						{
							Everyplay.SetMetadata("level", _level.LevelName);
							Everyplay.SetMetadata("time", _level.Score.Seconds);
							Everyplay.StopRecording();

                            _showReplayButton.onClick.AddListener(() => OnShowReplayButtonClicked());

							_showReplayButton.gameObject.SetActive(true);
                            _showReplayButton.transform.localScale = new Vector3(0, 0, 1.0f);
                            DOTween.To(
                                () => _showReplayButton.transform.localScale.x, 
                                x => _showReplayButton.transform.localScale = new Vector3(x, x, 1.0f), 
                                1.15f, 
                                1.0f)
                                .SetEase(Ease.InOutSine);

                            DOTween.To(
                                () => _showReplayButton.transform.localRotation.z,
                                x => _showReplayButton.transform.localRotation = Quaternion.Euler(0, 0, x),
                                360.0f,
                                1.0f)
                                .SetEase(Ease.InOutSine);
						}
					}
					else
					{
						// Steps 0 to 2 each take one timer tick, but only the first
						// BigChevronScore chevrons are lit. A score of 2 lights two chevrons and
						// leaves the third tinted.
						if (_bigChevronIndex < _level.BigChevronScore)
						{
							var chevron = _bigChevrons.transform.GetChild(_bigChevronIndex);
							var img = chevron.GetComponent<Image>();
							img.color = Color.white;
							if (!_skipAnimation)
							{
								Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.EndLevelChevron, 1.0f);
							}
							if (_bigChevronParticlePrefab != null && !_skipAnimation)
							{
								var particle = Instantiate(_bigChevronParticlePrefab);
								particle.transform.SetParent(chevron.transform);
								// The particle is parented to the chevron and placed 175 units
								// below its pivot.
								particle.transform.localPosition = new Vector3(0.0f, -175.0f, 0.0f);
								particle.transform.localScale = Vector3.one;
							}
						}
						_bigChevronIndex++;
						_bigChevronTimer = 0.5f * _skipTimerMultiplier;
					}
				}
			}
		}

		private void AnimateBonus(float deltaTime)
		{
			_bonusTimer -= deltaTime;
			if (_bonusTimer < 0.0f)
			{
				if (!_endBonus.activeSelf)
				{
					_endBonus.SetActive(true);
					_bonusTimer = 0.5f * _skipTimerMultiplier;
				}
				else
				{
					// Called on every tick after the row appears, not just once.
					_level.Goal.GridDisplay.UseFastFadeRate();

					if (_bonusChevronIndex < _bonusChevrons.Count)
					{
						var chevronImg = _bonusChevrons[_bonusChevronIndex].GetComponent<Image>();
						var lit = chevronImg.color;
						// Dims the icon to a quarter of its colour while keeping it fully opaque,
						// which marks it as counted.
						lit *= 0.25f;
						lit.a = 1.0f;
						chevronImg.color = lit;
						// Pitch rises by 0.1 per icon: 1.0, 1.1, 1.2 and so on.
						var pitch = 1.0f + (_bonusChevronIndex * 0.1f);
						if (!_skipAnimation)
						{
							Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.EndLevelBonus, pitch);
						}

						_level.Goal.GridDisplay.Score -= _level.ChevronBonus;
						_bonusTimer = 0.5f * _skipTimerMultiplier;
						_bonusChevronIndex++;
					}
					else
					{
						// With every icon counted, hands over to the big chevron phase after one
						// more step delay.
						_animateBigChevrons = true;
						_bigChevronTimer = 0.5f * _skipTimerMultiplier;
					}
				}
			}
		}

		private void OnDoubleClick(object sender, EventArgs e)
		{
			SkipAnimations();
			Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.ChevronPowerup, 1.0f);
		}

        private void OnShowReplayButtonClicked()
        {
            Everyplay.PlayLastRecording();
        }

		private void Update()
		{
			if (_animating)
			{
				// Capping the step at 0.05 s means one long frame shortens the current wait by at
				// most that much. Each call advances at most one step.
				var deltaTime = Mathf.Min(Time.deltaTime, 1.0f / 20.0f);
				if (_animateBigChevrons)
				{
					AnimateBigChevrons(deltaTime);
				}
				else
				{
					AnimateBonus(deltaTime);
				}
			}
		}
	}
}
