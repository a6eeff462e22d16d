/*
 * Marks the UIButtonBase subclasses that OidScanListener triggers when their object id is scanned.
 */
using UnityEngine.UI;

namespace Acronym
{
    public abstract class InteractableBase : UIButtonBase
    {
    }
}
