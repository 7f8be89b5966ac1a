/// <summary>
/// Green, Orange, Purple and Red are the pooled types; Charge is for guns without a Loadable.
/// </summary>
public enum AmmoType
{
	None,
	Green,
	Orange,
	Purple,
	Red,
	Charge
}
