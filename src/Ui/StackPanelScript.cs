/*
 * Lays out the active RectTransform children either in a row centred on local x zero or in a
 * column running down from local y zero. Update recomputes the layout every frame, including in
 * the editor. Awake caches the RectTransform that UpdateChildPositions reads, so Awake must run
 * before any layout call.
 */
using UnityEngine;

namespace Assets.Scripts.Ui
{
	[ExecuteInEditMode]
	public class StackPanelScript : MonoBehaviour
	{
		[SerializeField]
		private bool _animate;
		[SerializeField]
		private bool _fitHeightToContent;
		[SerializeField]
		private bool _horizontal;
		[SerializeField]
		private float _padding = 5.0f;
		private RectTransform _rectTransform;

		public void UpdateChildPositions()
		{
			if (_horizontal)
			{
				var maxHeight = 0.0f;
				var totalWidth = 0.0f;
				var validChildren = new System.Collections.Generic.List<RectTransform>();
				for (var i = 0; i < _rectTransform.childCount; i++)
				{
					var child = _rectTransform.GetChild(i) as RectTransform;
					if (child != null && child.gameObject.activeInHierarchy)
					{
						// Each active child adds its width plus one padding, so the total includes
						// a trailing padding. Inactive children and children that are not
						// RectTransforms take no space.
						totalWidth += child.rect.width + _padding;
						validChildren.Add(child);
					}
				}
				// Starting at minus half the total centres the row. For example, widths 100 and 50
				// with padding 5 give a total of 160, so the children sit at x = -80 and x = 25.
				var x = -(totalWidth / 2.0f);
				foreach (var child in validChildren)
				{
					if (child.rect.height > maxHeight)
						maxHeight = child.rect.height;
					child.transform.localPosition = new Vector3(x, child.transform.localPosition.y, 0.0f);

					x += child.rect.width + _padding;
				}
				if (_fitHeightToContent)
				{
					var size = _rectTransform.sizeDelta;
					// Fit-to-content here sets width from the summed widths plus padding.
					size.x = totalWidth;
					_rectTransform.sizeDelta = size;
				}
			}
			else
			{
				var maxWidth = 0.0f;
				var totalHeight = 0.0f;
				var y = 0.0f;
				for (var i = 0; i < _rectTransform.childCount; i++)
				{
					var child = _rectTransform.GetChild(i) as RectTransform;
					if (child != null && child.gameObject.activeInHierarchy)
					{
						totalHeight += child.rect.height + _padding;
						if (child.rect.width > maxWidth)
							maxWidth = child.rect.width;


						var localY = y;
						if (_animate)
						{
							var delta = y - child.transform.localPosition.y;
							// The capped frame time is multiplied by 10, so each frame closes at
							// most half of the remaining gap, or about 0.16 of it at 60 fps.
							localY = child.transform.localPosition.y + delta * Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 0.05f)*10.0f;
						}
						child.transform.localPosition = new Vector3(child.transform.localPosition.x, localY, 0.0f);
						y -= (child.rect.height + _padding);
					}
				}
				if (_fitHeightToContent)
				{
					var size = _rectTransform.sizeDelta;
					size.y = totalHeight;
					_rectTransform.sizeDelta = size;
				}
			}
		}

		protected virtual void Awake()
		{
			_rectTransform = GetComponent<RectTransform>();
		}

		protected virtual void Update()
		{
			UpdateChildPositions();
		}
	}
}
