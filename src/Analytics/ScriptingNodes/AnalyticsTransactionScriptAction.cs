/*
 * Passes the five input ports to AnalyticsAPI.Transaction and puts the outcome on the result port,
 * which is true only when the analytics call returned Ok.
 */
using CalmScript;

namespace Analytics.ScriptingNodes
{
	/// <summary>
	/// Analytics transaction script action.
	/// </summary>
	[ScriptNode("Actions/Analytics/Analytics Transaction", "Sends a transaction through into the Analytics.", UnityDocsFunction =  "Analytics.Analytics.Transaction")]
	public sealed class AnalyticsTransactionScriptAction : ScriptAction
	{
		[ScriptPort("productId", "The product id.")]
		private InputPort<string> productId = new InputPort<string>();

		[ScriptPort("amount", "The transaction amount.")]
		private InputPort<decimal> amount = new InputPort<decimal>();

		[ScriptPort("currency", "The currency.")]
		private InputPort<string> currency = new InputPort<string>();

		/// <summary>
		/// Receipt data and signature may be left null, the same way the shorter Transaction
		/// overload passes null for both.
		/// </summary>
		[AllowNull]
		[ScriptPort("receiptPurchaseData", "The recepit purchase data.")]
		private InputPort<string> receiptPurchaseData = new InputPort<string>();

		[AllowNull]
		[ScriptPort("signature", "The transaction signature.")]
		private InputPort<string> signature = new InputPort<string>();

		[ScriptPort("result", "If successful.")]
		private OutputPort<bool> result = new OutputPort<bool>();

		/// <summary>
		/// When the node has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The call runs under the API lock, and in debug builds it logs why a transaction was
			// not accepted.
			result.Value = AnalyticsAPI.Transaction(productId, amount, currency, receiptPurchaseData, signature);
			SetAsDone();
		}
	}
}
