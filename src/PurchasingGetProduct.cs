/*
 * Graph action that reads a product id, gets the matching store Product from Purchasing.Instance,
 * and writes it to the output port.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Purchasing;

[ScriptNode("Actions/Purchasing/Get Product", "Get product with id.")]
public class PurchasingGetProduct : ScriptAction
{
    [ScriptPort("productId", "The product id.")]
    private InputPort<string> inputProduct = new InputPort<string>();

    [ScriptPort("product", "The product, can be null if id isn't valid.")]
    private OutputPort<Product> outputProduct = new OutputPort<Product>();

    protected override void OnExecuted()
    {
        string productID = inputProduct.GetValue();
        // A null or empty id throws instead of producing a null output.
        if (string.IsNullOrEmpty(productID)) { throw new System.NullReferenceException("product id is null or empty"); }

        Purchasing purchasing = Purchasing.Instance;
        if (purchasing == null) { throw new System.NullReferenceException("purchasing has not been initialized"); }

        // Returns null when the store has not finished initializing or the id is unknown, and that
        // null is still written out.
        Product product = purchasing.GetProduct(productID);

        outputProduct.Value = product;

        SetAsDone();
    }
}
