namespace Assets.Scripts.Ui.Menu
{
    using UnityEngine;

    /// <summary>
    /// Component for the level buttons of one stage.
    /// </summary>
    public class StageMenuScript : MonoBehaviour
    {
        /// <summary>
        /// Initializes the ten level buttons, in child order, as levels 1 to 10 of the stage.
        /// </summary>
        /// <param name="stageNumber">
        /// The stage number.
        /// </param>
        /// <param name="fillColor">
        /// Fill color for the buttons.
        /// </param>
        /// <param name="locked">
        /// If set to <c>true</c> the stage is locked.
        /// </param>
        public void Initialize(int stageNumber, Color fillColor, bool locked)
        {
            var buttons = this.GetComponentsInChildren<LevelButtonScript>(true);
            for (var i = 0; i < buttons.Length; i++)
            {
                var levelNumber = i + 1;
                var score = Game.Instance.UserSettings.GetLevelScore(stageNumber, levelNumber);
                buttons[i].Initialize(levelNumber, fillColor, score, locked);
            }
        }
    }
}
