/*
 * Runs one level: it loads the level prefab for the static Stage and Level, stacks it and the goal
 * block downward, and times the player. Win or loss goes through EndLevel once, and PlayerWin also
 * scores the run, saves bests and may unlock the next stage. AdvanceLevel moves Stage and Level on
 * and reloads the scene, or hands off to the survey. Static state carries across reloads, while
 * instance state starts fresh each load.
 */
using Assets.Scripts.Level.Goal;
using Assets.Scripts.Player;
using Assets.Scripts.Ui;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Manages the level as a whole
	/// </summary>
	public class LevelScript : MonoBehaviour
	{
		/// <summary>
		/// Statics outlive scene reloads, so these start values apply only once per run, at 1-1.
		/// </summary>
		static LevelScript()
		{
			Level = 1;
			Stage = 1;
		}

		public static bool BeatGame { get; set; }

		public static LevelScript Instance { get; private set; }

		public static int Level { get; set; }

		/// <summary>
		/// If true it shows the level select screen
		/// </summary>
		public static bool ShowLevelMenuOnStart { get; set; }

		public static bool ShowMenuOnStart { get; set; }

		public static int Stage { get; set; }

		public int BigChevronScore { get; private set; }

		public int ChevronBonus
		{
			get { return _chevronBonus; }
		}

		public bool EasyWalls
		{
			// The setter switches the two wall sets exclusively, so the getter reads the easy set
			// alone.
			get { return _easyWalls.gameObject.activeSelf; }
			set
			{
				_easyWalls.SetActive(value);
				_hardWalls.SetActive(!value);
			}
		}

		public bool FloatingPixelBonus { get; private set; }

		public GoalScript Goal
		{
			get { return _goal; }
		}

		/// <summary>
		/// The total height of the level
		/// </summary>
		public float Height { get; set; }

		public string LevelHeaderText
		{
			get { return _levelHeader.text; }
			set { _levelHeader.text = value; }
		}

		public string LevelName
		{
			// Built from the statics and ignores LevelInfoScript's name, so 2-7 always reads
			// "2-7".
			get { return string.Format("{0}-{1}", Stage, Level); }
		}

		public bool LevelOver
		{
			get { return _playerLost || _playerWon; }
		}

		public float LevelTime { get; private set; }
		
		/// <summary>
		/// If true user got a new best time.
		/// </summary>
		public bool NewBestTime { get; private set; }

		/// <summary>
		/// If true user unlocked the next stage.
		/// </summary>
		public bool NextStageUnlocked { get; private set; }

		public float PlayerTime { get; private set; }

		public int[] RequiredTimes { get; private set; }

		public PlayerScore Score { get; private set; }

		public int ScoreBonus { get; private set; }

		public int ScoreTime { get; private set; }

		public WingScript Wing
		{
			get { return _wing; }
		}

		/// <summary>
		/// Spawns the goal block.
		/// </summary>
		public void AddGoal()
		{
			// Placed at the current Height, so it must follow the level block to sit below it.
			_goal = AddBlock(_goalPrefab).GetComponentInChildren<GoalScript>();
		}

		/// <summary>
		/// Levels advance by incrementing the level.
		/// If current level is 10, current stage advances if possible.
		/// If current stage is 5 and level is 10, the game is "Beat"
		/// </summary>
		public void AdvanceLevel()
		{
			// Recorded before the numbers change, so the survey sees the level just finished.
			SurveyScript.LevelNumber = Level;
			SurveyScript.StageNumber = Stage;
			SurveyScript.LevelTime = Score.Seconds;

			bool needToShowMenu = false;

			// Example: at 2-10 with stage 3 unlocked this becomes 3-1; with it locked the numbers
			// stay at 2-10 and the menu is flagged; at 5-10 the game counts as beaten.
			if (Level == 10)
			{
				if (Stage < 5)
				{
					if (Game.Instance.UserSettings.IsStageUnlocked(Stage + 1))
					{
						Stage++;
						Level = 1;
					}
					else
					{
						needToShowMenu = true;
					}
				}
				else
				{
					BeatGame = true;
					needToShowMenu = true;
				}
			}
			else
			{
				Level++;
			}

			// Non-debug builds set the start flags and last level, then defer to the survey
			// instead of reloading here.
			bool surveyActive = !Debug.isDebugBuild;
			if (surveyActive)
			{
				ShowMenuOnStart = needToShowMenu;
				ShowLevelMenuOnStart = needToShowMenu && !BeatGame;
				Game.Instance.UserSettings.SetLastLevelPlayed(Stage, Level);
				SurveyScript.ShowSurvey();
			}
			else if (needToShowMenu)
			{
				ShowMenuOnStart = true;
				ShowLevelMenuOnStart = !BeatGame;
				ReloadScene();
			}
			else
			{
				ReloadScene();
			}
		}

		public int GetBestTimeForCurrentLevel()
		{
			return Game.Instance.UserSettings.GetBestLevelTime(Stage, Level);
		}

		public void PlayerLost(string message)
		{
			if (Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			EndLevel(false, true);
		}

		public void PlayerWin(bool floatingPixelBonus)
		{
			// Truncated, so 35.6 seconds shows as 35.
			ScoreTime = (int)PlayerTime;
			// Example: 4 chevrons at the default bonus of 3 give 12, plus 1 for the floating pixel
			// is 13, so 35.6 seconds scores as 22.6.
			ScoreBonus = _wing.ChevronCount * _chevronBonus;
			FloatingPixelBonus = floatingPixelBonus;
			if (floatingPixelBonus)
			{
				ScoreBonus += 1;
			}
			Score = new PlayerScore(PlayerTime - ScoreBonus);

			//determine how many big chevrons were earned
			int userScore = 0;
			// Thresholds are seconds times 1000 and tighten from index 0 to 2; with pars 99, 30
			// and 20, a 22.6-second score is checked against 20000, then passes 30000 and earns 2.
			if (Score.FixedPointScore <= RequiredTimes[2] * 1000)
			{
				userScore = 3;
			}
			else if (Score.FixedPointScore <= RequiredTimes[1] * 1000)
			{
				userScore = 2;
			}
			else if (Score.FixedPointScore <= RequiredTimes[0] * 1000)
			{
				userScore = 1;
			}
			BigChevronScore = userScore;

			//save the best chevron score
			int oldUserScore = Game.Instance.UserSettings.GetLevelScore(Stage, Level);
			// The stored chevron count only ever rises.
			if (userScore > oldUserScore)
			{
				Game.Instance.UserSettings.SetLevelScore(Stage, Level, userScore);
			}

			//save the new best time
			int oldBestTime = GetBestTimeForCurrentLevel();
			// -1 from storage means no time has been saved yet.
			if (oldBestTime == -1 || Score.FixedPointScore < oldBestTime)
			{
				NewBestTime = true;
				Game.Instance.UserSettings.SetBestLevelTime(Stage, Level, Score.FixedPointScore);
			}

			//report the time
			Game.Instance.GameService.ProcessEndLevel(Stage, Level, Score);

			//check to see if we should unlock the next stage
			if (Stage < 5
				&& !Game.Instance.UserSettings.IsStageUnlocked(Stage + 1)
				&& Game.Instance.UserSettings.GetStageProgress(Stage) >= 20)
			{
				NextStageUnlocked = true;
				Game.Instance.UserSettings.SetStageUnlocked(Stage + 1, true);
				Debug.LogFormat("Unlocked Stage {0}", Stage + 1);
			}

			EndLevel(true, false);

			//make sure the player will collide with the wing
			_wing.Alive = false;

			// Level scenery is hidden while the camera plays its end animation.
			_cameraController.StartEndLevelAnimation();
			_fogPlane.gameObject.SetActive(false);
			_dotGridPlane.gameObject.SetActive(false);
			_levelBlock.gameObject.SetActive(false);
		}

		public void ReloadScene()
		{
			if(Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			Game.Instance.UserSettings.SetLastLevelPlayed(Stage, Level);
			// Reloading runs Awake and Start again with the statics as left, which loads whichever
			// level they now name.
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}

		public void RestartLevel()
		{
			ReloadScene();
		}

		private Transform AddBlock(LevelBlockScript blockPrefab)
		{
			var blockObject = Instantiate(blockPrefab.gameObject);
			// Parenting keeps local values, then the block's top is set at -Height; example: a
			// 120-tall level block sits at 0 and the goal then goes at -120.
			blockObject.transform.SetParent(transform, false);
			blockObject.transform.position = new Vector3(0, -Height, 0);
			Height += blockPrefab.Height;
			return blockObject.transform;
		}

		private void Awake()
		{
			// Game is loaded before anything below reads Game.Instance.
			Game.Load();
			Instance = this;

			_wing.gameObject.SetActive(false);
			_development.SetActive(false);

			_levelGraphicsSetting.ApplyGraphics();

			// The static flag limits the debug jump to once per run, and Max only moves Stage and
			// Level forward.
			if (Debug.isDebugBuild && _debugLevelNumber > 0 && ShowMenuOnStart == false && !_debugLevelLoaded)
			{
				if(_debugLevelNumber > 0 && Stage <= _debugStageNumber)
				{
					_debugLevelLoaded = true;
					Level = Mathf.Max(Level, _debugLevelNumber);
					Stage = Mathf.Max(Stage, _debugStageNumber);
				}
			}				
		}

		private void BuildLevel(int stage, int level)
		{
			// Example: stage 2, level 3 loads "Levels/Stage2/Level3".
			string levelPath = string.Format("Levels/Stage{0}/Level{1}", stage, level);
			var levelResource = Resources.Load(levelPath) as GameObject;
			LevelInfoScript levelInfo = levelResource.GetComponent<LevelInfoScript>();
			EasyWalls = levelInfo.EasyWalls;
			_fogPlane.material.SetColor("_Emission", levelInfo.FogColor);
			LevelHeaderText = levelInfo.LevelName;
			if(string.IsNullOrEmpty(LevelHeaderText))
			{
				LevelHeaderText = string.Format("{0}-{1}", stage, level);
			}

			var levelBlock = levelResource.GetComponent<LevelBlockScript>();
			_levelBlock = AddBlock(levelBlock);

			//As of writing, these are the par times
			RequiredTimes = new int[3];
			RequiredTimes[0] = 99;
			RequiredTimes[1] = 30;
			RequiredTimes[2] = 20;

			//load the debug start position
			if (Debug.isDebugBuild && _debugLevelNumber>0)
			{
				var startPositionObject = GameObject.Find("DebugStart");
				if (startPositionObject != null)
				{
					_wing.transform.position = startPositionObject.transform.position;
				}
			}

			AddGoal();
		}

		private void EndLevel(bool won, bool lost)
		{
			// The first outcome wins; later calls, such as a loss after a win, change nothing.
			if (!_playerWon && !_playerLost)
			{
				_playerLost = lost;
				_playerWon = won;
				_userInterface.EndLevel(_playerWon);

				if (!_playerWon)
				{
					Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.PlayerLose);
				}
			}
		}

		private void Start()
		{
			Resources.UnloadUnusedAssets();
			_wing.gameObject.SetActive(true);

			UpdateLevelHeight(150f); //default height, adjust when background drawer gets closer to top

			//preload level blocks
			var blockPrefabs = Resources.LoadAll("Levels/Blocks");
			var levelBlockPrefabs = new List<LevelBlockScript>();
			for (int i = 0; i < blockPrefabs.Length; i++)
			{
				GameObject block = blockPrefabs[i] as GameObject;
				levelBlockPrefabs.Add(block.GetComponent<LevelBlockScript>());
			}

			//build the level
			BuildLevel(Stage, Level);

			//Play stage audio based on stage reference
			Game.Instance.Audio.PlayBackgroundMusic(Stage);
			Game.Instance.Audio.EnableGameAudio(true);


			//start the level
			PlayerTime = 0;
			LevelTime = 0;
			UpdateLevelHeight(Height);

			//Should be called directly after level's timer is started. 
			if (Game.Instance.UserSettings.VideoReplaySupported && Game.Instance.UserSettings.VideoReplayEnabled)
			{
				// Level 1-1 is never recorded.
				if (!(Stage == 1 && Level == 1))
				{
					Everyplay.SetMetadata("level", null);
					Everyplay.SetMetadata("time", null);
					Everyplay.StartRecording();
				}
			}
		}

		private void Update ()
		{	
			// LevelTime keeps counting after the level ends; PlayerTime stops and caps at 99, the
			// one-chevron par.
			LevelTime += Time.deltaTime;
			if (!_playerLost && !_playerWon)
			{
				PlayerTime += Time.deltaTime;
				if(PlayerTime > 99.0f)
				{
					PlayerTime = 99.0f;
				}
			}
		}

		private void UpdateLevelHeight(float height)
		{
			// Example: height 150 with the walls at local y 5 gives 155, a wall y scale of 165
			// with the default padding of 10, and a background y tiling of 155 / 25 = 6.2 times
			// the unchanged x tiling.
			float extendedHeight = height + _wallsTransform.localPosition.y;
			_wallsTransform.transform.localScale = new Vector3(1f, extendedHeight + _wallBottomPadding, 1f);
			_floorTransform.localPosition = new Vector3(0.0f, -height, 0.0f);
			_floorTransform.gameObject.SetActive(true);
			float mainTextureScale = _backgroundRenderer.material.mainTextureScale.x;
			_backgroundRenderer.material.mainTextureScale = new Vector2(mainTextureScale, mainTextureScale * extendedHeight / 25f);
		}

		/// <summary>
		/// Static, so it survives reloads and blocks later debug jumps.
		/// </summary>
		private static bool _debugLevelLoaded = false;
		[SerializeField] private int _chevronBonus = 3;
		[SerializeField] private MeshRenderer _backgroundRenderer;
		[SerializeField] private CameraControllerScript _cameraController;
		[SerializeField] private int _debugLevelNumber;
		[SerializeField] private int _debugStageNumber;
		[SerializeField] private GameObject _development;
		[SerializeField] private MeshRenderer _dotGridPlane;
		[SerializeField] private GameObject _easyWalls;
		[SerializeField] private Transform _floorTransform;
		[SerializeField] private MeshRenderer _fogPlane;
		private GoalScript _goal;
		[SerializeField] private LevelBlockScript _goalPrefab;
		[SerializeField] private GameObject _hardWalls;
		private Transform _levelBlock;
		[SerializeField] private LevelGraphicsSettingsScript _levelGraphicsSetting;
		[SerializeField] private TextMeshPro _levelHeader;
		private bool _playerLost = false;
		private bool _playerWon = false;
		[SerializeField] private UserInterfaceScript _userInterface;
		[SerializeField] private Transform _wallsTransform;
		[SerializeField] private WingScript _wing;
		[SerializeField] private float _wallBottomPadding = 10;
	}
}
