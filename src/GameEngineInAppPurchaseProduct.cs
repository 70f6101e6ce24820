/// <summary>
/// An in-app product as the store reports it: its identifier and the store's title and price.
/// </summary>
public class GameEngineInAppPurchaseProduct
{
	public string productIdentifier;
	public string title;
	public string price;
	public string formattedPrice;
	public string currencySymbol;
	public string currencyCode;
	public decimal priceDecimal;
	public bool isConsumable;
}
