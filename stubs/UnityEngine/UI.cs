// Stand-in for Unity's UnityEngine.UI components: they hold their state (colour, texture, text,
// interactable) and Button.onClick invokes for real when the host clicks it. Nothing is drawn. Not
// Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>
        /// Null when nothing is set, here and in Image and RawImage, where Unity falls back to its
        /// white texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }

    public partial class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get; set; }
        public override Texture mainTexture { get { return m_Sprite == null ? null : m_Sprite.texture; } }
    }

    public partial class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public override Texture mainTexture { get { return m_Texture; } }
    }

    public partial class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public partial class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>
        /// Ignores canvas groups, which in Unity can also block interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        public virtual void Select()
        {
            if (EventSystem.current != null) { EventSystem.current.SetSelectedGameObject(gameObject); }
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button triggers the click here; Unity's Button answers only the left
            // button.
            if (IsActive() && IsInteractable()) { m_OnClick.Invoke(); }
        }
    }
}

namespace UnityEngine
{
}
