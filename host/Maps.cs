/*
 * Sets up map number m. Its MapInit gets MapId m and, as MapObject, the content object, and every
 * later object is made with that content's transform C, or a child of it, passed to MainScene.Go.
 * The content holds a spawn marker, a water trigger, a street collider, three frozen props listed
 * on an UnfreezeManager, a crate, a rocket, a bollard and a two-part cleaner. Only map 0 also gets
 * ground materials and a tipped-over car.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIDAVEX;

/// <summary>
/// The map scenes "Map0" and "Map1" that GameManager.LoadMaps loads: MapInit with the map's content, which starts hidden.
/// </summary>
public static class Maps
{
	public static void Build(int m)
	{
		string N = "Map" + m;
		GameObject Root = MainScene.Go(N);
		MapInit Init = Root.A<MapInit>();
		Init.MapId = m;
		// Init.MapObject gets the object that MainScene.Off returns, and C is that object's
		// transform.
		Transform C = (Init.MapObject = MainScene.Off(MainScene.Go(N + "Content", Root.transform))).transform;
		MainScene.Go(N + "SpawnMarker", C, MainScene.FreeSpawn);

		GameObject Water = MainScene.Go("Water" + m, C, new Vector3(300, -1, 300));
		Water.tag = "Water";
		Water.layer = 4;
		BoxCollider Lake = Water.A<BoxCollider>();
		// The lake box is a trigger of 200 by 2 by 200 on layer 4, tagged Water.
		Lake.isTrigger = true;
		Lake.size = new Vector3(200, 2, 200);
		GameObject Street = MainScene.Go("Street" + m, C);
		Street.tag = "Street";
		Street.layer = 11;
		// The street box is 2000 wide on x and z, the same as BikeControl's default MapSize.
		Street.A<BoxCollider>().size = new Vector3(2000, 0.1f, 2000);

		// Props beside the free-ride spawn, frozen until the player hits them
		UnfreezeManager Props = MainScene.Go("Props" + m, C).A<UnfreezeManager>();
		List<UnfreezeOnCollision> Frozen = new List<UnfreezeOnCollision>();
		for (int k = 0; k < 3; k++)
		{
			// With k from 0 to 2 the props sit at x -10, 0 and 10, all at z -150.
			GameObject P = MainScene.Go("Prop" + m + "_" + k, Props.transform, new Vector3(10 * k - 10, 0.5f, -150));
			P.layer = 12;
			P.A<Rigidbody>();
			P.A<MeshRenderer>();
			P.A<BoxCollider>();
			Frozen.Add(P.A<UnfreezeOnCollision>());
		}
		// UnfreezeRigidbodies holds the three props' UnfreezeOnCollision components in the order
		// they were made.
		Props.UnfreezeRigidbodies = Frozen.ToArray();

		GameObject Crate = MainScene.Go("Crate" + m, C, new Vector3(-20, 0.5f, -180));
		Crate.A<Rigidbody>();
		Crate.A<RigidbodyImpulse>();
		GameObject Rocket = MainScene.Go("Rocket" + m, C, new Vector3(20, 0.5f, -180));
		Rocket.A<Rigidbody>();
		Rocket.A<VehicleNitro>();
		GameObject Bollard = MainScene.Go("Bollard" + m, C, new Vector3(0, 0.5f, -170));
		Bollard.A<Rigidbody>();
		Bollard.A<BoxCollider>();
		Bollard.A<CollisionDebug>();
		GameObject Cleaner = MainScene.Go("Cleaner" + m, C, new Vector3(0, 0, 100));
		Cleaner.A<RemoveAllComponentsFromChildren>();
		for (int k = 0; k < 2; k++)
		{
			GameObject Part = MainScene.Go("Cleaner" + m + "_" + k, Cleaner.transform);
			Part.A<BoxCollider>();
			Part.A<MeshRenderer>();
			// Only the first of the two parts is left active; the second starts inactive.
			Part.SetActive(k == 0);
		}
		// Every map but 0 stops here.
		if (m != 0) return;

		MainScene.Go("GroundMaterials", C).A<GroundMaterialManager>().groundMaterials = new[] { new GroundMaterial { physicMaterial = new PhysicMaterial("Asphalt") } };
		// Tipped over, for VehicleHandler.FlipVehicle
		GameObject Car = MainScene.Go("ParkedCar", C, new Vector3(30, 0.5f, -160));
		// The roll of 170 degrees about z leaves the car nearly upside down.
		Car.transform.eulerAngles = new Vector3(10, 200, 170);
		Car.A<Rigidbody>();
		Car.A<BoxCollider>();
		Car.A<VehicleController>();
		Car.A<VehicleDamage>();
		Car.A<VehicleAudio>();
		Car.A<VehicleHandler>().NitroLoop = MainScene.Snd(Car.transform, "ParkedCarNitro", 1, true);
	}
}
