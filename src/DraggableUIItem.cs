using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Added by FurnitureManager.ShowItems to each item button. Dragging the button starts a preview of
/// its piece, which follows the pointer through FurnitureManager.UpdatePlacement; the drop leaves it
/// held until a click places it.
/// </summary>
public class DraggableUIItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public FurnitureManager.FurnitureData data;

    public void OnBeginDrag(PointerEventData eventData)
    {
        FurnitureManager.Instance.StartPreview(data);
    }

    // The engine begins a drag only on an object with a drag handler. The piece is moved by the
    // manager, so there is nothing to do here.
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        FurnitureManager.Instance.FinalizeDrop();
    }
}
