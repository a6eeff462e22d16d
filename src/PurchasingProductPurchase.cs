/*
 * Graph action that starts a purchase by id through Purchasing.Instance.
 */
using CalmScript;

[ScriptNode("Actions/Purchasing/Purchase Product", "Initiate purchase of product wth id.")]
public class PurchasingProductPurchase : ScriptAction
{
	[ScriptPort("productID", "The product ID")]
	private InputPort<string> inputProductID = new InputPort<string>();

	protected override void OnExecuted()
	{
		var productID = inputProductID.GetValue();
		// Only null is rejected here; an empty or unknown id goes to PurchaseProduct, which logs
		// an error.
		if (productID == null) { throw new System.NullReferenceException("productID is null"); }

		var purchasing = Purchasing.Instance;
		if (purchasing == null) { throw new System.NullReferenceException("purchasing has not been initialized"); }

		purchasing.PurchaseProduct(productID);

		// Completes as soon as the request is made; the outcome arrives later through purchasing
		// events.
		SetAsDone();
	}
}
