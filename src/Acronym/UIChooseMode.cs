/*
 * Sets the global book read mode to the serialized value when clicked.
 */
namespace Acronym
{
    public class UIChooseMode : UIButtonBase
    {
        public Book.ReadMode mode;

        public override void OnButtonClick()
        {
            Book.Mode = mode;
        }
    }
}
