/*
 * Moves a bottom-anchored panel vertically by drag or click and eases it toward targetY every
 * frame. Moving the panel also shifts the leaderboard and championship areas, toggles the side
 * panel and passes Game the split as a fraction of 1920. Positions are design units divided by
 * aspectCorrection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class DragHandle : MonoBehaviour , IBeginDragHandler, IDragHandler, IEndDragHandler,IPointerClickHandler
{

	public SlideToPos sidePanel;
    public RectTransform canvasRect;
    public RectTransform targetArea;
    public RectTransform ldrBoardArea;
    public RectTransform championshipArea;
	public Game game;
	public bool isAnimating = false;
	public bool isDragging = false;
	public bool dragOnSurfaces = true;
	public float targetY = 0;
	/// <summary>
	/// Ramps up from 0 toward 15, so animated moves start slowly; it is held at 15 once the panel
	/// settles.
	/// </summary>
	public float animSpeed = 0;

    // Use this for initialization
    void Start()
    {
		game = Game.instance;
        animSpeed = 0;
        isAnimating = true;
		isDragging = false;
        // Starts at 1495 design units, just above the 1494 point where the top edge begins to
        // move.
        SetYPosition(1495f/game.aspectCorrection);
        targetY = 1495f/game.aspectCorrection;
    }

    // Update is called once per frame
    void Update()
    {
		if(animSpeed < 15)
	        animSpeed += Time.deltaTime * 2.5f;
        if (targetArea != null)
        {
            float currentY = targetArea.offsetMin.y;

            // Each frame covers the fraction deltaTime*animSpeed of the remaining gap, and the
            // panel counts as settled within 0.5 units.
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

    public void OnBeginDrag(PointerEventData eventData)
    {
        
        isDragging = true;
    }

    public void OnDrag(PointerEventData data)
    {
        // Pointer y is converted by screenScale and clamped to 280..1620 design units; for
        // example, y 2000 at scale 1 gives 1620.
        targetY = Mathf.Clamp(data.position.y / game.screenScale, 280, 1620)/game.aspectCorrection;
    }

    public void StartAnimation()
    {
        animSpeed = 0;
        isAnimating = true;
        isDragging = false;
        // Animates to 1015 design units.
        targetY = 1015/game.aspectCorrection;
    }

    private void SetYPosition(float yPos)
    {
        if (targetArea == null)
            return;
        // Snaps to 0 below 50 design units.
        if (yPos * game.aspectCorrection < 50)
            yPos = 0;
        targetArea.offsetMin = new Vector2(0, yPos);
        // Both areas sit 1420 design units below the panel's bottom edge.
        ldrBoardArea.offsetMin = new Vector2(ldrBoardArea.offsetMin.x, yPos - (1420f / Game.instance.aspectCorrection));
        championshipArea.offsetMin = new Vector2(championshipArea.offsetMin.x, yPos - (1420f / Game.instance.aspectCorrection));
        if (yPos*game.aspectCorrection <= 1494)
        {
            targetArea.offsetMax = Vector2.zero;
        }
        else
        {
            // Raising the top by the same amount as the bottom keeps the panel's height fixed
            // while it slides up.
            float top = yPos - (1494f / (game.aspectCorrection));
            targetArea.offsetMax = new Vector2(0, top);
            if (yPos*game.aspectCorrection <= 1619f)
                sidePanel.isHidden = true;
            else
                sidePanel.isHidden = false;
        }
		// For example, 960 design units gives 0.5.
		game.SetViewRect((yPos * game.aspectCorrection) / 1920);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while the panel is moving or during a drag.
        if (isAnimating)
            return;

		if (isDragging)
			return;
		sidePanel.isHidden = true;
            // Clicking toggles the panel. Below 1494 it goes to the top at 1620. Otherwise it goes
            // to 280.
            if (targetArea.offsetMin.y * game.aspectCorrection < 1494)
            {
                targetY = 1620/game.aspectCorrection;
                isAnimating = true;
            }
            else
            {
                targetY = 280/game.aspectCorrection;
                isAnimating = true;
            }
    }
}
