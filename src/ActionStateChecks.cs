/// <summary>
/// Pairs a settable boolean state with a fixed log message.
/// </summary>
public class ActionStateChecks
{
	public ActionStateChecks(bool inState, string inLogMessage)
	{
		State = inState;
		LogMessage = inLogMessage;
    }

	public bool State { get; set; }
	public string LogMessage { get; private set; }
}
