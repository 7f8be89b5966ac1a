/*
 * Runs an end-of-run comic book that the player pages through with a VR controller trigger. Start
 * picks the page material by difficulty and gore setting. Update then handles music crossfades
 * keyed to the current page, fades narration clips in sequence, shows story text on pages 1 to 3,
 * and fades in a continue prompt. Page turns wait until SetReadyToTurnPage is called and a further
 * second has passed; each turn clears that readiness again. Once SetFinished has been called, a
 * trigger press records the ending and unlocks in the save file, fades out toward HQ and removes
 * this component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Comic : MonoBehaviour
{
    public Material EasyMaterial;
    public Material MediumMaterial;
    public Material HardMaterial;
    
    public Material EasyMaterialNoGore;
    public Material MediumMaterialNoGore;
    public Material HardMaterialNoGore;

    public Renderer ComicRenderer;

    private bool IsReadyToTurnPage
    {
        get
        {
            // Readiness plus a 1 second delay keeps a single trigger press from turning two pages.
            return (ReadyToTurnPage && TimeSinceReadyToTurnPage > 1.0f);
        }
    }

    [TextArea]
    public string EasyText1 = "Example Text";

    [TextArea]
    public string EasyText2 = "Example Text";
    
    [TextArea]
    public string EasyText3 = "Example Text";
    
    [TextArea]
    public string MediumText1 = "Example Text";
    
    [TextArea]
    public string MediumText2 = "Example Text";
    
    [TextArea]
    public string MediumText3 = "Example Text";
    
    [TextArea]
    public string HardText1 = "Example Text";
    
    [TextArea]
    public string HardText2 = "Example Text";
    
    [TextArea]
    public string HardText3 = "Example Text";

    public GameObject StoryText;

    public GameObject ContinuePrompt;

    public GameObject StatsText;
    
    public AudioClip[] EasyAudio;
    
    public AudioClip[] MediumAudio;

    public AudioClip[] HardAudio;

    public AudioClip Silence;
    
    public AudioClip[] PageTurnClips;

    public AudioClip[] ComicMoveClips;

    public AudioSource PageAudioSource;
    
    public AudioSource MusicSource1;
    
    public AudioSource MusicSource2;

    private AudioClip NextClip = null;
    
    private bool ReadyToTurnPage = true;

    /// <summary>
    /// Starting above 1 second lets the very first press open the comic at once.
    /// </summary>
    private float TimeSinceReadyToTurnPage = 10.0f;

    private Animator ComicAnimator;

    private AnimatedTexture ComicTexture;

    /// <summary>
    /// After the last page is reached the book closes, and CanTurnPage stops further turns.
    /// </summary>
    private const int NumPages = 6;

    /// <summary>
    /// 0 while closed, 1 after opening, then one higher per page turn, up to NumPages.
    /// </summary>
    private int DisplayedPage;

    private bool IsOpen;

    private bool IsFinished;

    private bool CanShowText;

    private float ContinueTextTransparency;

    private SteamVRWrapper LeftController;

    private SteamVRWrapper RightController;

    private ASCIIText StoryTextInfo;

    private ASCIIText ContinuePromptInfo;

    private Renderer ContinuePromptRenderer;

    private AudioSource ComicAudioSource;

    private NextLevelTrigger NLT;

    private VoiceOver VoiceOverController;

    private void Start()
    {
        ComicAnimator = GetComponent<Animator>();
        ComicTexture = GetComponentInChildren<AnimatedTexture>();
        StoryTextInfo = StoryText.GetComponent<ASCIIText>();
        ContinuePromptInfo = ContinuePrompt.GetComponent<ASCIIText>();
        ComicAudioSource = GetComponent<AudioSource>();
        NLT = GetComponent<NextLevelTrigger>();
        VoiceOverController = GetComponentInChildren<VoiceOver>();

        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
        {
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled)
            {
                ComicRenderer.material = EasyMaterial;
            }
            else
            {
                ComicRenderer.material = EasyMaterialNoGore;
            }
        }
        else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
        {
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled)
            {
                ComicRenderer.material = MediumMaterial;
            }
            else
            {
                ComicRenderer.material = MediumMaterialNoGore;
            }
        }
        else
        {
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled)
            {
                ComicRenderer.material = HardMaterial;
            }
            else
            {
                ComicRenderer.material = HardMaterialNoGore;
            }
        }
        
        // The texture is reinitialised after the material is swapped.
        ComicTexture.ForceReinit();
    }
    
    private void Update()
    {
        // Scales the music volume setting by 0.015; for example a setting of 50 gives 0.75, so the
        // base music level of 0.15 times that is about 0.11.
        float musicVolumeSetting = Singleton<GlobalGameInfo>.Instance.GameSettings.MusicVolume * 0.015f;
        
        if (ReadyToTurnPage)
        {
            TimeSinceReadyToTurnPage += Time.deltaTime;
        }
        else
        {
            // Any period of not being ready restarts the 1 second delay.
            TimeSinceReadyToTurnPage = 0.0f;
        }

        // Pages 0 to 3 hold the first track at its base level with the second track silent.
        if (DisplayedPage < 4)
        {
            // Playing music
            
            MusicSource1.volume = 0.15f * musicVolumeSetting;
            MusicSource2.volume = 0.0f;
        }
        else if (DisplayedPage > 5)
        {
            // End music
            MusicSource1.volume -= Time.deltaTime * 0.25f * 0.5f;
            MusicSource2.volume -= Time.deltaTime * 0.25f * 0.5f;

            
            if (MusicSource1.volume < (0.15f * musicVolumeSetting))
            {
                MusicSource1.volume = 0.15f * musicVolumeSetting;
            }
            
            if (MusicSource2.volume < 0.0f)
            {
                MusicSource2.volume = 0.0f;
            }
        }
        else
        {
            // End idle music
            MusicSource2.volume += Time.deltaTime * 0.25f;

            if (MusicSource2.volume > (0.15f * musicVolumeSetting))
            {
                MusicSource1.volume += Time.deltaTime * 0.25f;
            }
            
            if (MusicSource2.volume > (0.75f * musicVolumeSetting))
            {
                MusicSource2.volume = 0.75f * musicVolumeSetting;
            }
            
            if (MusicSource1.volume > (0.75f * musicVolumeSetting))
            {
                MusicSource1.volume = 0.75f * musicVolumeSetting;
            }
        }
        
        if (NextClip != null)
        {
            // A queued clip fades the current narration out at 3 units per second, and starts as
            // soon as the volume hits zero or the old clip has already ended.
            ComicAudioSource.volume -= 3.0f * Time.deltaTime;

            if (ComicAudioSource.volume <= 0.0f || !ComicAudioSource.isPlaying)
            {
                ComicAudioSource.Stop();
                // The next narration starts at volume 0.2, so the next fade-out takes about 0.07
                // s.
                ComicAudioSource.volume = 0.2f;
                ComicAudioSource.PlayOneShot(NextClip);
                NextClip = null;
            }
        }
        
        
        if (ContinuePromptRenderer == null)
        {
            // Looked up on each frame until a renderer is found.
            ContinuePromptRenderer = ContinuePrompt.GetComponentInChildren<Renderer>();
        }
        
        // Story text appears only on pages 1 to 3 after ShowText, and TurnPage hides it again.
        if (CanShowText && DisplayedPage > 0 && DisplayedPage < 4)
        {
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
            {
                if (DisplayedPage == 1)
                {
                    StoryTextInfo.DisplayText = EasyText1;
                }
                else if (DisplayedPage == 2)
                {
                    StoryTextInfo.DisplayText = EasyText2;
                }
                else if (DisplayedPage == 3)
                {
                    StoryTextInfo.DisplayText = EasyText3;
                }
            }
            else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
            {
                if (DisplayedPage == 1)
                {
                    StoryTextInfo.DisplayText = MediumText1;
                }
                else if (DisplayedPage == 2)
                {
                    StoryTextInfo.DisplayText = MediumText2;
                }
                else if (DisplayedPage == 3)
                {
                    StoryTextInfo.DisplayText = MediumText3;
                }
            }
            else
            {
                if (DisplayedPage == 1)
                {
                    StoryTextInfo.DisplayText = HardText1;
                }
                else if (DisplayedPage == 2)
                {
                    StoryTextInfo.DisplayText = HardText2;
                }
                else if (DisplayedPage == 3)
                {
                    StoryTextInfo.DisplayText = HardText3;
                }
            }
            StoryTextInfo.UpdateDisplay();
            StoryText.SetActive(true);
        }
        else
        {
            StoryText.SetActive(false);
        }
        
        

        if (IsReadyToTurnPage && DisplayedPage < 6)
        {
            // Before the last page, the prompt fades in slowly at 0.2 per second of transparency
            // value.
            ContinueTextTransparency += 0.2f * Time.deltaTime;
            
            if (ContinuePromptRenderer != null)
            {
                ContinuePromptRenderer.material.SetFloat("_Transparency", ContinueTextTransparency);
            }
            ContinuePrompt.SetActive(true);
        }
        else if (IsReadyToTurnPage && IsFinished)
        {
            // On the final page, the prompt fades faster, shows the return-to-HQ text and reveals
            // the stats.
            ContinueTextTransparency += 0.5f * Time.deltaTime;

            if (ContinuePromptRenderer != null)
            {
                ContinuePromptRenderer.material.SetFloat("_Transparency", ContinueTextTransparency);
            }
            
            ContinuePromptInfo.DisplayText = "Press either trigger to return to HQ ...";
            ContinuePromptInfo.UpdateDisplay();
            ContinuePrompt.SetActive(true);

            StatsText.SetActive(true);
        }
        else
        {
            // Resetting to zero makes the prompt fade in again from the start each time it
            // reappears.
            ContinueTextTransparency = 0.0f;
            ContinuePrompt.SetActive(false);
        }
        
        if (LeftController == null)
        {
            // Searched on each frame until found, inactive children included.
            LeftController = Singleton<GlobalGameInfo>.Instance.LeftController.GetComponentInChildren<SteamVRWrapper>(true);
        }

        if (RightController == null)
        {
            RightController = Singleton<GlobalGameInfo>.Instance.RightController.GetComponentInChildren<SteamVRWrapper>(true);
        }

        // A fresh pull on either controller counts; a missing controller is skipped.
        bool xboxControllerTriggerPressed = (RightController != null && RightController.JustTriggerPulled()) ||
                                            (LeftController != null && LeftController.JustTriggerPulled());

        // The finish branch does not wait for page-turn readiness.
        if (IsFinished && xboxControllerTriggerPressed)
        {
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetEndingSeen(SaveFile.EndingFlags.EasyEnding);
            }
            else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetEndingSeen(SaveFile.EndingFlags.MediumEnding);
            }
            else
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetEndingSeen(SaveFile.EndingFlags.HardEnding);
            }
            
            
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddToCompletionCount();
            
            SaveFile.MutatorUnlockFlags mutatorFlag =
                SaveFile.MutatorFlagFromMutator(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator);
            
            // Mutator progress is stored as the difficulty's enum value plus one.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetMutatorProgress(mutatorFlag, (byte)((int)Singleton<GlobalGameInfo>.Instance.GetDifficulty() + 1));
            
            // The dart gun unlock happens only on finishing with the DamageAmplifier mutator, and
            // only if it is not already unlocked, so the message shows once.
            if (mutatorFlag == SaveFile.MutatorUnlockFlags.DamageAmplifier && 
                !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.DartGun))
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.DartGun);
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Dart Gun Unlocked");
            }

            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() >= GlobalGameInfo.Difficulty.Hard &&
                !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SpicyUnlocked)
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SetSpicyUnlocked();
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Spicy Difficulty Unlocked");
            }
            
            // Subscribing before FadeOut makes the return to HQ happen when the fade completes.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.OnFadeOutComplete += Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GoBackToHQ;
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.FadeOut();
            // Removing this component at once stops Update, so the save writes and the fade cannot
            // repeat on later frames.
            DestroyImmediate(this);
        }
        else if (IsReadyToTurnPage && xboxControllerTriggerPressed)
        {
            TurnPage();
            // Readiness is cleared after each turn and must be granted again through
            // SetReadyToTurnPage.
            ReadyToTurnPage = false;
        }
    }

    public void SetReadyToTurnPage()
    {
        ReadyToTurnPage = true;
    }

    public void SetFinished()
    {
        IsFinished = true;
    }

    public void ShowText()
    {
        CanShowText = true;
    }

    private bool CanTurnPage
    {
        get
        {
            return DisplayedPage < 6;
        }
    }

    public void PlayMoveAudio()
    {
        PageAudioSource.PlayOneShot(ComicMoveClips[Random.Range(0, ComicMoveClips.Length)]);
    }
    
    public void PlayPageAudio()
    {
        PageAudioSource.PlayOneShot(PageTurnClips[Random.Range(0, PageTurnClips.Length)]);
        
        // Queues narration for the page now shown. Pages 1 to 3 index the difficulty's array at
        // page minus one, so page 2 uses element 1. Page 4 onward queues Silence, which fades the
        // narration out. Page 0 queues nothing.
        if (DisplayedPage > 0)
        {
            if (DisplayedPage >= 4)
            {
                NextClip = Silence;
            }
            else
            {
                if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
                {
                    NextClip = EasyAudio[DisplayedPage - 1];
                }
                else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
                {
                    NextClip = MediumAudio[DisplayedPage - 1];
                }
                else
                {
                    NextClip = HardAudio[DisplayedPage - 1];
                }
            }
        }
    }
    
    private void TurnPage()
    {
        CanShowText = false;
        
        if (!IsOpen)
        {
            VoiceOverController.PlayLine(DisplayedPage);
            ComicAnimator.SetBool("Open", true);
            IsOpen = true;
            ++DisplayedPage;
        }
        else if (CanTurnPage)
        {
            VoiceOverController.PlayLine(DisplayedPage);
            // Later presses play the line and set the texture frame for the current page number
            // before it is incremented.
            ComicTexture.SetFrame(DisplayedPage);
            ComicAnimator.SetTrigger("TurnPage");

            ++DisplayedPage;

            if (DisplayedPage == NumPages)
            {
                // Reaching page 6 closes the book.
                ComicAnimator.SetBool("Open", false);
            }
        }
    }
}
