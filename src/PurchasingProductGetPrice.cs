/*
 * Graph action that writes the store's localized price string for the input product to the output
 * port.
 */
using CalmScript;
using UnityEngine.Purchasing;

[ScriptNode("Actions/Purchasing/Product/Get Price", "Get localized price of product")]
public class PurchasingProductGetPrice : ScriptAction
{
	[ScriptPort("product", "The product")]
	private InputPort<Product> inputProduct = new InputPort<Product>();

	[ScriptPort("price", "Localized price of product.")]
	private OutputPort<string> outputPrice = new OutputPort<string>();

	protected override void OnExecuted()
	{
		var product = inputProduct.GetValue();

		// Unlike Get Name and Get Description, this node has no fallback: a null product throws.
		if (product == null) { throw new System.NullReferenceException("product is null"); }

		var price = product.metadata.localizedPriceString;

		outputPrice.Value = price;

		SetAsDone();
	}
}
