/*
 * Graph action that outputs the store's localized title for a product, or a localized string
 * looked up by fallbackNameID.
 */
using CalmScript;
using UnityEngine.Purchasing;

[ScriptNode("Actions/Purchasing/Product/Get Name", "Get localized name of product")]
public class PurchasingProductGetName : ScriptAction
{
	[ScriptPort("product", "The product")]
	private InputPort<Product> inputProduct = new InputPort<Product>();

	[ScriptPort("fallbackNameID", "The fallback localized name string ID.")]
	private InputPort<string> fallbackNameID = new InputPort<string>();

	[ScriptPort("name", "Localized name of product.")]
	private OutputPort<string> outputName = new OutputPort<string>();

	protected override void OnExecuted()
	{
		var product = inputProduct.GetValue();

		// A null product logs an error and outputs the fallback instead of throwing.
		if (product == null)
		{
			LogError("The product is null!");
			outputName.Value = Localization.Localization.LT(fallbackNameID);
		}
		else
		{
			var name = product.metadata.localizedTitle;

			// An empty store title is replaced by the same fallback string.
			if (string.IsNullOrEmpty(name))
			{
				name = Localization.Localization.LT(fallbackNameID);
			}

			outputName.Value = name;
		}

		SetAsDone();
	}
}
