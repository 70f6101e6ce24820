/*
 * Logs analytics events, transactions and purchase outcomes to the Unity console, one line per
 * call, and keeps nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics events. The analytics service is not part of this build: events are logged.
/// </summary>
[Prefab]
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics> {

	private GameEngineAnalytics() : base() {
	}

	/// <summary>
	/// Parameters become "key=value" pairs in dictionary order, joined by ", " inside braces, and
	/// null gives {}; e.g. event "start" with level 2 logs 'start' {level=2}.
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string, object> parameters = null) {
		List<string> values = new List<string>();
		if(parameters != null) {
			foreach(KeyValuePair<string, object> parameter in parameters)
				values.Add(parameter.Key + "=" + parameter.Value);
		}
		Debug.Log("GameEngineAnalytics: event '" + eventName + "' {" + string.Join(", ", values.ToArray()) + "}");
	}

	/// <summary>
	/// The decimal price is formatted by string concatenation, so it follows the current culture,
	/// e.g. 0.99 or 0,99.
	/// </summary>
	public void TrackTransaction(string productId, decimal price, string currency, string receipt, string signature) {
		Debug.Log("GameEngineAnalytics: transaction " + productId + " " + price + " " + currency + ", receipt: " + receipt + ", signature: " + signature);
	}

	public void PurchaseSuccess(string productId) {
		Debug.Log("GameEngineAnalytics: purchase success " + productId);
	}

	public void PurchaseFailed(string productId, string error, int response) {
		Debug.Log("GameEngineAnalytics: purchase failed " + productId + ": " + error + ", response: " + response);
	}
}
