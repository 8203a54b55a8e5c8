/*
 * Passes drag start, drag movement and drag end from this object to BikeSelectionHandler, and
 * turns a click into a one-step move left or right.
 */
using UnityEngine;

// Handler for screen drag and button clicks for the bike selection screen
public class BikeSelectDragHandler : MonoBehaviour 
{
	public BikeSelectionHandler HandlerScript;
	
	private void OnDrag(Vector2 Delta)
	{
		HandlerScript.DragSelection(Delta);
	}
	
	private void OnDragStart()
	{
		HandlerScript.OnDragStart();
	}

	private void OnDragEnd()
	{
		HandlerScript.OnDragEnd();
	}

	private void OnClick()
	{
		// With ClickAction.None no case matches, so a click does nothing.
		switch( ActionWhenClicked )
		{
			case ClickAction.MoveLeft:
				HandlerScript.ChangeSelection( -1 );
				break;
				
			case ClickAction.MoveRight:
				HandlerScript.ChangeSelection( 1 );
				break;
		}
	}
	
	public enum ClickAction
	{
		None,
		MoveLeft,
		MoveRight,
	}
	
	public ClickAction ActionWhenClicked;
}
