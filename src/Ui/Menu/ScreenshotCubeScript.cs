namespace Assets.Scripts.Ui.Menu
{
    using DG.Tweening;
    using UnityEngine;

    /// <summary>
    /// Component for the about page's cube: one screenshot on each side face, turned toward the
    /// camera one after another.
    /// </summary>
    public class ScreenshotCubeScript : MonoBehaviour
    {
        /// <summary>
        /// The side faces, in turning order.
        /// </summary>
        [SerializeField]
        private MeshRenderer[] _faces;

        /// <summary>
        /// The index of the face shown.
        /// </summary>
        private int _faceIndex;

        /// <summary>
        /// How long each face is shown, in seconds.
        /// </summary>
        [SerializeField]
        private float _showDuration = 3.0f;

        /// <summary>
        /// The time the current face has been shown.
        /// </summary>
        private float _showTimer;

        /// <summary>
        /// Gets or sets the camera the faces turn toward.
        /// </summary>
        public Camera Camera
        {
            get;
            set;
        }

        /// <summary>
        /// Loads the screenshots from Resources/Menu/About onto the side faces.
        /// </summary>
        /// <param name="textureNames">
        /// The screenshot names, one a face.
        /// </param>
        public void LoadTextures(string[] textureNames)
        {
            for (var i = 0; i < textureNames.Length && i < _faces.Length; i++)
            {
                _faces[i].material.mainTexture = Resources.Load<Texture2D>("Menu/About/" + textureNames[i]);
            }

            this.transform.localRotation = this.GetFaceRotation(0);
        }

        /// <summary>
        /// The rotation about y that turns a face toward the camera; face 0 looks down -z.
        /// </summary>
        /// <param name="faceIndex">
        /// The face index.
        /// </param>
        /// <returns>
        /// The local rotation.
        /// </returns>
        private Quaternion GetFaceRotation(int faceIndex)
        {
            var toCamera = this.Camera.transform.position - this.transform.position;
            var cameraYaw = Mathf.Atan2(-toCamera.x, -toCamera.z) * Mathf.Rad2Deg;
            return Quaternion.Euler(0, cameraYaw - (90 * faceIndex), 0);
        }

        /// <summary>
        /// Update this instance. Runs on unscaled time, as the menu pauses the game.
        /// </summary>
        private void Update()
        {
            _showTimer += Time.unscaledDeltaTime;
            if (_showTimer > _showDuration)
            {
                _showTimer = 0;
                _faceIndex = (_faceIndex + 1) % _faces.Length;
                var from = this.transform.localRotation;
                var to = this.GetFaceRotation(_faceIndex);
                DOTween.To(() => 0.0f, t => this.SetTurn(from, to, t), 1.0f, 0.5f).SetEase(Ease.OutCubic).SetUpdate(true);
            }
        }

        /// <summary>
        /// Sets the rotation part way through a turn.
        /// </summary>
        private void SetTurn(Quaternion from, Quaternion to, float t)
        {
            var fromYaw = from.eulerAngles.y;
            var turn = Mathf.Repeat(to.eulerAngles.y - fromYaw + 180, 360) - 180;
            this.transform.localRotation = Quaternion.Euler(0, fromYaw + (turn * t), 0);
        }
    }
}
