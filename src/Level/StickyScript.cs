using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.Player;

namespace Assets.Scripts.Level
{
	/// <summary>
	///     This class is responsible for moving and managing dynamic elements of a level.
	/// </summary>
	public class StickyScript : MonoBehaviour
	{
		/// <summary>
		///     This value specifies whether or not the StickyScript is currently moving the Gameobject, and is used to
		///     determine whether or not PlayerScript triggers wing cloning.
		/// </summary>
		public bool CurrentlyActive
		{
			get
			{
				// True only between the player coming within _threshold and the exit starting.
				return _started && !_animatingExit && !_done;
			}
		}

		protected virtual void Start()
		{		
			_wing = LevelScript.Instance.Wing;
			// Once the object has been pulled _travelDistance below its start, it exits.
			_minPosition = transform.position.y - _travelDistance;
		}

		protected virtual void Update()
		{
			Vector3 position = transform.position;

			//have object start down against ground until player gets close
			if (!_started)
			{
				// Starts when the wing is below the object plus _threshold.
				if (_wing.transform.position.y < position.y + _threshold)
				{
					_started = true;
				}
			}

			if (_started && !_done)
			{
				//object magically stays at ground most of the time.
				float y = _wing.transform.position.y - _threshold;
				// The object only ever moves down, staying _threshold above the wing.
				if (y < position.y)
				{
					position.y = y;
				}
				//modify lateral position
				if (_lateralSpeed != 0.0f && !_animatingExit)
				{
					// Sideways sway spans plus or minus 12 units; the velocity is kept so a
					// lateral exit continues in the same direction.
					float x = Mathf.Sin(_moveTime * _lateralSpeed) * 12;
					_lastLateralVelocity = (x - position.x) / Time.deltaTime;
					position.x = x;
				}

				if (y < position.y)
				{
					position.y = y;
				}
				transform.position = position;

				//moves platform with player
				_moveTime += Time.deltaTime;

				//parent moved too far away from player, time for a change
				if (position.y < _minPosition)
				{
					_animatingExit = true;
					if (StickyScriptExitMode.Disappear == _exitMode)
					{
						gameObject.SetActive(false);
					}
					else if (StickyScriptExitMode.FadeOut == _exitMode)
					{
						FadeOut();
					}
					else if (StickyScriptExitMode.Vertical == _exitMode)
					{
						// Vertical exit just stops updating, leaving the object in place.
						_done = true;
					}
				}

				//animating off screen, increase time and away from level
				if (_animatingExit && StickyScriptExitMode.Lateral == _exitMode)
				{
					// Lateral exit accelerates by a factor of (1 + 2·dt) per frame until it is 50
					// units from centre, then deactivates. With zero lateral speed it deactivates
					// immediately.
					if (Mathf.Abs(position.x) < 50.0f && _lateralSpeed!=0f)
					{
						//dancing away from center
						position.x += _lastLateralVelocity * Time.deltaTime;
						transform.position = position;
						_lastLateralVelocity *= (1.0f + 2.0f * Time.deltaTime);
					}
					else
					{
						//disappear when off screen
						gameObject.SetActive(false);
					}
				}

				transform.position = position;
			}
		}

		/// <summary>
		/// Only UI Graphics and SpriteRenderers fade; the object deactivates when any tween
		/// finishes, and immediately never if it has neither.
		/// </summary>
		private void FadeOut()
		{
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			foreach (Graphic graphic in graphics)
			{
				Color currentColor = graphic.color;
				currentColor.a = 0f;
				DOTween.To(() => graphic.color, x => graphic.color = x, currentColor, 0.5f)
					.OnComplete(() =>
				{
					gameObject.SetActive(false);
				});
			}

			SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in spriteRenderers)
			{
				Color currentColor = spriteRenderer.color;
				currentColor.a = 0f;
				DOTween.To(() => spriteRenderer.color, x => spriteRenderer.color = x, currentColor, 0.5f)
					.OnComplete(() =>
					{
						gameObject.SetActive(false);
					});
			}
		}

		public enum StickyScriptExitMode
		{
			Vertical = 0,
			Lateral = 1,
			Disappear = 2,
			FadeOut = 3
		}

		private bool _animatingExit = false;
		private bool _done = false;
		[SerializeField] private StickyScriptExitMode _exitMode;
		private float _lastLateralVelocity = 0.0f;
		[SerializeField] private float _lateralSpeed = 0.0f;
		private float _minPosition = 0.0f;
		private float _moveTime = 0.0f;
		private bool _started = false;
		[SerializeField] private float _threshold = 50.0f;
		[SerializeField] private float _travelDistance = 100.0f;
		private WingScript _wing;
	}
}
