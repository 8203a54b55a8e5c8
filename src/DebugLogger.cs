using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;


[System.Serializable]
public class LoggerSettings
{
	public bool StartHidden = false;						// flag to determine if the logger is hidden out of the way on load by default
	public bool AllowReopen = true;
	
	public int MaxLinesVisible = 20;
	public float LabelSpacing = 4;
	public int FontSize = 18;
	
	public int RepeatedMessageCutOff = 5;					// once any given message has been called this number of times, no more messages are accepted until a different log message is received.
}


[System.Serializable]
public class LogStorage
{
	public string VisibleString;
	public LogType StringType;
	public string StackTrace;
	
	public LogStorage(string InVisibleString, LogType InStringType, string InStackTrace)
	{
		VisibleString = InVisibleString;
		StringType = InStringType;
		StackTrace = InStackTrace;
	}
}


public class DebugLogger : MonoBehaviour
{
	public static DebugLogger Instance;
	
	public LoggerSettings Settings = new LoggerSettings();
	private List< LogStorage > LogData = new List< LogStorage >();
	private string lastMessage = string.Empty;
	private int repeatedMessageCounter = 0;
	private string buttonString = string.Empty;
	
	private bool targetingMessage = false;
	private int targetingMessageID = -1;

	private List< Camera > hiddenCameras = new List< Camera >();
	private Texture2D lastScreenieTexture;
	
	public bool IsVisible = false;
	private int buttonToggle = 0;
	private bool camerasHiden = false;
	
	private void Awake()
	{
		// Survives scene loads. A second copy destroys only its DebugLogger component, so Instance
		// stays the first one.
		DontDestroyOnLoad( this.gameObject );
		IsVisible = !Settings.StartHidden;

		if ( !Instance )
			Instance = this;
		else
			Destroy( this );
	}
	
	
	private void OnEnable()
	{
		RegisterLogCallback();
	}
	
	
	private void xOnLevelWasLoaded()
	{
		RegisterLogCallback();
	}
	
	
	private void OnDisable()
	{
		UnlinkLogCallback();
	}
	
	
	private void RegisterLogCallback()
	{
		// Unity keeps one log handler here, so registering replaces any other, and unlinking
		// clears it for everyone; a second copy being destroyed leaves it to Instance.
		if ( Instance == this )
			Application.RegisterLogCallback( HandleLogCallback );
	}
	
	
	private void UnlinkLogCallback()
	{
		if ( Instance == this )
			Application.RegisterLogCallback( null );
	}
		
	
	private void HandleLogCallback( string inCondition, string inStackTrace, LogType inType )
	{
		// The first occurrence leaves the counter at 0, so with a cutoff of 5 a message is stored
		// at most 5 times in a row; further repeats are dropped until a different message arrives.
		if ( lastMessage == inCondition )
		{
			++repeatedMessageCounter;
		}
		else
		{
			repeatedMessageCounter = 0;
		}


		if ( repeatedMessageCounter < Settings.RepeatedMessageCutOff )
		{
			// An accepted message collapses any open stack trace, because removing old lines
			// shifts indices.
			targetingMessage = false;
			targetingMessageID = -1;

			// Messages starting with "Editor:" count toward repeats but are never stored.
			if ( inCondition.IndexOf( "Editor:" ) != 0 )
			{
				// add in the last reported message
				LogData.Add( 
					// Build a new LogStorage object to hold our messages
					new LogStorage( inCondition, inType, inStackTrace ) );
			}

			// Only one entry is added per call, so one removal keeps the list at MaxLinesVisible.
			if ( LogData.Count > Settings.MaxLinesVisible )
				LogData.RemoveAt( 0 );

			// cache the log message
			lastMessage = inCondition;
		}
	}


	void targetMessage( int inIndex )
	{
		targetingMessage = true;
		targetingMessageID = inIndex;
	}


