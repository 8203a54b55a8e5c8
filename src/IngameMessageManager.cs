/*
 * Shows timed pop-up messages that fade in, stay, and fade out, queuing requests that arrive while
 * one is already showing. ShowMessage either starts a message at once or appends it to the queue.
 * Update advances the timer each frame while in game and drives the panel alpha. When a message
 * ends, Update clears the visible flag and starts the first queued message.
 */
using UnityEngine;
using System.Collections.Generic;

public class QueuedIngameMessageStorage
{
	public string Message;
	public float TimeUntilFade = 5f;
	public float TimeOfFadeInOut = 1f;
	
	public QueuedIngameMessageStorage(string InMessage, float InTimeUntilFade, float InTimeOfFadeInOut)
	{
		Message = InMessage;
		TimeUntilFade = InTimeUntilFade;
		TimeOfFadeInOut = InTimeOfFadeInOut;
	}
}

public class IngameMessageManager : MonoBehaviour {
	public static IngameMessageManager Instance;
	
	public UIPanel MessageContainer;
	public UILabel MessageLabel;
	
	float ActiveMessageDisplayTime;
	float ActiveMessageFadeTime;
	float FadeInOutTime;
	bool IsMessageVisible;
	List<QueuedIngameMessageStorage> MessageQueue = new List<QueuedIngameMessageStorage>();
	
	// Use this for initialization
	void Awake () {
		Instance = Instance == null ? this : Instance;
		MessageContainer.alpha = 0;
		MessageLabel.text = string.Empty;
	}
	
	public void ShowMessage(string Message, float TimeUntilFade = 5f, float TimeOfFadeInOut = 1f, bool ForceShow = false)
	{
		if(IsMessageVisible && !ForceShow)
		{
			for(int i = 0; i < MessageQueue.Count; i++)
			{
				// Identical queued text is dropped, so repeated requests do not stack up; the
				// message currently on screen is not compared.
				if(MessageQueue[i].Message == Message) 
				{
					return;
				}
			}
			MessageQueue.Add(new QueuedIngameMessageStorage(Message, TimeUntilFade, TimeOfFadeInOut));
		}
		else
		{
			SoundManager.Instance.PlaySound(SoundManager.SoundList.NotificationBeep, 1f, 1f, false);
			MessageContainer.alpha = 0;
			MessageLabel.text = Message;
			ActiveMessageFadeTime = TimeUntilFade;
			ActiveMessageDisplayTime = 0f;
			FadeInOutTime = TimeOfFadeInOut;
			IsMessageVisible = true;
		}
	}
	
	private void ShowNextQueuedMessage()
	{
		if(MessageQueue.Count > 0)
		{
			QueuedIngameMessageStorage NextMessage = MessageQueue[0];
			// IsMessageVisible is already false here, so ShowMessage displays this message
			// immediately instead of queuing it again.
			ShowMessage(NextMessage.Message, NextMessage.TimeUntilFade, NextMessage.TimeOfFadeInOut);
			MessageQueue.RemoveAt(0);
		}
	}
			
	// Update is called once per frame
	void Update () {
		// Total lifetime is TimeUntilFade plus the fade time. With 5 and 1, alpha rises over the
		// first second, holds, falls from 5 s, and the message ends at 6 s.
		if(ScreenManager.Instance.IsIngame() && ActiveMessageDisplayTime < ActiveMessageFadeTime + FadeInOutTime)
		{
			ActiveMessageDisplayTime += Time.deltaTime;
			if(ActiveMessageDisplayTime >= ActiveMessageFadeTime && MessageContainer.alpha > 0f)
			{
				MessageContainer.alpha -= Time.deltaTime / FadeInOutTime;
			}
			else if(ActiveMessageDisplayTime <= FadeInOutTime && MessageContainer.alpha < 1f)
			{
				MessageContainer.alpha += Time.deltaTime / FadeInOutTime;
			}
			
			if(ActiveMessageDisplayTime >= ActiveMessageFadeTime + FadeInOutTime)
			{
				IsMessageVisible = false;
				ShowNextQueuedMessage();
			}
		}
	}
}
