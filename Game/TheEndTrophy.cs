/// <summary>
/// Trophy that stays locked until an ending is seen; its rank equals the number of endings seen in
/// the save file.
/// </summary>
public class TheEndTrophy : RankedTrophy {
    public override bool Islocked() {
        return GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.GetNumEndingsSeen() == 0;
    }
    public override int GetRank() {
        return GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.GetNumEndingsSeen();
    }
}
