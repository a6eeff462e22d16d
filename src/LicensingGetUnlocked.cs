#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

using CalmScript;

/// <summary>
/// Produces state of product license
/// </summary>
[ScriptNode("Licensing/Is Licensing Unlocked", "Check if products is unlocked using secret key.")]
public class LicensingGetUnlocked : BranchScriptAction
{
    protected override void OnExecuted()
    {
        Licensing licensing = Licensing.Instance;

        if (licensing.LicenseUnlocked)
            ExecuteOnTrue();
        else
            ExecuteOnFalse();

    }
}
