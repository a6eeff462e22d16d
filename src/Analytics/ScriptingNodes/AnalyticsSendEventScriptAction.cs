/*
 * Builds an analytics event from parallel key and value arrays on the script ports, sends it, and
 * writes whether the send succeeded to the result port. If an array is missing or the lengths
 * differ, nothing is sent and the result is false. A bad pair is logged and dropped while the
 * other pairs still go out.
 */
using CalmScript;

namespace Analytics.ScriptingNodes
{
	/// <summary>
	/// Analytics send event script action.
	/// </summary>
	[ScriptNode("Actions/Analytics/Analytics Send Event", "Sends an event through into the Analytics.", UnityDocsFunction =  "Analytics.Analytics.CustomEvent")]
	public sealed class AnalyticsSendEventScriptAction : ScriptAction
	{
		[ScriptPort("eventName", "The event name.")]
		private InputPort<string> eventName = new InputPort<string>();

		[ScriptPort("parameterKeys", "The parameter keys.")]
		private ArrayInputPort<string> parameterKeys = new ArrayInputPort<string>();

		[ScriptPort("parameterValues", "The parameter values. Must be the same count of items as the keys.")]
		private ArrayInputPort<object> parameterValues = new ArrayInputPort<object>();

		[ScriptPort("result", "If successful.")]
		private OutputPort<bool> result = new OutputPort<bool>();

		/// <summary>
		/// When the node has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			string[] setParameterKeys = parameterKeys.GetValue();
			object[] setParameterValues = parameterValues.GetValue();

			// Both arrays must exist and have the same length; otherwise no pooled event is taken
			// and the result is false.
			if (setParameterKeys != null && setParameterValues != null && setParameterValues.Length == setParameterKeys.Length)
			{
				AnalyticsEventData eventData = AnalyticsAPI.GetEvent();
				for (int i = 0; i < setParameterKeys.Length; i++)
				{
					string key = setParameterKeys[i];
					object value = setParameterValues[i];
					if (!string.IsNullOrEmpty(key) && value != null)
					{
						// The type checks match the boxed value exactly, so a boxed double or long
						// is logged as unsupported rather than converted.
						if (value is int)
						{
							// A repeated key makes the underlying dictionary Add throw, so each
							// key should appear only once in the keys array.
							eventData.Add(key, (int) value);
						}
						else if (value is float)
						{
							eventData.Add(key, (float) value);
						}
						else if (value is bool)
						{
							eventData.Add(key, (bool) value);
						}
						else if (value is string)
						{
							eventData.Add(key, value as string);
						}
						else
						{
							LogError("Unsupported parameter value at index[" + i + "]: " + value.GetType().FullName);
						}
					}
					else
					{
						LogError("The key and/or value has not set to a proper value.");
					}
				}
				// SendEvent returns the event to the pool after sending, so it must not be used
				// after this call.
				result.Value = AnalyticsAPI.SendEvent(eventName, eventData);
			}
			else
			{
				result.Value = false;
			}
			
			SetAsDone();
		}
	}
}
