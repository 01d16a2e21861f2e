/// <summary>
/// In-app item kinds: consumable 0, non-consumable 1, subscription 2.
/// </summary>
public enum AN_InAppType
{
	Consumable = 0,
	NonConsumable = 1,
	Subscription = 2,
}
