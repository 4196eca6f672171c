/*
 * Raises OnDoubleClick when a second press is released less than 0.75 s after the first press. The
 * timer runs only while presses are counted, and a later release clears everything.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Ui
{
	public class DoubleClickHandlerScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public event System.EventHandler OnDoubleClick;

		private int _clicks;
		private float _clickTimer;

		public void OnPointerDown(PointerEventData eventData)
		{
			_clicks++;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (_clickTimer < 0.75f)
			{
				if (_clicks == 2)
				{
					if (OnDoubleClick != null)
					{
						OnDoubleClick(this, new System.EventArgs());
					}
					_clicks = 0;
					_clickTimer = 0f;
				}
			}
			else
			{
				_clicks = 0;
				_clickTimer = 0f;
			}
		}

		private void Update()
		{
			if (_clicks > 0)
			{
				_clickTimer += Time.deltaTime;
			}
		}
	}
}
