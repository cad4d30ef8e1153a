// Plugin stand-in: echo17's EnhancedScroller, EnhancedScrollerCellView: the component on a cell prefab. Cells whose
// cellIdentifier matches the prefab's are reused.
using System;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public string cellIdentifier;
		[NonSerialized]
		public int cellIndex;
		[NonSerialized]
		public int dataIndex;
	}
}
