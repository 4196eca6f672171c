namespace Assets.Scripts.Ui.Menu
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    /// <summary>
    /// Component for a level button.
    /// </summary>
    public class LevelButtonScript : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// First chevron image.
        /// </summary>
        [SerializeField]
        private Image _chevron1;

        /// <summary>
        /// Second chevron image.
        /// </summary>
        [SerializeField]
        private Image _chevron2;

        /// <summary>
        /// Third chevron image.
        /// </summary>
        [SerializeField]
        private Image _chevron3;

        /// <summary>
        /// The level text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _levelText;

        /// <summary>
        /// The square image displayed in the background.
        /// </summary>
        [SerializeField]
        private Image _square;

        /// <summary>
        /// Gets the level number.
        /// </summary>
        public int LevelNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this stage is locked.
        /// </summary>
        public bool StageLocked
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes the specified level number.
        /// </summary>
        /// <param name="levelNumber">
        /// The level number.
        /// </param>
        /// <param name="fillColor">
        /// Fill color for the square.
        /// </param>
        /// <param name="score">
        /// The score for this level.
        /// </param>
        /// <param name="locked">
        /// If set to <c>true</c> the stage is locked.
        /// </param>
        public void Initialize(int levelNumber, Color fillColor, int score, bool locked)
        {
            this.LevelNumber = levelNumber;
            _levelText.text = levelNumber.ToString();
            StageLocked = locked;

            // Multiplying a Color scales alpha too, so unearned parts are both darker and half as
            // opaque.
            Color desaturatedColor = fillColor * 0.5f;

            // set the background square color
            if (score > 0)
            {
                _square.color = fillColor;
            }
            else
            {
                _square.color = desaturatedColor;
            }

            // set the chevron colors
            if (score >= 3)
            {
                _chevron3.color = fillColor;
            }
            else
            {
                _chevron3.color = desaturatedColor;
            }

            if (score >= 2)
            {
                _chevron2.color = fillColor;
            }
            else
            {
                _chevron2.color = desaturatedColor;
            }

            if (score >= 1)
            {
                _chevron1.color = fillColor;
            }
            else
            {
                _chevron1.color = desaturatedColor;
            }
        }

        /// <summary>
        /// Called when the pointer is clicked.
        /// </summary>
        /// <param name="eventData">
        /// Event data.
        /// </param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Assumes the button sits under a LevelsMenuScript; otherwise this throws a null
            // reference.
            var levelsMenuScript = this.GetComponentInParent<LevelsMenuScript>();
            levelsMenuScript.OnLevelButtonClicked(this);
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected virtual void Start()
        {
        }
    }
}
