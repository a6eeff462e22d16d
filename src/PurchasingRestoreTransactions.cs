/*
 * Graph action that asks the purchasing instance to restore transactions, and throws when no
 * instance exists.
 */
using CalmScript;

[ScriptNode("Actions/Purchasing/Restore Transactions", "Restore transactions")]
public class PurchasingRestoreTransactions : ScriptAction
{
	protected override void OnExecuted()
	{
		var purchasing = Purchasing.Instance;
		if (purchasing == null) { throw new System.NullReferenceException("purchasing has not been initialized"); }

		purchasing.RestoreTransactions();

		SetAsDone();
	}
}
