/*
 * Drives a 9×9 pixel display drawn into a private copy of the renderer's texture. Callers write
 * brightness values into a float grid (touchdown, digits, text, music bars) and pick a Mode.
 * Update then fades or animates that grid each frame and, for most modes, maps every cell through
 * the current gradient into the texture. In floating-pixel mode one lit pixel instead moves along
 * the top row. A touchdown on that pixel switches to the bonus gradient before the expanding wave
 * starts, with the score drawn on top.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Level.Goal
{
    public class GridDisplayScript : MonoBehaviour
    {
        /// <summary>
        /// MenuAnimating has no branch in Update, so in that mode the texture is left as it is.
        /// </summary>
        public enum DisplayMode
        {
            FloatingPixel,
            AnimateWave,
            MenuText,
            MenuAnimating,
            Music,
            SinWaves
        }

        /// <summary>
        /// Each frame the wave and music modes multiply every cell by 1 - deltaTime × this rate,
        /// e.g. 0.97 at 1.5 and a 0.02 s frame.
        /// </summary>
        [SerializeField]
        private float _fadeRate = 1.5f;

        /// <summary>
        /// Brightness per cell indexed [x, y], with y 0 at the bottom row. Values may exceed 1 and
        /// are clamped only when written to the texture.
        /// </summary>
        private float[,] _field = new float[GridSize, GridSize];

        [SerializeField]
        private Texture2D _fontTexture;

        /// <summary>
        /// Column of the lit top-row pixel in FloatingPixel mode, starting in the middle. It sweeps
        /// across and bounces at both edges.
        /// </summary>
        private int _floatingPixel = 4;

        private int _floatingPixelDirection = 1;

        private float _floatingPixelTimer;

        /// <summary>
        /// Gradient that maps cell brightness to color. Awake sets the normal one, and a touchdown
        /// on the floating pixel swaps in the bonus one.
        /// </summary>
        private Gradient _gradient;

        [SerializeField]
        private Gradient _gradientBonus;

        [SerializeField]
        private Gradient _gradientNormal;

        /// <summary>
        /// Seconds since the score started drawing; it makes the digits brighten faster the longer
        /// they are shown.
        /// </summary>
        private float _numberTime;

        private int? _score;

        private Texture2D _texture;

        [SerializeField]
        private float _waveLength = 1f;

        /// <summary>
        /// Wave state set by StartWave: the grid point it spreads from, its current radius in cells
        /// and its growth in cells per second.
        /// </summary>
        private Vector2 _waveCenter;

        private float _waveRadius;

        private float _waveSpeed;

        [SerializeField]
        private float _waveSpeedMinimum = 5f;

        [SerializeField]
        private float _waveSpeedScale = 2f;

        [SerializeField]
        private float _waveStrength = 10f;

        public const int GridSize = 9;

        private const float FloatingPixelTime = .5f;

        public bool HitFloatingPixel { get; private set; }

        public DisplayMode Mode { get; set; }

        public int? Score
        {
            get { return _score; }
            set
            {
                if (value.HasValue)
                {
                    // Clamping keeps the text to one or two digits, the only lengths Update draws;
                    // e.g. 150 shows as 99.
                    _score = Mathf.Clamp(value.Value, 0, 99);
                }
                else
                {
                    _score = null;
                }
            }
        }

        public void ClearDisplay()
        {
            for (var x = 0; x < GridSize; x++)
            {
                for (var y = 0; y < GridSize; y++)
                {
                    _field[x, y] = 0;
                }
            }
        }

        /// <summary>
        /// Adds numberStrength to the lit cells of a 3×5 font glyph whose bottom-left cell is
        /// (startX, startY). Glyph cells outside the grid are skipped, and so is the whole glyph
        /// when no font texture is set.
        /// </summary>
        public void DrawCharacter(int startX, int startY, char c, float numberStrength)
        {
            for (var x = 0; x < 3; x++)
            {
                for (var y = 0; y < 5; y++)
                {
                    if ((startX + x < GridSize) && (startX + x >= 0) && (startY + y < GridSize) && (startY + y >= 0) && (_fontTexture != null))
                    {
                        if (GetCharacterPixel(x, y, c))
                        {
                            _field[startX + x, startY + y] += numberStrength;
                        }
                    }
                }
            }
        }

        public void OnPlayerTouchdown(Vector3 touchPosition, float speed)
        {
            // Converts the contact to the display's local space, where x from -0.5 to 0.5 spans
            // the grid. For example, local x 0.1 gives 0.6 × 9 = 5.4, so column 5. Out-of-range
            // contacts clamp to the edge columns.
            var localPosition = transform.InverseTransformPoint(touchPosition);
            var gridX = (int)((localPosition.x + .5f) * GridSize);
            gridX = Mathf.Clamp(gridX, 0, GridSize - 1);
            // The contact lights its column on the top row, the row where the floating pixel runs.
            _field[gridX, GridSize - 1] = 1;

            HitFloatingPixel = gridX == _floatingPixel;
            if (HitFloatingPixel)
            {
                _gradient = _gradientBonus;
            }

            StartWave(gridX, GridSize - 1, speed);
        }

        /// <summary>
        /// Draws one bar per column from the bottom and needs at least nine bands. A band of 0.5
        /// gives 0.5 × 9 × 1.25 = 5.6, so 5 rows; at most 8 of the 9 rows light. Cells are only
        /// set, never cleared here, so Music mode's fade is what removes old bars.
        /// </summary>
        public void SetMusicSamples(float[] frequencyBands)
        {
            for (var i = 0; i < GridSize; i++)
            {
                var height = (int)(frequencyBands[i] * GridSize * 1.25f);
                height = Mathf.Clamp(height, 0, GridSize - 1);
                for (var j = 0; j < height; j++)
                {
                    _field[i, j] = 1;
                }
            }
        }

        /// <summary>
        /// Switches to AnimateWave and restarts the ring at radius 0. The growth rate is the given
        /// speed times _waveSpeedScale but never below _waveSpeedMinimum; e.g. speed 1 gives max(2,
        /// 5) = 5 cells per second.
        /// </summary>
        public void StartWave(int x, int y, float speed)
        {
            Mode = DisplayMode.AnimateWave;
            _waveCenter = new Vector2(x, y);
            _waveSpeed = Mathf.Max(speed * _waveSpeedScale, _waveSpeedMinimum);
            _waveRadius = 0;
        }

        /// <summary>
        /// At 20 the per-frame factor is 1 - 20 × deltaTime, so any frame of 0.05 s or more clears
        /// the grid completely.
        /// </summary>
        public void UseFastFadeRate()
        {
            _fadeRate = 20f;
        }

        private void Awake()
        {
            Mode = DisplayMode.FloatingPixel;

            // Remaps the quad's four UVs so it shows only the lower-left 0.5625 of the texture in
            // each axis, where the cells are written starting at pixel (0, 0).
            var meshFilter = GetComponent<MeshFilter>();

            var mesh = meshFilter.mesh;
            var uvs = mesh.uv;
            const float uvScale = 0.5625f;
            uvs[0] = new Vector2(0.0f, 0.0f);
            uvs[1] = new Vector2(uvScale, uvScale);
            uvs[2] = new Vector2(uvScale, 0.0f);
            uvs[3] = new Vector2(0.0f, uvScale);
            mesh.uv = uvs;

            var material = GetComponent<MeshRenderer>().material;
            // Instantiate copies the texture, so SetPixel changes affect only this display and not
            // the shared asset.
            _texture = Instantiate(material.mainTexture) as Texture2D;
            material.mainTexture = _texture;
            for (var x = 0; x < GridSize; x++)
            {
                for (var y = 0; y < GridSize; y++)
                {
                    _texture.SetPixel(x, y, Color.black);
                }
            }
            _texture.Apply();

            _gradient = _gradientNormal;
        }

        /// <summary>
        /// Each digit is a 3-wide, 5-tall glyph with startY + 4 as its top row, since texture y
        /// grows upward. Cells are added, not set, so repeated calls brighten them. No bounds are
        /// checked: startX must be at most 6 and startY at most 4 on the 9-cell grid. Characters
        /// other than '0' to '9' draw nothing.
        /// </summary>
        private void DrawDigit(int startX, int startY, char digit, float numberStrength)
        {
            if (digit == '0')
            {
                _field[startX, startY] += numberStrength;
                _field[startX, startY + 1] += numberStrength;
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 3] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 3] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '1')
            {
                _field[startX + 1, startY] += numberStrength;
                _field[startX + 1, startY + 1] += numberStrength;
                _field[startX + 1, startY + 2] += numberStrength;
                _field[startX + 1, startY + 3] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;
            }
            if (digit == '2')
            {
                _field[startX, startY] += numberStrength;
                _field[startX, startY + 1] += numberStrength;
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY] += numberStrength;
                _field[startX + 1, startY + 2] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 3] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '3')
            {
                _field[startX, startY] += numberStrength;
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY] += numberStrength;
                _field[startX + 1, startY + 2] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 3] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '4')
            {
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 3] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY + 2] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 3] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '5')
            {
                _field[startX, startY] += numberStrength;
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 3] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY] += numberStrength;
                _field[startX + 1, startY + 2] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '6')
            {
                _field[startX, startY] += numberStrength;
                _field[startX, startY + 1] += numberStrength;
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 3] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY] += numberStrength;
                _field[startX + 1, startY + 2] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '7')
            {
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 3] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '8')
            {
                _field[startX, startY] += numberStrength;
                _field[startX, startY + 1] += numberStrength;
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 3] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY] += numberStrength;
                _field[startX + 1, startY + 2] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 3] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
            if (digit == '9')
            {
                _field[startX, startY + 2] += numberStrength;
                _field[startX, startY + 3] += numberStrength;
                _field[startX, startY + 4] += numberStrength;

                _field[startX + 1, startY + 2] += numberStrength;
                _field[startX + 1, startY + 4] += numberStrength;

                _field[startX + 2, startY] += numberStrength;
                _field[startX + 2, startY + 1] += numberStrength;
                _field[startX + 2, startY + 2] += numberStrength;
                _field[startX + 2, startY + 3] += numberStrength;
                _field[startX + 2, startY + 4] += numberStrength;
            }
        }

        /// <summary>
        /// Finds a glyph in a font atlas of 16 cells per row, each 4 pixels wide and 6 tall,
        /// indexed by character code minus 32 after upper-casing. For example, 'A' (65) gives index
        /// 33, column 1, row 2, so its pixels start at (4, 12). Index 0 (a space) and anything past
        /// 58 return false. A pixel counts as lit when its red channel is above zero.
        /// </summary>
        private bool GetCharacterPixel(int x, int y, char c)
        {
            c = Char.ToUpper(c);
            var index = c - 32;

            if (index > 0 && index <= 58)
            {
                var col = index % 16;
                var row = index / 16;
                var pixel = _fontTexture.GetPixel(col * 4 + x, row * 6 + y);
                return pixel.r > 0;
            }

            return false;
        }

        private void Update()
        {
            // Unscaled time keeps the display animating when the game's time scale changes. The
            // 0.05 s cap stops a long frame from making the wave jump or the fade wipe the grid.
            var deltaTime = Mathf.Min(.05f, Time.unscaledDeltaTime);

            if (Mode == DisplayMode.AnimateWave)
            {
                var fade = Mathf.Clamp01(1 - deltaTime * _fadeRate);
                for (var x = 0; x < GridSize; x++)
                {
                    for (var y = 0; y < GridSize; y++)
                    {
                        _field[x, y] *= fade;
                        var p = new Vector2(x, y) - _waveCenter;
                        var magnitude = p.magnitude;
                        // Cells whose distance lies between _waveRadius - _waveLength and
                        // _waveRadius form the ring. Each gains brightness in proportion to the
                        // radius, so the wave brightens as it spreads.
                        if (magnitude < _waveRadius && magnitude > _waveRadius - _waveLength)
                        {
                            _field[x, y] += _waveRadius * _waveStrength * deltaTime;
                        }
                    }
                }
                _waveRadius += _waveSpeed * deltaTime;

                if (Score.HasValue)
                {
                    _numberTime += deltaTime;
                    // Strength grows with both elapsed time and frame time, so the digits fade in
                    // slowly and then ever faster.
                    var numberStrength = _numberTime * deltaTime * 5f;
                    var numberText = Score.ToString();
                    if (numberText.Length == 1)
                    {
                        // A single digit starts at column 3, centring its three columns. Two
                        // digits sit at columns 1–3 and 5–7 with a gap between. All start at row
                        // 2, so they span rows 2–6.
                        DrawDigit(3, 2, numberText[0], numberStrength);
                    }
                    else if (numberText.Length == 2)
                    {
                        DrawDigit(1, 2, numberText[0], numberStrength);
                        DrawDigit(5, 2, numberText[1], numberStrength);
                    }
                }

                UpdateTextureFromField();
            }
            else if (Mode == DisplayMode.SinWaves)
            {
                // The sine-wave mode uses its own fixed fade of 3 per second, independent of
                // _fadeRate.
                var fade = Mathf.Clamp01(1 - deltaTime * 3f);
                for (var x = 0; x < GridSize; x++)
                {
                    for (var y = 0; y < GridSize; y++)
                    {
                        _field[x, y] *= fade;
                    }

                    // Maps the sine of time and column to a row: (sin/2 + 0.5) × 9 runs from 0 to
                    // 9, and the clamp turns 9 into the top row 8. Each column's phase is offset
                    // by 0.5, so the curve travels across the grid.
                    var value = (int)((Mathf.Sin(Time.unscaledTime * 2 + x * 0.5f) / 2 + .5f) * GridSize);
                    value = Mathf.Clamp(value, 0, GridSize - 1);
                    _field[x, value] += .5f;
                    _field[x, value] = Mathf.Clamp01(_field[x, value]);
                }

                UpdateTextureFromField();
            }
            else if (Mode == DisplayMode.Music)
            {
                var fade = Mathf.Clamp01(1 - deltaTime * _fadeRate);
                for (var x = 0; x < GridSize; x++)
                {
                    for (var y = 0; y < GridSize; y++)
                    {
                        _field[x, y] *= fade;
                    }
                }

                UpdateTextureFromField();
            }
            else if (Mode == DisplayMode.MenuText)
            {
                // Menu text is drawn by callers with DrawCharacter and is not faded, only redrawn.
                UpdateTextureFromField();
            }
            else if (Mode == DisplayMode.FloatingPixel)
            {
                // Writes texture pixels directly as well as the field, without the gradient, and
                // uploads only when the pixel moves.
                _floatingPixelTimer -= Time.unscaledDeltaTime;
                if (_floatingPixelTimer < 0)
                {
                    _texture.SetPixel(_floatingPixel, GridSize - 1, Color.black);

                    _field[_floatingPixel, GridSize - 1] = 0;

                    _floatingPixelTimer = FloatingPixelTime;
                    _floatingPixel += _floatingPixelDirection;
                    // Bounces at the edges: stepping past column 8 moves to 7, and past 0 moves to
                    // 1. The end columns are therefore lit for one step and never twice in a row.
                    if (_floatingPixel >= GridSize)
                    {
                        _floatingPixel = GridSize - 2;
                        _floatingPixelDirection = -_floatingPixelDirection;
                    }
                    else if (_floatingPixel < 0)
                    {
                        _floatingPixelDirection = -_floatingPixelDirection;
                        _floatingPixel = 1;
                    }

                    _texture.SetPixel(_floatingPixel, GridSize - 1, new Color(0, 224f, 255f, 255f));

                    // Keeping the field in step means a wave started by a touchdown begins with
                    // this pixel lit.
                    _field[_floatingPixel, GridSize - 1] = 1;

                    _texture.Apply();
                }
            }
        }

        /// <summary>
        /// Clamps each cell to 0–1, colors it with the current gradient and uploads the whole
        /// texture once.
        /// </summary>
        private void UpdateTextureFromField()
        {
            for (var x = 0; x < GridSize; x++)
            {
                for (var y = 0; y < GridSize; y++)
                {
                    var strength = Mathf.Clamp01(_field[x, y]);
                    var color = _gradient.Evaluate(strength);
                    _texture.SetPixel(x, y, color);
                }
            }
            _texture.Apply();
        }
    }
}
