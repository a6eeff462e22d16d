using UnityEngine;

namespace ObteNex
{
    /// <summary>
    /// Animation script played on read-along open animation.
    /// </summary>
	public class MenuItemBookOpen : StateMachineBehaviour
	{

		// Override Methods ---

		public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			// The Animator must sit on the same object as a MenuItemBook, or this throws.
			MenuItemBook menuItemBook = animator.GetComponent<MenuItemBook>();
			menuItemBook.OnAnimationOpened();
		}

    }
}
