/*
 * Drives the Purchasing component from the main menu scene against the store controller it holds.
 * It records actor events and OnPurchase callbacks as strings. The constructor builds the scene,
 * hooks ScriptActorLink.EventReceived, and then runs one frame, so OnInitialized is always the
 * first recorded event. Store reads the private storeController by reflection so a test can mark a
 * product sold, which is what lets a later purchase succeed. The tests check the event order,
 * receipts saved in PlayerPrefs under "IAP-" plus the id, and the script nodes that route through
 * the same component.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CalmScript;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class PurchasingTests : EngineTest
    {
        /// <summary>
        /// The first configured product is the one every test buys, restores or checks.
        /// </summary>
        private static readonly string Id = Scenes.PurchasingProducts[0];
        private readonly Purchasing purchasing;
        /// <summary>
        /// Each entry is "name", or "name:firstArg" when the event carries arguments.
        /// </summary>
        private readonly List<string> events = new List<string>();
        /// <summary>
        /// Each entry is "productId:True" or "productId:False".
        /// </summary>
        private readonly List<string> finished = new List<string>();

        /// <summary>Builds the first scene, listens on Purchasing's actor, then runs the frame where Start initializes the store.</summary>
        public PurchasingTests()
        {
            Scenes.BuildMainMenu();
            purchasing = UnityEngine.Object.FindObjectOfType<Purchasing>();
            // The handler must be attached before the frame below, or OnInitialized would be
            // missed.
            purchasing.GetComponent<ScriptActorLink>().EventReceived += (name, args) => events.Add(args.Length > 0 ? name + ":" + args[0] : name);
            EngineHost.Frame();
        }

        /// <summary>
        /// Reflection is repeated on each access, so the value is the store controller Purchasing
        /// holds at that moment.
        /// </summary>
        private StandInStore Store { get { return (StandInStore)EngineHost.GetField(purchasing, "storeController"); } }

        private void ListenForPurchases()
        {
            // Subscribing is left to each test; the node test checks that purchases also work with
            // no subscriber.
            purchasing.OnPurchase += (id, ok) => finished.Add(id + ":" + ok);
        }

        [Fact]
        public void InitializeRegistersTheConfiguredProductsAndSendsOnInitialized()
        {
            Assert.Same(purchasing, Purchasing.Instance);
            Assert.Equal(new[] { "OnInitialized" }, events);
            Product product = purchasing.GetProduct(Id);
            Assert.Equal(Id, product.definition.storeSpecificId);
            Assert.Equal(ProductType.NonConsumable, product.definition.type);
            Assert.True(product.availableToPurchase);
            Assert.False(product.hasReceipt);
            // An id missing from the configuration gives null rather than throwing.
            Assert.Null(purchasing.GetProduct("not_configured"));
        }

        [Fact]
        public void BuyFailsOnTheUnpaidStoreAndSucceedsOnlyOnceTheTestSellsTheProduct()
        {
            ListenForPurchases();
            purchasing.PurchaseProduct(Id);
            // The unsold product fails, and both the actor event and the OnPurchase callback
            // report it.
            Assert.Equal(new[] { "OnInitialized", "OnPurchaseFailed:" + Id }, events);
            Assert.Equal(new[] { Id + ":False" }, finished);
            // A failed purchase saves nothing and grants no ownership.
            Assert.False(PlayerPrefs.HasKey("IAP-" + Id));
            Assert.False(purchasing.HasPurchasedProduct(Id));

            Store.SellForTest(Id);
            purchasing.PurchaseProduct(Id);
            // Index 2 is the first event after OnInitialized and the earlier failure.
            Assert.Equal("OnPurchaseSuccessful:" + Id, events[2]);
            Assert.Equal(Id + ":True", finished[1]);
            // The saved value is the receipt as UTF-8 bytes in base64; decoding it must give back
            // the product's receipt exactly.
            string saved = Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString("IAP-" + Id)));
            Assert.Equal(purchasing.GetProduct(Id).receipt, saved);
            Assert.True(purchasing.HasPurchasedProduct(Id));
        }

        [Fact]
        public void OwnershipIsRefusedWithoutAReceiptAndForASavedReceiptTheStoreDidNotIssue()
        {
            Assert.False(purchasing.HasPurchasedProduct(Id));

            // The JSON has the shape of a receipt, but this store never issued it.
            string forged = "{\"Store\":\"StandInStore\",\"TransactionID\":\"1\",\"Payload\":\"" + Id + "\"}";
            PlayerPrefs.SetString("IAP-" + Id, Convert.ToBase64String(Encoding.UTF8.GetBytes(forged)));
            // A saved receipt alone is not enough; ownership also needs the store's own record.
            Assert.False(purchasing.HasPurchasedProduct(Id));
            PlayerPrefs.SetString("IAP-not_configured", Convert.ToBase64String(Encoding.UTF8.GetBytes(forged)));
            // An id missing from the configuration is refused even when a saved value exists.
            Assert.False(purchasing.HasPurchasedProduct("not_configured"));
            PlayerPrefs.SetString("IAP-" + Id, "not base64!");
            // Text that is not base64 makes the check return false rather than throw.
            Assert.False(purchasing.HasPurchasedProduct(Id));
        }

        [Fact]
        public void RestoreTransactionsSendsStartThenFinishedAndRedeliversOnlySoldProducts()
        {
            purchasing.RestoreTransactions();
            // With nothing sold, a restore sends only its start and finish events.
            Assert.Equal(new[] { "OnInitialized", "OnRestoreTransactions", "OnRestoreTransactionsFinished" }, events);

            ListenForPurchases();
            Store.SellForTest(Id);
            purchasing.PurchaseProduct(Id);
            events.Clear();
            purchasing.RestoreTransactions();
            // The sold product is redelivered between the start and finish events.
            Assert.Equal(new[] { "OnRestoreTransactions", "OnPurchaseSuccessful:" + Id, "OnRestoreTransactionsFinished" }, events);
            // The restore calls OnPurchase again, so the buy and the redelivery each add a True
            // entry.
            Assert.Equal(new[] { Id + ":True", Id + ":True" }, finished);
        }

        [Fact]
        public void NodesReadProductInfoAndPurchaseThroughTheExecutor()
        {
            ScriptExecutor executor = Spawn<ScriptExecutor>("Graph");

            PurchasingGetProduct get = new PurchasingGetProduct();
            get.SetInput("productId", Id);
            executor.Execute(get);
            Product product = (Product)get.GetOutput("product");
            // The node returns the same Product instance that Purchasing holds.
            Assert.Same(purchasing.GetProduct(Id), product);

            ScriptAction[] readers = { new PurchasingProductGetName(), new PurchasingProductGetDescription(), new PurchasingProductGetPrice(), new PurchasingProductGetAvailableForPurchase(), new PurchasingProductGetHasReceipt() };
            foreach (ScriptAction reader in readers)
            {
                reader.SetInput("product", product);
            }
            // The fallback ids feed the name and description readers.
            readers[0].SetInput("fallbackNameID", "iap_name");
            readers[1].SetInput("fallbackDescID", "iap_desc");
            foreach (ScriptAction reader in readers)
            {
                executor.Execute(reader);
                // Each reader finishes within Execute and is no longer running afterward.
                Assert.False(executor.IsRunning(reader));
            }
            // The name and description come out as the localized text of the fallback keys.
            Assert.Equal(Localization.Localization.LT("iap_name"), readers[0].GetOutput("name"));
            Assert.Equal(Localization.Localization.LT("iap_desc"), readers[1].GetOutput("description"));
            // The price is an empty string here, not null.
            Assert.Equal(string.Empty, readers[2].GetOutput("price"));
            Assert.Equal(true, readers[3].GetOutput("availableForPurchase"));
            Assert.Equal(false, readers[4].GetOutput("hasReceipt"));

            PurchasingGetProductContent content = new PurchasingGetProductContent();
            content.SetInput("productId", Id);
            executor.Execute(content);
            Assert.Equal("Unlocks every book.", content.GetOutput("productDisclaimer"));
            // The product has a disclaimer but an empty content list.
            Assert.Empty((ProductContent[])content.GetOutput("productContent"));

            PurchasingHasPurchasedProduct has = new PurchasingHasPurchasedProduct();
            has.SetInput("productId", Id);
            executor.Execute(has);
            // The branch is not taken while the product is not owned.
            Assert.False(has.BranchTaken);

            // No OnPurchase subscriber here: the failed purchase is still reported, without throwing.
            PurchasingProductPurchase buy = new PurchasingProductPurchase();
            buy.SetInput("productID", Id);
            executor.Execute(buy);
            executor.Execute(new PurchasingRestoreTransactions());
            // The node purchase and restore produce the same event sequence as direct calls.
            Assert.Equal(new[] { "OnInitialized", "OnPurchaseFailed:" + Id, "OnRestoreTransactions", "OnRestoreTransactionsFinished" }, events);

            Store.SellForTest(Id);
            executor.Execute(buy);
            executor.Execute(has);
            // After selling, rerunning the same buy and has nodes flips the branch to taken.
            Assert.True(has.BranchTaken);
        }
    }
}