	void Update()
	{
		// Tap detection runs only while hidden; the open log is closed with its Close button.
		if ( IsVisible )
			return;

		if ( Input.GetMouseButtonUp( 0 ) )
		{
			float ScreenWidth = Screen.width;
			float ScreenHeight = Screen.height;
			
			float ClickPosX = Input.mousePosition.x;
			float ClickPosY = Input.mousePosition.y;

			bool ClickXLeft = false;
			bool clickYBTM = false;
			
			// Each tap adds one digit by region, with y measured from the bottom. Taps outside the
			// bands leave the flags false.
			if ( ClickPosX > ScreenWidth * 0.5f && ClickPosX < ScreenWidth * 0.75f )
			{
				ClickXLeft = true;
			}
				
			if ( ClickPosX > ScreenWidth * 0.75f && ClickPosX < ScreenWidth * 1.0f )
			{
				ClickXLeft = false;
			}
			

			if ( ClickPosY > ScreenHeight * 0.75f && ClickPosY < ScreenHeight * 1.0f )
			{
				clickYBTM = false;
			}
			
			if ( ClickPosY > ScreenHeight * 0.5f && ClickPosY < ScreenHeight * 0.75f )
			{
				clickYBTM = true;
			}
			
			if ( clickYBTM == false && ClickXLeft == true )
			{
				buttonString += "1";
			}

			if ( clickYBTM == false && ClickXLeft == false )
			{
				buttonString += "2";
			}

			if ( clickYBTM == true && ClickXLeft == true )
			{
				buttonString += "3";
			}

			if ( clickYBTM == true && ClickXLeft == false )
			{
				buttonString += "4";
			}

			// roll off the top of our string to maintain the correct size
			while ( buttonString.Length > 16 )
            {
				buttonString = buttonString.Remove(0, 1);
            }

			// A match opens the log and clears the tap history.
			if ( buttonString == "1234223432344234" )
			{
				IsVisible = true;
				buttonString = string.Empty;
			}
		}
	}


	void OnGUI()
	{

		// turn off visible when hidden
		if ( !IsVisible )
			return;

		GUIStyle style = new GUIStyle();
		style.fontSize = Settings.FontSize;

		// Each line is drawn twice, the second copy shifted by one pixel in a colour chosen per
		// entry.
		GUIStyle whiteText = new GUIStyle();													// pre-shadow to a lighter swathe of text under every other layer of text to create the impression of depth
		whiteText.fontSize = Settings.FontSize;
		whiteText.normal.textColor = Color.white;

		GUIStyle btnStyle = new GUIStyle("button");
		btnStyle.fontSize = 30;
		
		if ( camerasHiden )
		{
			GUI.Box( new Rect( 0, 0, Screen.width, Screen.height ), new GUIContent() );			// helps ensure the entire screen gets capped..
			GUI.Box( new Rect( 0, 0, Screen.width, Screen.height ), new GUIContent() );			// helps ensure the entire screen gets capped..
			GUI.Box( new Rect( 0, 0, Screen.width, Screen.height ), new GUIContent() );			// helps ensure the entire screen gets capped..
			GUI.Box( new Rect( 0, 0, Screen.width, Screen.height ), new GUIContent() );			// helps ensure the entire screen gets capped..
		}
		
		// Layout starts 60 px plus spacing from the top; each row advances by its measured height
		// plus LabelSpacing.
		float accumulatedYPos = Settings.LabelSpacing + 60;
		whiteText.normal.textColor = Color.blue;
		
		Rect lbl_rect = new Rect( 10, accumulatedYPos, Screen.width - 20, 20 );
		Rect lbl_rect_white = new Rect( 11, accumulatedYPos +1, Screen.width - 29, 20 );
		
		string labelText = "Logger active. Click for detailed information.";
		
		GUI.Label( lbl_rect, labelText, style );
		GUI.Label( lbl_rect_white, labelText, whiteText );
		
		accumulatedYPos += 20;
		
		if ( LogData.Count > 0 )
		{
			for ( int logDataIterator = 0; logDataIterator < LogData.Count; ++logDataIterator )
			{
				// Build up a working string that contains both the type of message logged, and the actual logged text
				string visiFixed = LogData[logDataIterator].StringType.ToString() + " " + LogData[logDataIterator].VisibleString;

				// Alternating prefixes tell adjacent entries apart.
				if ( logDataIterator % 2 == 0 )
					visiFixed = "** " + visiFixed;
				else
					visiFixed = "xx " + visiFixed;
				
				Vector2 dimensions = GUI.skin.GetStyle( string.Empty ).CalcSize( new GUIContent( visiFixed ) );			// get size that this bit of text will need, so we can update our Y position for the next element
				
				Rect outText = new Rect( 10, accumulatedYPos, dimensions.x, dimensions.y );								// draw rectangle
				Rect outTextWhite = new Rect( 11, accumulatedYPos + 1, dimensions.x, dimensions.y );					// draw pre-shadows
				accumulatedYPos += dimensions.y + Settings.LabelSpacing;
				
				// set the font color based on the type of message that it is
				switch ( LogData[logDataIterator].StringType )
				{
					default:
						whiteText.normal.textColor = logDataIterator % 2 == 0 ? new Color( 0.8f, 0.8f, 1.0f ) : new Color( 0.9f, 0.9f, 1.0f );
						break;
					case LogType.Error:
						whiteText.normal.textColor = Color.red;
						break;
					case LogType.Exception:
						whiteText.normal.textColor = Color.cyan;
						break;
					case LogType.Assert:
						whiteText.normal.textColor = Color.green;
						break;
					case LogType.Warning:
						whiteText.normal.textColor = Color.yellow;
						break;
				}
				
				// Both copies are buttons, so clicking either expands that entry's stack trace
				// beneath it.
				if ( GUI.Button ( outText, visiFixed, style ) )
				{
					targetMessage( logDataIterator );
				}
				
				if ( GUI.Button ( outTextWhite, visiFixed, whiteText ) )
				{
					targetMessage( logDataIterator );
				}
				
				if ( targetingMessage && targetingMessageID == logDataIterator )
				{
					visiFixed = LogData[logDataIterator].StackTrace;
					
					dimensions = GUI.skin.GetStyle( "" ).CalcSize( new GUIContent( visiFixed ) );
					
					outText = new Rect( 10, accumulatedYPos, dimensions.x, dimensions.y );
					outTextWhite = new Rect( 11, accumulatedYPos + 1, dimensions.x, dimensions.y );
					accumulatedYPos += dimensions.y + Settings.LabelSpacing;
					
					whiteText.normal.textColor = new Color( 0.8f, 0.8f, 1.0f );
				
					GUI.Label ( outText, visiFixed, style );
					GUI.Label ( outTextWhite, visiFixed, whiteText );
				}
			}
		}
		

		// repeated messages warning
		if ( repeatedMessageCounter >= Settings.RepeatedMessageCutOff )
		{
			string visiFixed = "Repeated message clamped! x " + Settings.RepeatedMessageCutOff;
			
			Vector2 dimensions = GUI.skin.GetStyle( "" ).CalcSize( new GUIContent( visiFixed ) );
			
			Rect outText = new Rect( 10, accumulatedYPos, Screen.width - 20, dimensions.y );
			Rect outTextWhite = new Rect( 11, accumulatedYPos + 1, Screen.width - 29, dimensions.y );
			accumulatedYPos += dimensions.y + Settings.LabelSpacing;
			
			whiteText.normal.textColor = new Color( 0.6f, 1.0f, 1.0f );
			
			GUI.Label ( outText, visiFixed, style );
			GUI.Label ( outTextWhite, visiFixed, whiteText );
		}
		

		// Move toggles the button row between y 60 and y 348.
		if ( GUI.Button( new Rect( ( Screen.width - 110 ), ( 60 + buttonToggle ), 100, 40 ), "Close", btnStyle ) )
		{
			if ( camerasHiden )
				showCameras();
			
			// If reopening is not allowed, the component is disabled, which also unregisters the
			// log handler in OnDisable.
			if ( Settings.AllowReopen )
				IsVisible = false;
			else
				enabled = false;
		}


		if ( GUI.Button( new Rect( ( Screen.width - 220 ), ( 60 + buttonToggle ), 100, 40 ), "Clear", btnStyle ) )
		{
			LogData.Clear();
			// lastMessage is kept, so the same message arriving next counts as repeat 1.
			repeatedMessageCounter = 0;
			targetingMessage = false;
		}
		

		if ( GUI.Button( new Rect( ( Screen.width - 330 ), ( 60 + buttonToggle ), 100, 40 ), "Move", btnStyle ) )
		{
			if ( buttonToggle == 288 )
			{
				buttonToggle = 0;
			}
			else
			{
				buttonToggle = 288;
			}
		}
	}
	
