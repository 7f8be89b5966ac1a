/// <summary>
/// Written to the save file as a byte: keep the values stable.
/// </summary>
public enum Mutator
{
	None,
	GunMagnet,
	DamageAmplifier,
	PeoplePopulator,
	OldSchooler,
	ChaosCompound,
	CompoundBow,
	ExtraArms
}
