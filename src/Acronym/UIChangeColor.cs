/*
 * Cycles the sibling Graphic's color through a serialized list, one step per click, and wraps back
 * to the first entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    public class UIChangeColor : InteractableBase
    {
        [SerializeField]
        private Color[] colors;

        private int index;

        private Graphic graphic;
        public Graphic Graphic
        {
            get
            {
                if (graphic == null)
                {
                    graphic = GetComponent<Graphic>();
                }
                return graphic;
            }
        }

        public override void OnButtonClick()
        {
            // index starts at 0 and is advanced before use, so with three colors successive clicks
            // show entries 1, 2, 0, 1, and this component does not apply the first entry until the
            // list wraps.
            index++;
            if (index >= colors.Length)
            {
                index = 0;
            }
            Graphic.color = colors[index];
        }

        void Reset()
        {
            // Seeds a single white entry when the component is reset with an empty list.
            if (colors == null || colors.Length == 0)
            {
                colors = new Color[1];
                colors[0] = Color.white;
            }
        }
    }
}
