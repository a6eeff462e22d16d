/*
 * Looks up a product's purchasing data by id and passes its content array and disclaimer to the
 * node's output ports. The id is read first, then the shared Purchasing singleton is checked. The
 * node is marked done only after both outputs are written.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Purchasing;

[ScriptNode("Actions/Purchasing/Get Product Content", "Get product content with id.")]
public class PurchasingGetProductContent : ScriptAction
{
    [ScriptPort("productId", "The product id.")]
    private InputPort<string> inputProduct = new InputPort<string>();

    [ScriptPort("productContent", "Array of ProductContent objects, can be null or empty if productId is invalid.")]
    private OutputPort<ProductContent[]> outputProductContent = new OutputPort<ProductContent[]>();

    [ScriptPort("productDisclaimer", "String containing any disclaimer text related to this product.")]
    private OutputPort<string> outputDisclaimer = new OutputPort<string>();

    /// <summary>
    /// When the id has no data entry, both outputs are cleared to null.
    /// </summary>
    protected override void OnExecuted()
    {
        string productID = inputProduct.GetValue();
        // A null or empty id throws instead of clearing the outputs, unlike an id with no data
        // entry.
        if (string.IsNullOrEmpty(productID)) { throw new System.NullReferenceException("product id is null or empty"); }

        Purchasing purchasing = Purchasing.Instance;
        // Purchasing must be set up before this node runs, or execution stops here.
        if (purchasing == null) { throw new System.NullReferenceException("purchasing has not been initialized"); }

        PurchasingData.ProductData product = purchasing.GetProductData(productID);
        if (product != null)
        {
            outputProductContent.Value = product.productContent;
            outputDisclaimer.Value = product.disclaimer;
        }
        else
        {
            outputProductContent.Value = null;
            outputDisclaimer.Value = null;
        }

        // Reached only when neither check above threw.
        SetAsDone();
    }
}
