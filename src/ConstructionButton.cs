/*
 * Makes a UI element act as a press-and-hold construction button. On pointer down it shrinks to
 * 90% scale, raises onClick when the handler allows placing, plays a click sound, then runs the
 * configured action on the shared ConstructionHandler. Buy, Clone, Cancel and Delete act once per
 * press. Move and Rotate set handler flags that stay set until pointer up clears them and restores
 * the scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ConstructionButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public enum WhatButton { Buy, Clone, Cancel, Move, Rotate, Delete };
    public WhatButton WhatThisDoes;

    public ConstructionHandler constructionHandler;

    public delegate void clickDelegate();
    /// <summary>
    /// Raised only on press and only while the handler's CanPlace is true; the null check skips it
    /// when nothing has subscribed.
    /// </summary>
    public event clickDelegate onClick;






    void Start()
    {
    }

    void Update()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 0.9f;
        // This runs before the switch, so it fires for every button type, not just Buy.
        if (constructionHandler.CanPlace&&onClick!=null)onClick();
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        switch (WhatThisDoes)
        {
            case WhatButton.Buy:
                constructionHandler.TryPlacing();
                break;
            case WhatButton.Clone:
                constructionHandler.CloneBuilding();
                break;
            case WhatButton.Cancel:
                constructionHandler.StopBuilding(true);
                break;
            case WhatButton.Move:
                // The offset uses the screen position where the press began, and is computed
                // before the grab flag is set.
                constructionHandler.CalcMoveButtonOffset(eventData.pressPosition);
                constructionHandler.GrabbedObjectFromButton = true;
                break;
            case WhatButton.Rotate:
                // CurrentBuildingObj must be non-null here, or this line throws a
                // NullReferenceException.
                constructionHandler.InitialBuildingRot = constructionHandler.CurrentBuildingObj.transform.rotation.eulerAngles;
                constructionHandler.Rotating = true;
                break;
            case WhatButton.Delete:
                constructionHandler.DeleteBuilding();
                break;
        }

        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
        // Only Move and Rotate need release handling; each clears the flag its press set.
        switch (WhatThisDoes)
        {
            case WhatButton.Move:
                constructionHandler.GrabbedObjectFromButton = false;
                break;
            case WhatButton.Rotate:
                constructionHandler.Rotating = false;
                break;
        }
    }
}
