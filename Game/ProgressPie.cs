/*
 * Computes overall trophy completion once in Start, then each frame shows it as a percentage and
 * as one of the pie texture's frames. Ranked trophies weigh four points and add rank + 1 when
 * unlocked; ordinary trophies weigh one.
 */
using UnityEngine;

public class ProgressPie : MonoBehaviour
{
    public AnimatedTexture PieTexture;
    public ASCIIText PieText;

    private float CompletionFactor = 0;
    public StaticTrophy[] Trophies = null;

    void Start()
    {
        float CountSoFar = 0.0f;
        float CountOfUnlocked = 0.0f;

        foreach (StaticTrophy CurrentTrophy in this.Trophies)
        {
            if (CurrentTrophy == null)
            {
                continue;
            }
            // Tested before Trophy, so ranked trophies take this branch; entries matching neither
            // type add nothing.
            if (CurrentTrophy.GetType() == typeof(RankedTrophy) || CurrentTrophy.GetType().IsSubclassOf(typeof(RankedTrophy)))
            {
                CountSoFar += 4.0f;

                RankedTrophy RTrophy = (RankedTrophy)CurrentTrophy;

                if (!RTrophy.Islocked())
                {
                    CountOfUnlocked += (RTrophy.GetRank() + 1);
                }
            }
            else if (CurrentTrophy.GetType() == typeof(Trophy) || CurrentTrophy.GetType().IsSubclassOf(typeof(Trophy)))
            {
                CountSoFar += 1.0f;

                Trophy NormalTrophy = (Trophy)CurrentTrophy;

                if (!NormalTrophy.Islocked())
                {
                    CountOfUnlocked += 1.0f;
                }
            }
        }

        // Example: a ranked trophy at rank 1 (2 of 4) plus two ordinary trophies with one unlocked
        // gives (2 + 1) / (4 + 2) = 0.5.
        this.CompletionFactor = CountOfUnlocked / CountSoFar;
    }

    public bool GetFullCompletion()
    {
        // Flooring means 99.9% does not count as complete.
        int WholeNumberCompletion = Mathf.FloorToInt(this.CompletionFactor * 100);

        return WholeNumberCompletion >= 100;
    }

    // Update is called once per frame
    void Update()
    {
        int WholeNumberCompletion = Mathf.FloorToInt(this.CompletionFactor * 100);

        this.PieText.DisplayText = WholeNumberCompletion.ToString() + "% # COMPLETION";
        this.PieText.UpdateDisplay();

        // A factor of 0.5 gives frame 8 of 16; any nonzero progress below 1/16 is raised to frame
        // 1 so it never shows as empty.
        int FrameToLit = Mathf.FloorToInt(this.CompletionFactor * 16);

        if (this.CompletionFactor > 0 && FrameToLit == 0)
        {
            FrameToLit = 1;
        }

        this.PieTexture.SetFrame(FrameToLit);
    }
}