	private IEnumerator doScreenie()
	{
		// Pixels must be read after the frame has finished rendering, or the capture is
		// incomplete.
		yield return new WaitForEndOfFrame();
		lastScreenieTexture = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
		lastScreenieTexture.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
		lastScreenieTexture.Apply();
		
		byte[] bytesies = lastScreenieTexture.EncodeToPNG();
		
		File.WriteAllBytes( "/mnt/sdcard/DCIM/Images/DebugLogger_" + Random.value.ToString( "F4" ) + ".png", bytesies );
		Debug.Log( "Screenie Attempted..." );
	}
	
	private void hideCameras()
	{
		Camera[] camArray = FindObjectsOfType< Camera >();
		
		// A fresh list each call; showCameras reactivates only cameras found here and skips
		// destroyed ones.
		hiddenCameras = new List< Camera >();
		
		foreach ( Camera cam in camArray )
		{
			hiddenCameras.Add( cam );
			cam.gameObject.SetActive( false );
		}

		camerasHiden = true;
	}
	
	public static void forceOpen()
	{
		// Does nothing when no logger exists.
		if ( Instance )
		{
			Instance.IsVisible = true;
		}
	}
	
	public static void forceHideCameras()
	{
		if ( Instance )
		{
			Instance.hideCameras();
		}
	}
	
	private void showCameras()
	{
		if ( camerasHiden )
		{
			foreach ( Camera cam in hiddenCameras )
			{
				if ( cam != null )
					cam.gameObject.SetActive( true );
			}
		}
		
		camerasHiden = false;
	}
}
