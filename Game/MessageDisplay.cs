/*
 * Queues messages and shows them one at a time: each message is written to both text objects and
 * the Animator's "Play" trigger is fired. Another message waits until OnEndAnimation clears the
 * flag. The object turns itself off when idle with an empty queue, and AddMessage turns it back
 * on. Nothing advances while the map fader is fading.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageDisplay : MonoBehaviour
{
    public ASCIIText MainText;
    public ASCIIText ShadowText;

    Queue<string> Messages = new Queue<string>();
    Animator MessageAnimator;
    bool WaitingOnAnimation;

    void Start()
    {
        MessageAnimator = GetComponent<Animator>();
    }

    public void AddMessage(string message)
    {
        Messages.Enqueue(message);
        gameObject.SetActive(true);
    }

    void Update()
    {
        if(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.IsFading) {return;}
        if(!WaitingOnAnimation && Messages.Count > 0)
        {
            PlayAnimation();
        }
        if(!WaitingOnAnimation && Messages.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }

    void PlayAnimation()
    {
        WaitingOnAnimation = true;
        string Message = Messages.Dequeue();
        MainText.CreateDisplayText(Message);
        ShadowText.CreateDisplayText(Message);
        MessageAnimator.SetTrigger("Play");
    }

    /// <summary>
    /// Until this is called, WaitingOnAnimation stays set and queued messages are not shown.
    /// </summary>
    void OnEndAnimation()
    {
        WaitingOnAnimation = false;
    }
}
