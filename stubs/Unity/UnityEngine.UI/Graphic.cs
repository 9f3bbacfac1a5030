// Stand-in for UnityEngine.UI's graphics (Unity UI): Graphic, MaskableGraphic, Image, Text and the GraphicRaycaster.
// Nothing is drawn; they keep their values.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // No graphic is drawn on a screen here, so none is ever under the pointer: resultAppendList stays as it is.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
