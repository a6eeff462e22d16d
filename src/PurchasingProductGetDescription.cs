/*
 * Graph action that outputs the store's localized description of a product, falling back to a
 * localized string looked up by fallbackDescID.
 */
using CalmScript;
using UnityEngine.Purchasing;

[ScriptNode("Actions/Purchasing/Product/Get Description", "Get localized description of product")]
public class PurchasingProductGetDescription : ScriptAction
{
	[ScriptPort("product", "The product")]
	private InputPort<Product> inputProduct = new InputPort<Product>();

	[ScriptPort("fallbackDescID", "The fallback localized description string ID.")]
	private InputPort<string> fallbackDescID = new InputPort<string>();

	[ScriptPort("description", "Localized description of product.")]
	private OutputPort<string> outputDescription = new OutputPort<string>();

	protected override void OnExecuted()
	{
		var product = inputProduct.GetValue();

		// A null product is logged as an error and the fallback is used, so the output is still
		// written and the node completes.
		if (product == null)
		{
			LogError("The product is null!");
			outputDescription.Value = Localization.Localization.LT(fallbackDescID);
		}
		else
		{
			var description = product.metadata.localizedDescription;

			// An empty description from store metadata also falls back, for example when the store
			// returned no text.
			if (string.IsNullOrEmpty(description))
			{
				description = Localization.Localization.LT(fallbackDescID);
			}

			outputDescription.Value = description;
		}

		SetAsDone();
	}
}
