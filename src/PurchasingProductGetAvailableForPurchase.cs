/*
 * Graph action that outputs the store's availableToPurchase flag for a Product supplied as input.
 */
using CalmScript;
using UnityEngine.Purchasing;

[ScriptNode("Actions/Purchasing/Product/Get Available For Purchase", "Return true if the product is available for purchase.")]
public class PurchasingProductGetAvailableForPurchase : ScriptAction
{
	[ScriptPort("product", "The product")]
	private InputPort<Product> inputProduct = new InputPort<Product>();

	[ScriptPort("availableForPurchase", "True if the product is available for purchase.")]
	private OutputPort<bool> outputAvailableForPurchase = new OutputPort<bool>();

	protected override void OnExecuted()
	{
		var product = inputProduct.GetValue();

		// A null product throws. Products from Get Product are null before initialization or for
		// unknown ids, so this path is reachable.
		if (product == null) { throw new System.NullReferenceException("product is null"); }

		var availableToPurchase = product.availableToPurchase;

		outputAvailableForPurchase.Value = availableToPurchase;

		SetAsDone();
	}
}
