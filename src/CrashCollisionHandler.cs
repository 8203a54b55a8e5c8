/*
 * Counts trigger contacts with anything outside the Player and Bike layers and reports those
 * contacts as crashes to BikeAnimation, except PlayerWontFallOff ones. Each frame it tells
 * BikeControl the bike touches ground while the count is above zero.
 */
using UnityEngine;

public class CrashCollisionHandler : MonoBehaviour
{
	public BikeControl SelfBikeControl;
	public BikeAnimation SelfBikeAnimation;
	
	private int TotalWorldCollisions = 0;
	
	private void OnTriggerEnter( Collider CollisionData )
	{
		Collider AffectedCollider = CollisionData.GetComponent<Collider>();
		string AffectedColliderLayer = LayerMask.LayerToName( AffectedCollider.gameObject.layer );
		
		if ( AffectedColliderLayer != "Player" && AffectedColliderLayer != "Bike" )
		{
			// PlayerWontFallOff objects still count as ground contact but skip the crash call.
			if ( AffectedCollider.tag != "PlayerWontFallOff" )
				SelfBikeAnimation.OnBikeCrash( AffectedCollider.tag == "Street", CollisionData, AffectedCollider.tag == "PlayerEasierFallOff" );
			
			++TotalWorldCollisions;
		}
	}
	
	private void OnTriggerExit( Collider CollisionData )
	{
		Collider AffectedCollider = CollisionData.GetComponent<Collider>();
		string AffectedColliderLayer = LayerMask.LayerToName( AffectedCollider.gameObject.layer );
			
		if ( AffectedColliderLayer != "Player" && AffectedColliderLayer != "Bike" )
		{
			// Matches the increment on enter, so the count returns to zero once every surface is
			// left.
			--TotalWorldCollisions;
		}
	}
	
	private void Update()
	{
		SelfBikeControl.BikeTouchingGround = TotalWorldCollisions > 0;
	}
}
