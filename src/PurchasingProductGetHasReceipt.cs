/*
 * Graph action that outputs whether the store currently holds a receipt for the input product.
 */
using CalmScript;
using UnityEngine.Purchasing;

[ScriptNode("Actions/Purchasing/Product/Get Has Receipt", "Check to see if receipt exist for product.")]
public class PurchasingProductGetHasReceipt : ScriptAction
{
	[ScriptPort("product", "The product")]
	private InputPort<Product> inputProduct = new InputPort<Product>();

	[ScriptPort("hasReceipt", "Boolean value indicating if product has receipt.")]
	private OutputPort<bool> outputHasReceipt = new OutputPort<bool>();

	protected override void OnExecuted()
	{
		var product = inputProduct.GetValue();

		if (product == null) { throw new System.NullReferenceException("product is null"); }

		// This reflects only the live store state. Receipts saved in PlayerPrefs are seen by Has
		// Purchased Product, not here.
		bool receiptExist = product.hasReceipt;

		outputHasReceipt.Value = receiptExist;

		SetAsDone();
	}
}
