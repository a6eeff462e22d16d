/*
 * ScriptableObject asset holding display data for each product (id, disclaimer, content entries),
 * which Purchasing.GetProductData looks up by id.
 */
using UnityEngine;
using System;

public class PurchasingData : ScriptableObject
{
    [Serializable]
    public class ProductData
    {
        public string productID;
        public string disclaimer;
        public ProductContent[] productContent;
    }

    [SerializeField]
    private ProductData[] products;

    /// <summary>
    /// Scans the array in order and returns the first entry whose productID compares equal, or null
    /// when none matches.
    /// </summary>
    public ProductData GetProduct(string productID)
    {
        ProductData product = null;
        for (int i = 0; i < products.Length; i++)
        {
            if (products[i].productID.CompareTo(productID) == 0)
            {
                product = products[i];
                break;
            }
        }

        return product;
    }
}
