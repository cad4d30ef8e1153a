/*
 * Drives the newbie guide overlay: a prefab with a dimming mask, a pointing arrow, a highlight
 * effect and two text boxes, built once when the singleton is constructed and kept hidden under
 * the UI stack. GuideSelectable highlights a UI element by placing the effect on it, choosing a
 * free side for the arrow and text through CalculateTextPosition, and lifting the element above
 * the mask with its own canvas and sorting order; GuideStory shows centred text instead. Both can
 * attach a selected-event component whose handler calls Release and then the caller's callback.
 * Release undoes the per-element canvases recorded in canvasTransformList and hides every part, so
 * the same overlay serves the next step.
 */
namespace Jalledex.NewbieGuide
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class NewbieGuideMgr : Singleton<NewbieGuideMgr>
    {
        GameObject newbieGuide;
        RectTransform rectMask;
        RectTransform overMask;
        RectTransform directional;
        RectTransform centerEffect;
        RectTransform guideText;
        RectTransform guideCenterText;
        Text guideTextObject;
        Text guideCenterTextObject;
        Image maskImage;
        Canvas canvas, overMaskCanvas, guideCanvas;
        /// <summary>
        /// Elements given a canvas by SetCanvasParameter, remembered so Release can strip or
        /// disable those canvases.
        /// </summary>
        List<RectTransform> canvasTransformList = new List<RectTransform>();

        /// <summary>
        /// Gap in canvas units between the arrow and the guide text.
        /// </summary>
        public const float textSpacing = 15.0f;

        public NewbieGuideMgr()
        {
            // Loads the prefab synchronously, so the first access to Instance pays the load and
            // setup cost.
            GameObject asset = AssetManager.LoadResource("UI/GuideRectMask.asset") as GameObject;
            InitAsset(asset);
        }

        void InitAsset(GameObject assetObject)
        {
            newbieGuide = GameObject.Instantiate(assetObject);
            // Parented with worldPositionStays false, so the instance keeps its prefab layout
            // relative to the UI stack.
            newbieGuide.transform.SetParent(Singleton<UIPanelManager>.Instance.UIStack.transform, false);
            newbieGuide.SetActive(false);
            // These lookups depend on the child names in the prefab; a renamed child leaves its
            // field null and later calls that use it throw.
            rectMask = newbieGuide.transform.Find("Canvas") as RectTransform;
            overMask = newbieGuide.transform.Find("Mask") as RectTransform;
            directional = newbieGuide.transform.Find("Canvas/Directional") as RectTransform;
            centerEffect = newbieGuide.transform.Find("Canvas/CenterEffect") as RectTransform;
            guideText = newbieGuide.transform.Find("Canvas/GuideText") as RectTransform;
            guideCenterText = newbieGuide.transform.Find("Canvas/GuideCenterText") as RectTransform;
            guideTextObject = guideText.GetComponentInChildren<Text>(true);
            guideCenterTextObject = guideCenterText.GetComponentInChildren<Text>(true);
            maskImage = overMask.GetComponent<Image>();
            overMaskCanvas = overMask.GetComponent<Canvas>();
            guideCanvas = rectMask.GetComponent<Canvas>();
            canvas = Singleton<UIPanelManager>.Instance.Canvas;
            // Starts from the fully hidden state with an empty element list.
            Release();
        }

        /// <summary>
        /// Acts only when a GraphicRaycaster is present. On an active object the raycaster is
        /// destroyed before the canvas because it depends on the canvas; on an inactive one both
        /// are just disabled.
        /// </summary>
        static void DestroyCanvas(RectTransform rectTransform)
        {
            if (rectTransform == null)
                return;
            Canvas canvas = rectTransform.gameObject.GetComponent<Canvas>();
            GraphicRaycaster raycaster = rectTransform.gameObject.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
            {
                if (rectTransform.gameObject.activeInHierarchy)
                {
                    GameObject.DestroyImmediate(raycaster);
                    GameObject.DestroyImmediate(canvas);
                }
                else
                {
                    canvas.enabled = false;
                    raycaster.enabled = false;
                }
            }
        }

        /// <summary>
        /// Run by each selected-event handler before the caller's callback, so the callback starts
        /// with the overlay hidden.
        /// </summary>
        public void Release()
        {
            foreach (var rectTransform in canvasTransformList)
            {
                DestroyCanvas(rectTransform);
            }
            canvasTransformList.Clear();
            directional.gameObject.SetActive(false);
            centerEffect.gameObject.SetActive(false);
            guideText.gameObject.SetActive(false);
            guideCenterText.gameObject.SetActive(false);
            overMask.gameObject.SetActive(false);
            newbieGuide.SetActive(false);
        }

        public void RemoveOverMaskEvent()
        {
            // GetComponent returns only the first ISelectedEvent, so one call removes one handler.
            var component = overMask.GetComponent<ISelectedEvent>();
            if (component != null) Object.DestroyImmediate(component as Object);
        }

        public void EnableMaskAlpha(bool enable)
        {
            // Keeps the mask's RGB and switches alpha between 0.4 and fully clear.
            maskImage.color = new Color(maskImage.color.r, maskImage.color.g, maskImage.color.b, enable ? 0.4f : 0);
        }

        public void EnableOverMask()
        {
            // Puts the mask two above the top panel's canvas, or at 2 if that panel has no Canvas,
            // leaving room for a lifted element at +1 and the guide at +2 above the mask.
            Canvas parent = Singleton<UIPanelManager>.Instance.panelStack.GetTop().panel.GetComponent<Canvas>();
            overMaskCanvas.sortingOrder = parent != null ? parent.sortingOrder + 2 : 2;
            overMask.gameObject.SetActive(true);
        }

        public GameObject GetNewbieGuide()
        {
            return newbieGuide;
        }

        public void GuideSelectable(RectTransform rectTransform, System.Action callback = null, SelectedType selectedType = SelectedType.Automatic)
        {
            if (callback != null)
            {
                // Without a callback no event component is added and the element is only
                // highlighted.
                var component = CreateSelectedEvent(rectTransform.gameObject, selectedType);
                component.selectedEvent += disable =>
                {
                    Release();
                    callback();
                };
            }

            Vector2 canvasDistance;
            Camera uiCamera = canvas.worldCamera;
            RectTransform canvasTrans = canvas.transform as RectTransform;
            // Converts the element's pivot from world to screen to root-canvas local coordinates,
            // so the effect is placed in the canvas's own space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasTrans, uiCamera.WorldToScreenPoint(rectTransform.position), uiCamera, out canvasDistance);

            // rect.position is the rect's lower-left corner relative to the pivot, so adding half
            // the size lands on the rect centre; e.g. size 100x40 with pivot (0,0) adds (50,20),
            // with pivot (0.5,0.5) adds (-50,-20)+(50,20)=0.
            centerEffect.anchoredPosition = canvasDistance + rectTransform.rect.position + rectTransform.rect.size * 0.5f;

            //计算引导框位置
            guideText.sizeDelta = Vector2.zero;

            // guideText is positioned here but not activated; only the arrow and effect are shown
            // by this method.
            CalculateTextPosition(centerEffect, guideText, directional, canvasTrans.rect, canvasDistance, rectTransform.rect);

            directional.gameObject.SetActive(true);
            centerEffect.gameObject.SetActive(true);

            //设置层级
            if (overMask.gameObject.activeSelf)
            {
                // With the mask showing, the element gets its own canvas above it, and its
                // raycaster is enabled only when a callback is waiting for input.
                SetCanvasParameter(rectTransform, callback != null);
            }
            else
            {
                // Without the mask only the guide canvas is raised, two above the nearest canvas
                // on or above the element.
                Canvas rectCanvas = rectTransform.GetComponentInParent<Canvas>();
                guideCanvas.sortingOrder = rectCanvas.sortingOrder + 2;
            }
        }
        public void GuideStory(string story, System.Action callback)
        {
            // Only the centred text is shown; the mask and window visibility are not changed here.
            guideCenterTextObject.text = story;
            guideCenterText.gameObject.SetActive(true);
            if (callback != null)
            {
                // The event goes on the mask object, so the story is dismissed by pressing the
                // mask rather than a highlighted element.
                var component = CreateSelectedEvent(overMask.gameObject, SelectedType.Automatic);
                component.selectedEvent += disable =>
                {
                    Release();
                    callback();
                };
            }
        }

        public void ShowWindow()
        {
            // Moved to last sibling so it draws after the other UI under the same parent.
            newbieGuide.transform.SetAsLastSibling();
            newbieGuide.SetActive(true);
        }
        void SetCanvasParameter(RectTransform rectTransform, bool enableRaycaster)
        {
            GameObject elementObject = rectTransform.gameObject;
            // Searches from the parent so a canvas already on the element itself is not taken as
            // the reference. E.g. a parent canvas at order 10 gives mask 12, element 13, guide 14.
            Canvas parent = elementObject.transform.parent != null ? elementObject.transform.parent.GetComponentInParent<Canvas>() : null;
            overMaskCanvas.sortingOrder = parent != null ? parent.sortingOrder + 2 : 2;
            Canvas canvas = Util.GetOrAddComponent<Canvas>(elementObject);
            GraphicRaycaster raycaster = Util.GetOrAddComponent<GraphicRaycaster>(elementObject);
            // For an inactive element, overrideSorting is left to ActiveOverrideSortting, which
            // sets it in Start when the object becomes active.
            if (elementObject.activeInHierarchy)
            {
                canvas.overrideSorting = true;
            }
            else
            {
                var overrideSorting = Util.GetOrAddComponent<ActiveOverrideSortting>(elementObject);
                overrideSorting.canvas = canvas;
            }
            canvas.sortingOrder = overMaskCanvas.sortingOrder + 1;
            guideCanvas.sortingOrder = overMaskCanvas.sortingOrder + 2;
            canvas.enabled = true;
            raycaster.enabled = enableRaycaster;
            // Entries are not de-duplicated; a repeated element is visited again by Release, which
            // finds no raycaster left after the first pass destroyed it and does nothing.
            canvasTransformList.Add(rectTransform);
        }

        static ISelectedEvent CreateSelectedEvent(GameObject gameObject, SelectedType selectedType)
        {
            switch (selectedType)
            {
                case SelectedType.PointerDown: return gameObject.AddComponent<PointerDownEvent>();
                case SelectedType.PointerUp: return gameObject.AddComponent<PointerUpvent>();
                case SelectedType.PointerClick: return gameObject.AddComponent<PointerClickEvent>();
                // Automatic uses a click event when the object already has a click handler such as
                // a Button, otherwise a pointer-down event.
                default:
                    {
                        if (gameObject.GetComponent<IPointerClickHandler>() != null)
                            return gameObject.AddComponent<PointerClickEvent>();
                        else
                            return gameObject.AddComponent<PointerDownEvent>();
                    }
            }
        }

        /// <summary>
        /// Tries four placements in order and takes the first that fits: text right of the effect,
        /// text left, text left with the arrow at the top, and finally text right with the arrow at
        /// the top. Positions are anchored coordinates measured from the canvas centre, so the
        /// edges sit at plus or minus half the canvas size. directionalTransform may be null;
        /// centerTransform and guideText may not.
        /// </summary>
        public static void CalculateTextPosition(RectTransform centerTransform, RectTransform guideText, RectTransform directionalTransform, Rect canvasRect, Vector2 canvasPoint, Rect elementRect)
        {
            float halfCanvasWidth = canvasRect.width * 0.5f;
            float halfCanvasHeight = canvasRect.height * 0.5f;

            float halfDirWidth = directionalTransform != null ? directionalTransform.rect.width * 0.5f : 0;
            float halfDirHeight = directionalTransform != null ? directionalTransform.rect.height * 0.5f : 0;
            
            float halfEffectWidth = centerTransform.rect.width * 0.5f;
            float halfEffectHeight = centerTransform.rect.height * 0.5f;

            Vector2 guidePos;
            // The right side fits when the effect's right edge plus arrow, spacing and text width
            // stays inside the canvas, and the effect's bottom is more than half an arrow above
            // the bottom edge. E.g. canvas 1280x720, effect at (400,0) sized 100x100, arrow 60x60,
            // text 300 wide: 400+50+30+15+300=795 exceeds 640, so this case fails.
            if (centerTransform.anchoredPosition.x + halfEffectWidth + halfDirWidth + textSpacing + guideText.rect.width < halfCanvasWidth
                && centerTransform.anchoredPosition.y - halfEffectHeight + halfCanvasHeight > halfDirHeight)
            {
                //左边
                guidePos = new Vector2(centerTransform.anchoredPosition.x + halfEffectWidth, centerTransform.anchoredPosition.y - halfEffectHeight);

                if (directionalTransform != null)
                {
                    directionalTransform.rotation = Quaternion.identity;
                    directionalTransform.anchoredPosition = guidePos;
                }

                guideText.anchoredPosition = new Vector2(guidePos.x + halfDirWidth + textSpacing, guidePos.y - halfDirHeight);
            }
            else if (centerTransform.anchoredPosition.x + halfCanvasWidth > halfEffectWidth + halfDirWidth + textSpacing + guideText.rect.width
                && centerTransform.anchoredPosition.y - halfEffectHeight + halfCanvasHeight > halfDirHeight)
            {
                //right
                guidePos = new Vector2(centerTransform.anchoredPosition.x - halfEffectWidth, centerTransform.anchoredPosition.y - halfEffectHeight);
                if (directionalTransform != null)
                {
                    // Flipped about Y so the arrow faces the opposite way from the first case.
                    directionalTransform.rotation = Quaternion.Euler(0, -180, 0);
                    directionalTransform.anchoredPosition = guidePos;
                }

                // Continuing the example: this case passes (1040 > 395 and 310 > 30), guidePos is
                // (350,-50), so the text goes to (350-300-30-15, -50-30) = (5,-80).
                guideText.anchoredPosition = new Vector2(guidePos.x - guideText.rect.width - halfDirWidth - textSpacing, guidePos.y - halfDirHeight);
            }
            else if (centerTransform.anchoredPosition.x + halfCanvasWidth > halfEffectWidth + halfDirWidth + textSpacing + guideText.rect.width
                && centerTransform.anchoredPosition.y + halfEffectHeight + Mathf.Max(halfDirHeight, guideText.rect.height) <= halfCanvasHeight)
            {
                //top
                guidePos = new Vector2(centerTransform.anchoredPosition.x - halfEffectWidth, centerTransform.anchoredPosition.y + halfEffectHeight);
                if (directionalTransform != null)
                {
                    // The arrow sits at the effect's top-left corner, turned 180 degrees in the
                    // screen plane.
                    directionalTransform.rotation = Quaternion.Euler(0, 0, 180);
                    directionalTransform.anchoredPosition = guidePos;
                }

                guideText.anchoredPosition = new Vector2(guidePos.x - guideText.rect.width - halfDirWidth - textSpacing, guidePos.y - halfDirHeight);
            }
            else
            {
                //down
                guidePos = new Vector2(centerTransform.anchoredPosition.x + halfEffectWidth, centerTransform.anchoredPosition.y + halfEffectHeight);
                if (directionalTransform != null)
                {
                    // Fallback taken whenever no earlier case fits, with no further bounds check;
                    // the arrow sits at the top-right corner, turned 90 degrees.
                    directionalTransform.rotation = Quaternion.Euler(0, 0, 90);
                    directionalTransform.anchoredPosition = guidePos;
                }


                guideText.anchoredPosition = new Vector2(guidePos.x + halfDirWidth + textSpacing, guidePos.y - halfDirHeight);
            }
        }
    }
}
