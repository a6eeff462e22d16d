// Stand-in for Unity's UnityEngine.UI.InputField: a selectable that holds the text the user typed
// (the host sets `text`). Nothing is drawn. Not Unity's code.
namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
