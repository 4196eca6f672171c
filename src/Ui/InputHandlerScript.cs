using Assets.Scripts.Player;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Ui
{
	public class InputHandlerScript : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler, IInitializePotentialDragHandler
	{
		[SerializeField]
		private WingScript _wing;

		private int _clicks;
		private float _clickTimer;
		private float _inputScale;
		private float _sensitivity = 0.3f;
		private float _straighten;
		private float _turn;

		public void OnDrag(PointerEventData eventData)
		{
			Vector2 delta = eventData.delta * _inputScale;
			float sensitivity = _sensitivity * Game.Instance.UserSettings.Sensitivity;
			// Small drags are damped by a factor that reaches 1 at larger drags, so slight finger
			// moves barely turn the wing.
			float turnScale = Mathf.Clamp01(Mathf.Abs(delta.x) * sensitivity / 1.5f);
			_turn = delta.x * sensitivity * turnScale;
			_straighten = delta.y;
		}

		public void OnInitializePotentialDrag(PointerEventData eventData)
		{
			// Drags begin with no threshold, so the smallest finger move steers.
			eventData.useDragThreshold = false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			_wing.Turning = true;
			_clicks++;
			// A second press within 0.75 s of the first spends a segment on a boost; a later press
			// starts a new count as its first press.
			if (_clickTimer < 0.75f)
			{
				if (_clicks == 2)
				{
					_wing.SelfBoost();
					_clicks = 0;
					_clickTimer = 0f;
				}
			}
			else
			{
				_clicks = 1;
				_clickTimer = 0f;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			_wing.Turning = false;
		}

		private void Start()
		{
			float scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
			// Drag deltas are in screen pixels, so dividing by the canvas scale keeps steering the
			// same at any resolution.
			_inputScale = 1f / scaleFactor;
		}

		private void Update()
		{
			_wing.Turn = _turn;
			_wing.Straighten = _straighten;
			// Input fades out quickly after the finger stops; at 60 fps about a third is lost each
			// frame, and a frame of 50 ms or more clears it.
			_turn *= Mathf.Clamp01(1f - Time.deltaTime * 20f);
			_straighten *= Mathf.Clamp01(1f - Time.deltaTime * 20f);
			if (_clicks > 0)
			{
				_clickTimer += Time.deltaTime;
			}
		}
	}
}
