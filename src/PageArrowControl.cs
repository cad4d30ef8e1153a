/*
 * Shows or hides the left and right arrows for a UIPage and turns arrow clicks into page steps.
 * Start subscribes to the page's change event and to the buttons' clicks. Every page change then
 * recomputes which arrows are visible.
 */
using Jalledex;
using UnityEngine;
using UnityEngine.UI;

public class PageArrowControl : MonoBehaviour
{
    public UIPage page;
    public Button leftArrow;
    public Button rightArrow;
    /// <summary>
    /// Arrows are faded by alpha rather than deactivated, so a hidden arrow stays active and keeps
    /// its layout.
    /// </summary>
    void SetAlpha(GameObject go,float alpha)
    {
        var cv = go.GetComponent<CanvasRenderer>();
        cv.SetAlpha(alpha);
        // This list also includes the root's own CanvasRenderer, so the root gets the same alpha
        // twice.
        var all = go.GetComponentsInChildren<CanvasRenderer>();
        foreach (var v in all)
        {
            v.SetAlpha(alpha);
        }
    }

    void Start()
    {
        // The arrows keep their initial look until the first page change or an outside call to
        // ResetPageVisible.
        if (page == null)
        {
            Debugger.Error("PageArrowControl failed! page is null!");
            return;
        }
        page.OnPageChanged += OnPageChanged;
        if (leftArrow != null)
        {
            leftArrow.onClick.AddListener(OnLeftClicked);
        }
        if (rightArrow != null)
        {
            rightArrow.onClick.AddListener(OnRightClicked);
        }
    }

    public void ResetPageVisible(int pageIndex)
    {
        if (leftArrow != null)
        {
            if (pageIndex <= 0)
            {
                SetAlpha(leftArrow.gameObject, 0);
            }else
            {
                SetAlpha(leftArrow.gameObject, 1);
            }
        }
        if (rightArrow != null)
        {
            // With three pages, index 0 hides the left arrow, index 2 hides the right arrow, and
            // index 1 shows both.
            if (pageIndex >= page.TotalPageCount - 1)
            {
                SetAlpha(rightArrow.gameObject, 0);
            }
            else
            {
                SetAlpha(rightArrow.gameObject, 1);
            }
        } 
    }

    void OnPageChanged(int pageCount,int pageIndex)
    {
        ResetPageVisible(pageIndex);
    }

    void OnLeftClicked()
    {
        // The step is not clamped here; the range is left to SetPage.
        page.SetPage(page.CurrentPageIndex - 1, false);
    }

    void OnRightClicked()
    {
        page.SetPage(page.CurrentPageIndex + 1, false);
    }
}
