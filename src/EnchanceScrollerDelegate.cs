/*
 * Feeds an EnhancedScroller from a plain list. Assigning Data registers this component as the
 * scroller's delegate and reloads the scroller. The scroller then asks this component for the item
 * count, a fixed cell size and each cell view. Cell views come from the scroller's pool for one
 * prefab and are filled in by the onUpdateCellView callback.
 */
using UnityEngine;
using System.Collections;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
namespace Jalledex{
    [RequireComponent(typeof(EnhancedScroller))]
    public class EnchanceScrollerDelegate : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public float size = 100f;
        public EnhancedScrollerCellView cellViewPrefab;
        public delegate void OnUpdateCellView(EnhancedScrollerCellView view, int dataIndex,int cellIndex);
        public OnUpdateCellView onUpdateCellView;

        IList data;
        EnhancedScroller scroller_;

        /// <summary>
        /// The delegate is registered on first use, so the scroller has no delegate until Data is
        /// set or this property is read.
        /// </summary>
        EnhancedScroller Scroller
        {
            get
            {
                if (scroller_ == null)
                {
                    scroller_ = GetComponent<EnhancedScroller>();
                    scroller_.Delegate = this;
                }
                return scroller_;
            }
        }

        public IList Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
                Scroller.ReloadData();
            }
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Data must be assigned before the scroller asks for its cells.
            return data.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return size;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The returned view may be a reused one, so the callback is where its content gets
            // refreshed for this dataIndex.
            EnhancedScrollerCellView view = scroller.GetCellView(cellViewPrefab);
            if (onUpdateCellView != null)
            {
                onUpdateCellView(view, dataIndex,cellIndex);
            }
            return view;
        }
    }
}
