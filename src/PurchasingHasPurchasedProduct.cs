/*
 * Branch node that follows the true path only when a purchasing instance exists and
 * HasPurchasedProduct confirms the product.
 */
using CalmScript;

[ScriptNode("Actions/Purchasing/Has Purchased Product", "Gets if a specific IAP product has been purchased.")]
public class PurchasingHasPurchasedProduct : BranchScriptAction
{
	[ScriptPort("productId", "The product id.")]
	private InputPort<string> productId = new InputPort<string>();

	protected override void OnExecuted()
	{
		var instance = Purchasing.Instance;

		if (instance == null)
		{
			// A missing instance is logged and the false branch is taken, without throwing.
			LogError("Purchasing has not been initialized!");
		}

		if (instance != null && instance.HasPurchasedProduct(productId))
		{
			ExecuteOnTrue();
		}
		else
		{
			ExecuteOnFalse();
		}
	}
}
