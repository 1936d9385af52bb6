/*
 * Lets the user drag a bottom-anchored panel vertically, where it follows the pointer at once, and
 * otherwise eases it toward the last dragged position in Update. Unlike DragHandle, pointer y is
 * used unscaled, and gameAspectCorrection only decides when the top edge moves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class DragPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    float animSpeed = 15;
    /// <summary>
    /// Starts at 0, so before any drag Update eases the panel toward the bottom.
    /// </summary>
    float targetY;
    bool isDragging = false;
    bool isAnimating = false;
    public RectTransform targetArea;
    public float gameAspectCorrection;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (animSpeed < 15)
            animSpeed += Time.deltaTime * 2.5f;
        if (targetArea != null)
        {
            float currentY = targetArea.offsetMin.y;

            if (Mathf.Abs(currentY - targetY) > 0.5f)
            {

                SetYPosition(Mathf.Lerp(currentY, targetY, Time.deltaTime * animSpeed));
            }
            else
            {
                isAnimating = false;
                animSpeed = 15;
            }
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
        isDragging = true;
    }

    public void OnDrag(PointerEventData data)
    {
        // Clamped to 280..1620 and applied immediately, so the panel tracks the pointer without
        // easing.
        float move = Mathf.Clamp(data.position.y, 280, 1620);
        targetY = move;

        SetYPosition(move);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }

    private void SetYPosition(float yPos)
    {
        if (targetArea == null)
            return;
        targetArea.offsetMin = new Vector2(0, yPos);
        if (yPos * gameAspectCorrection <= 1494)
        {
            targetArea.offsetMax = Vector2.zero;
        }
        else
        {
            // Raising the top together with the bottom keeps the panel height fixed above the
            // threshold.
            float top = yPos - (1494f / (gameAspectCorrection));
            targetArea.offsetMax = new Vector2(0, top);
        }
    }

}
