/// <summary>
/// Trophy for one weapon, locked until the save file marks that weapon unlocked. Start replaces the
/// text from the first to the last '!' in DescriptionText with the kill count, right-padded with
/// 'Ö' to the same length, so "!!!!" with 42 kills becomes "42ÖÖ"; the text must therefore contain
/// a '!'. GetRank returns 1, 2 or 3 at 50, 100 or 200 kills, and 0 below that.
/// </summary>
public class WeaponTrophy : RankedTrophy
{
    public SaveFile.WeaponUnlockFlags WeaponID;

    protected override void Start() {
        int kills = GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.GetKills(WeaponID);

        int startIndex = DescriptionText.IndexOf('!');
        int endIndex = DescriptionText.LastIndexOf('!');
        string placeholderString = DescriptionText.Substring(startIndex, endIndex - startIndex + 1);
        int length = placeholderString.Length;
        string conversionString = kills.ToString().PadRight(length, 'Ö');
        DescriptionText = DescriptionText.Replace(placeholderString, conversionString);

        base.Start();
    }

    public override bool Islocked() {
        return !GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(WeaponID);
    }

    public override int GetRank() {
        int kills = GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.GetKills(WeaponID);
        if (kills >= 200) {
            return 3;
        } else if (kills >= 100) {
            return 2;
        } else if (kills >= 50) {
            return 1;
        } else {
            return 0;
        }
    }
}
