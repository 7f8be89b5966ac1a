/// <summary>
/// The two spaces a sound can belong to: the world's or the player's.
/// </summary>
public enum SoundSpace
{
	WorldSoundSpace,
	PlayerSoundSpace
}
