// Plugin stand-in: echo17's EnhancedScroller (vertical). ReloadData asks the delegate for a cell view for every index
// (no virtualisation) and stacks them top to bottom in a "Container" child, the ScrollRect's content when there is a
// ScrollRect; the views it held before go to an inactive "Recycled Cells" child, from which GetCellView takes one with
// the prefab's cellIdentifier before instantiating the prefab.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScroller : MonoBehaviour
	{
		IEnhancedScrollerDelegate _delegate;
		RectTransform _container;
		RectTransform _recycledContainer;
		readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();
		readonly List<EnhancedScrollerCellView> _recycledCellViews = new List<EnhancedScrollerCellView>();

		public IEnhancedScrollerDelegate Delegate
		{
			get { return _delegate; }
			set { _delegate = value; }
		}

		public void ReloadData(float scrollPositionFactor = 0)
		{
			if (_delegate == null)
				return;
			CreateContainers();
			foreach (EnhancedScrollerCellView cellView in _activeCellViews)
			{
				if (cellView == null)
					continue;
				cellView.transform.SetParent(_recycledContainer, false);
				_recycledCellViews.Add(cellView);
			}
			_activeCellViews.Clear();

			int count = _delegate.GetNumberOfCells(this);
			float offset = 0f;
			for (int i = 0; i < count; i++)
			{
				float size = _delegate.GetCellViewSize(this, i);
				EnhancedScrollerCellView cellView = _delegate.GetCellView(this, i, i);
				cellView.dataIndex = i;
				cellView.cellIndex = i;
				cellView.transform.SetParent(_container, false);
				cellView.transform.SetAsLastSibling();
				RectTransform rect = cellView.transform as RectTransform;
				if (rect != null)
				{
					rect.anchorMin = new Vector2(0f, 1f);
					rect.anchorMax = new Vector2(1f, 1f);
					rect.pivot = new Vector2(0.5f, 1f);
					rect.sizeDelta = new Vector2(0f, size);
					rect.anchoredPosition = new Vector2(0f, -offset);
				}
				_activeCellViews.Add(cellView);
				offset += size;
			}
			_container.sizeDelta = new Vector2(0f, offset);
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			CreateContainers();
			for (int i = 0; i < _recycledCellViews.Count; i++)
			{
				EnhancedScrollerCellView recycled = _recycledCellViews[i];
				if (recycled != null && recycled.cellIdentifier == cellPrefab.cellIdentifier)
				{
					_recycledCellViews.RemoveAt(i);
					recycled.transform.SetParent(_container, false);
					return recycled;
				}
			}
			GameObject go = Instantiate(cellPrefab.gameObject, _container, false);
			return go.GetComponent<EnhancedScrollerCellView>();
		}

		void CreateContainers()
		{
			if (_container != null)
				return;
			ScrollRect scrollRect = GetComponent<ScrollRect>();
			_container = CreateChild("Container", scrollRect != null && scrollRect.viewport != null ? scrollRect.viewport : transform);
			_container.anchorMin = new Vector2(0f, 1f);
			_container.anchorMax = new Vector2(1f, 1f);
			_container.pivot = new Vector2(0.5f, 1f);
			_container.anchoredPosition = Vector2.zero;
			_container.sizeDelta = Vector2.zero;
			if (scrollRect != null)
				scrollRect.content = _container;
			_recycledContainer = CreateChild("Recycled Cells", transform);
			_recycledContainer.gameObject.SetActive(false);
		}

		RectTransform CreateChild(string name, Transform parent)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return (RectTransform)go.transform;
		}
	}
}
