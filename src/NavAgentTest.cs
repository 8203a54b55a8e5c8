/*
 * Drives a rigidbody car with WheelColliders toward a list of waypoints. It plans NavMesh paths
 * between the waypoints and steers past obstacles using a fan of sphere casts. Each frame, Update
 * runs VehicleUpdate to produce AI steering, acceleration and brake inputs, smoothed torque and
 * anti-roll forces, then UpdateRaycast refreshes one ray of the fan. FixedUpdate turns those
 * inputs, WantedRPM, Slip and SpeedPercent into wheel torque, steering angle and friction
 * stiffness. Collisions add damage, and damage can switch on smoke emission relative to the
 * mission's target damage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NavAgentTest : MonoBehaviour {
    /// <summary>
    /// Must be assigned before Awake, which offsets its centre of mass and reads its velocity every
    /// physics step.
    /// </summary>
    public Rigidbody SelfRigidbody;

    /// <summary>
    /// Index of the GeneratedPaths point currently being driven to; advanced by UpdateDestination.
    /// </summary>
    public Vector3 WantedLocation;

    private float Timer;

    /// <summary>
    /// Index of the GeneratedPaths point currently being driven to; UpdateDestination advances it.
    /// </summary>
    private int CurPathId;

    public bool DrawDebugMarkers;

    /// <summary>
    /// Visual wheel meshes. Entries 0 and 1 are turned for steering, and only the first four
    /// entries have a stored initial rotation.
    /// </summary>
    public Transform[] WheelTransforms;

    public WheelCollider[] FrontWheels;
    public WheelCollider[] RearWheels;

    public Vector3 CenterOfMass; 
    public float ForwardStiffness;
    /// <summary>
    /// Base sideways stiffness; FixedUpdate divides it by Slip for every wheel.
    /// </summary>
    public float SidewaysStuffness;      

    [Header("Public exposed inputs (DEBUG)")]
    public float InputAcceleration;
    public float InputBrake;
    public float InputHorizontal;
    public float InputVertical;
    public float InputNitro;
    /// <summary>
    /// Forward speed in miles per hour. It is eased toward the local forward velocity in m/s
    /// multiplied by 2.23694, so reversing gives a negative value.
    /// </summary>
    public float Speed;
    /// <summary>
    /// Motor torque rather than an engine RPM. It is smoothed in VehicleUpdate and split so front
    /// wheels get half and rear wheels the full value.
    /// </summary>
    public float WantedRPM;
    public float RaycastHorizontalAdjustment;
    public float RaycastSpeedAdjustment;
    /// <summary>
    /// Set after two seconds of being blocked or stuck; DoAIInputCalculations then applies full
    /// reverse with inverted steering.
    /// </summary>
    public bool WantToReverse;
    /// <summary>
    /// Counts up while blocked and down while reversing. The -8 written on leaving reverse means
    /// the next reverse needs about ten blocked seconds.
    /// </summary>
    public float WantToReverseTimer;
    [HideInInspector]
    public NavMeshPath Path;
    /// <summary>
    /// Index into Path.corners. It starts at 1 because corner 0 is the path's own start point.
    /// </summary>
    private int CornerId;

    [HideInInspector]
    public List<Vector3> GeneratedPaths = new List<Vector3>();

    /// <summary>
    /// Angular spacing in degrees between the sphere casts of the vision fan.
    /// </summary>
    private float AngleInc = 5.0f;
    public int PointsToGenerate = 100;

    public float RigidbodyDrag = 0.05f;
    
    [Space]
    public float MaxSteer = 20.0f;
    public float LowMaxSpeed = 20.0f;   
    public float HighMaxSpeed = 100.0f;
    public float TimeToReachFullMaxSpeed = 10.0f;
    public float SpeedPercentLimitSteer = 0.7f;
    public float MaxSteerLimit = 0.9f;
    
    public float DistanceToReachWaypoint = 15.0f;

    public bool Crashed { get; set; }
    
    /// <summary>
    /// Divisor for friction stiffness: 1 is normal grip, values toward 3 come from the handbrake,
    /// and 0.35 is used when braking against the direction of motion.
    /// </summary>
    private float Slip = 1.0f;
    private float Drag = 1.0f;

    public float ForceAmount = 5500.0f;
    
    public bool Grounded { get; set; }

    public List<Renderer> VehicleParts = new List<Renderer>();

    public ParticleSystem SmokeParticles;
    private ParticleSystem.EmissionModule SmokeEmision;

    public float DamageAmount { get;  set; }

    private Vector3 LastVelocity;
    private Vector3 LastAngularVelocity;

    /// <summary>
    /// Number of contacts currently open, so only a first contact after all others have ended
    /// counts as a crash.
    /// </summary>
    private int TotalWorldCollisions;

    public bool IsWantedPathTypeAI;

    private MissionData CachedMissionData;

    /// <summary>
    /// One entry per fan ray holding the hit distance, from 0 to 15, or -1 when the ray hit
    /// nothing.
    /// </summary>
    private List<float> RaycastHitDistance =  new List<float>();
    private int CurRaycastId;
    public LayerMask RayHitLayers;
    public float VisionAngle = 65.0f;

    private bool IsHandbrakeActive;

    private Vector3[] InitialWheelRotations = new Vector3[4];

    public bool HasReachedDestination { get; set; }

    private float RPMPercent;
    private float SpeedPercent;
    /// <summary>
    /// Starts at LowMaxSpeed and rises toward HighMaxSpeed once driving begins.
    /// </summary>
    public float MaxSpeed { get; set; }

    private void Awake() {
        // SmokeParticles must be assigned; the emission module is cached so OnCrash can toggle it.
        SmokeEmision =  SmokeParticles.emission;

        VehicleInitialSetup();        
    }

    public void SetVehicleColour(Color NewColour) {
        if (VehicleParts.Count > 0) {
            // Reading .material gives the first renderer its own material instance; recolouring it
            // and assigning it to every part makes all parts share that instance.
            Material PartsMat = VehicleParts[0].material;
            PartsMat.color = NewColour;
            foreach (var Part in VehicleParts) {
                Part.material = PartsMat;
            }
        } else { 
            Debug.Log("Could not set vehicle colour because no parts were assigned!");
        }
    }
    
    /// <summary>
    /// The order matters: AI inputs are computed from the ray distances gathered in earlier frames,
    /// and then one more ray is refreshed.
    /// </summary>
    private void Update() {
        VehicleUpdate();
        UpdateRaycast();
    }

    /// <summary>
    /// Restores the velocities captured at the end of the last FixedUpdate.
    /// </summary>
    public void RestoreLastVelocities() {
        SelfRigidbody.velocity = LastVelocity;
        SelfRigidbody.angularVelocity = LastAngularVelocity;
    }

    void FixedUpdate() {
        Grounded = false;

        //Front wheels steer
        foreach (WheelCollider wheel in FrontWheels) {
            // Front wheels drive with half of the torque given to the rear wheels.
            wheel.motorTorque = WantedRPM / 2.0f;
            if (!IsHandbrakeActive) {
                wheel.brakeTorque = InputBrake * ForceAmount;
            } else {
                wheel.brakeTorque = 0.0f;
            }
            // Steering lock is scaled down above SpeedPercentLimitSteer. With 0.7 the factor is 1
            // up to 70% of MaxSpeed and falls to the MaxSteerLimit floor of 0.9 by about 73%. The
            // angle moves at most 50 degrees per second.
            wheel.steerAngle = Mathf.MoveTowardsAngle(wheel.steerAngle, (InputHorizontal * MaxSteer) * Mathf.Clamp(1.0f - (((SpeedPercent  - SpeedPercentLimitSteer) * (1.0f / (1.0f - SpeedPercentLimitSteer)))), MaxSteerLimit, 1.0f), 50.0f * Time.deltaTime);
            if (IsHandbrakeActive) {
                WheelFrictionCurve fFriction = wheel.forwardFriction;
                fFriction.stiffness = ForwardStiffness / Slip;
                wheel.forwardFriction = fFriction;
                fFriction = wheel.sidewaysFriction;
                fFriction.stiffness = SidewaysStuffness / Slip;
                wheel.sidewaysFriction = fFriction;
            } else {                
                WheelFrictionCurve fFriction = wheel.forwardFriction;
                fFriction.stiffness = ForwardStiffness / Slip;
                wheel.forwardFriction = fFriction;
                fFriction = wheel.sidewaysFriction;
                fFriction.stiffness = SidewaysStuffness / Slip;
                wheel.sidewaysFriction = fFriction;
            }

            if (wheel.isGrounded) {
                Grounded = true;
            }
        }

        foreach (WheelCollider wheel in RearWheels) {
            wheel.motorTorque = WantedRPM;
            // WantedRPM is scaled after each rear wheel. With InputBrake 1 the second rear wheel
            // gets no torque and WantedRPM ends at zero, and the smoothing in VehicleUpdate
            // restarts from that.
            WantedRPM *= (1.0f - InputBrake);
            if (!IsHandbrakeActive) {
                wheel.brakeTorque = InputBrake *  ForceAmount;                
                if (Speed > 1.0f) {
                    // Grip recovers toward normal very slowly while moving and ten times faster
                    // below 1 mph.
                    Slip = Mathf.Lerp(Slip, 1.0f, 0.002f);
                } else {
                    Slip = Mathf.Lerp(Slip, 1.0f, 0.02f);
                }
            } else {
                wheel.brakeTorque = InputBrake * ForceAmount;
                // The handbrake lowers grip toward a third of normal, faster the harder the AI is
                // accelerating.
                Slip = Mathf.Lerp(Slip, 3.0f, Mathf.Abs(InputAcceleration) * 0.9f);
            }
         
            WheelFrictionCurve fFriction = wheel.forwardFriction;
            fFriction.stiffness = ForwardStiffness / Slip;
            wheel.forwardFriction = fFriction;
            fFriction = wheel.sidewaysFriction;
            fFriction.stiffness = SidewaysStuffness / Slip;
            wheel.sidewaysFriction = fFriction;

            if (wheel.isGrounded) {
                Grounded = true;
            }
        }

        // Captured after the wheels are set so RestoreLastVelocities can undo a later disturbance.
        LastVelocity = SelfRigidbody.velocity;
        LastAngularVelocity = SelfRigidbody.angularVelocity;
    }


    private void OnCollisionEnter(Collision Col) {
        if (Col.collider.gameObject.CompareTag("Water")) {
            // Touching a Water-tagged object adds damage large enough to pass typical damage
            // targets.
            DamageAmount += 10000.0f;
        }

        // Counting contacts stops a body that scrapes along several colliders from registering a
        // crash for each one.
        if (TotalWorldCollisions <= 0) {
            OnCrash(Col);
        }

        TotalWorldCollisions += 1;
    }

    private void OnCollisionExit(Collision Col)  {
        TotalWorldCollisions -= 1;
    }

    private void OnCrash(Collision Col) {
        // True only when the collider's layer bit is already part of RayHitLayers, so only
        // obstacle layers cause damage.
        if (RayHitLayers == (RayHitLayers | (1 << Col.gameObject.layer))) {
            // Impact speed adds between 30 and 75 damage, so even a light bump costs 30.
            DamageAmount += Mathf.Clamp(Col.relativeVelocity.magnitude, 30.0f, 75.0f);            
            if (MissionManager.Instance.GetMissionData().TargetDamage > 0.0f && !SmokeEmision.enabled) {
                // Smoke turns on once damage passes 80% of the target. For example, with a target
                // of 300 it turns on above 240.
                if (DamageAmount / MissionManager.Instance.GetMissionData().TargetDamage > (2.0f / 2.5f)) {
                    SmokeEmision.enabled = true;
                }
            }
        }
    }
    
    /// <summary>
    /// Moves to the next generated point. Clearing Path makes CalculateAIInputs plan a fresh
    /// NavMesh route on the next frame.
    /// </summary>
    void UpdateDestination() {
        CurPathId += 1;

        Path = null;
    }

    private void VehicleInitialSetup() {
        // The inspector value is an offset added to the centre of mass Unity computes from the
        // colliders.
        SelfRigidbody.centerOfMass += CenterOfMass;

        for (int i = 0; i < WheelTransforms.Length; i++) {
            // Stores the rest orientation of each visual wheel so steering is applied on top of
            // it.
            InitialWheelRotations[i] = WheelTransforms[i].localEulerAngles;
        }

        CachedMissionData = MissionManager.Instance.GetMissionData();

        MaxSpeed = LowMaxSpeed;

    }

    /// <summary>
    /// Produces InputHorizontal and InputAcceleration from the angle to TargetPos and the ray fan.
    /// It returns the straight-line distance to the target so the caller can decide when the
    /// waypoint is reached.
    /// </summary>
    private void DoAIInputCalculations(Vector3 FromPos, Vector3 TargetPos, out float Distance) {
        Vector2 TargetToSelf = new Vector2(FromPos.x, FromPos.z) - new Vector2(TargetPos.x, TargetPos.z);
        // Angle of the target-to-self vector in the XZ plane, shifted by the car's yaw. FixDegrees
        // and the negation then turn it into a signed heading error.
        float Degrees = Mathf.Atan2(TargetToSelf.y, TargetToSelf.x) * Mathf.Rad2Deg + (transform.localEulerAngles.y - 90.0f);
        Degrees = -FixDegrees(Degrees);
        Distance = Vector3.Distance(FromPos, TargetPos);

        RaycastSpeedAdjustment = 1.0f;

        float RaycastHorizontalVal = 0.0f;        
        bool IsObstacleNear = false;
        for (int i = 0; i < RaycastHitDistance.Count; i++) {
            if (RaycastHitDistance[i] < 0.0f) {
                continue;
            } else {
                // Maps ray index to a value from 1 at the first ray to about -1 at the last. With
                // the defaults, index 0 gives 1, index 6 gives 0.077 and index 12 gives -0.846.
                float RaycastHorizontalStep = -((AngleInc * i / VisionAngle * 2) - 1);                
                if (!Mathf.Approximately(RaycastHorizontalStep, 0.0f)) {
                    float StepSign = Mathf.Sign(RaycastHorizontalStep);
                    // Inverts the weighting so rays near the centre count most. For example, 0.077
                    // becomes 1.023 and is clamped to 1, while 1 becomes 0.1.
                    RaycastHorizontalStep = (Mathf.Sign(RaycastHorizontalStep) - RaycastHorizontalStep) + (StepSign * 0.1f);

                    if (StepSign == -1.0f) {
                        RaycastHorizontalStep = Mathf.Clamp(RaycastHorizontalStep, StepSign, 0.0f);
                    } else {
                        RaycastHorizontalStep = Mathf.Clamp(RaycastHorizontalStep, 0.0f, StepSign);
                    }

                    // A closer hit pushes harder. A near-centre ray hitting at 3 gives 1 × (1 -
                    // 3/15) = 0.8. Rays at negative angles, on the left in Unity's convention, add
                    // positive steering that turns right.
                    float BestRaycastValue = RaycastHorizontalStep * (1.0f - (RaycastHitDistance[i] / 15.0f));
                    if (StepSign == -1.0f) {
                        BestRaycastValue = Mathf.Clamp(BestRaycastValue, StepSign, 0.0f);
                    } else {
                        BestRaycastValue = Mathf.Clamp(BestRaycastValue, 0.0f, StepSign);
                    }


                    RaycastHorizontalVal += BestRaycastValue;
                } else {
                    // A ray pointing straight ahead only steers by a quarter, continuing in the
                    // current steering direction.
                    RaycastHorizontalStep += InputHorizontal > 0.0f ? 0.25f : -0.25f;
                    // A hit ahead also slows the car. At 6 units the result is -0.1, and adding
                    // 0.25 makes it 0. It stays negative only for hits closer than 3.75 units.
                    RaycastSpeedAdjustment = Mathf.Clamp((RaycastHitDistance[i] / 15.0f) - 0.5f, -1.0f, 1.0f);
                    if (RaycastSpeedAdjustment <= 0.0f) {
                        RaycastSpeedAdjustment += 0.25f;
                        if (RaycastSpeedAdjustment >= 0.0f) {
                            RaycastSpeedAdjustment = 0.0f;
                        }
                    }
                    IsObstacleNear = RaycastHitDistance[i] <= 10.0f;

                    float BestRaycastValue = RaycastHorizontalStep * (1.0f - ((RaycastHitDistance[i] / 15.0f) / 2));

                    RaycastHorizontalVal += BestRaycastValue;
                }
            }
        }

        // Being blocked ahead, having an obstacle within 10 units, or pressing throttle below 5
        // mph all count toward reversing.
        if (RaycastSpeedAdjustment < 0.0f || IsObstacleNear || (InputAcceleration >= 0.1f && Mathf.Abs(Speed) < 5.0f)) {
            WantToReverseTimer += Time.deltaTime;
            if (WantToReverseTimer >= 2.0f) {
                WantToReverse = true;
                WantToReverseTimer = 5.0f;
            }
        } else if (WantToReverse == true) {
            WantToReverseTimer -= Time.deltaTime;
            if (WantToReverseTimer < 0.0f) {
                WantToReverse = false;
                WantToReverseTimer = -8.0f;
            }
        } else {
            // With none of these conditions, the timer drifts back toward zero from either side.
            WantToReverseTimer = Mathf.MoveTowards(WantToReverseTimer, 0.0f, Time.deltaTime);
        }

        RaycastHorizontalVal = Mathf.Clamp(RaycastHorizontalVal, -1.0f, 1.0f);
        RaycastHorizontalAdjustment = RaycastHorizontalVal;

        // A 45° heading error gives full lock. Avoidance is ignored while reversing.
        InputHorizontal = Mathf.Clamp((Degrees / 45.0f) + ((WantToReverse  ? 0.0f : RaycastHorizontalAdjustment) * 1.0f), -1.0f, 1.0f);
        if (!WantToReverse) {
            RaycastSpeedAdjustment = Mathf.Clamp(RaycastSpeedAdjustment, 0.1f, 1.0f);
            // Throttle falls with steering times speed. For example, steering 0.5 at half of
            // MaxSpeed gives 0.5. Above MaxSpeed the throttle is capped at zero.
            // RaycastSpeedAdjustment scales the result and is floored at 0.1.
            InputAcceleration = Mathf.Clamp(1.0f - Mathf.Abs( InputHorizontal * ((Speed / MaxSpeed) * 2)), -1.0f, Speed > MaxSpeed ? 0.0f : 1.0f) * RaycastSpeedAdjustment;
        } else {
            InputAcceleration = -1.0f;
            // Reversing flips the steering so the car backs away from the direction it was aiming.
            InputHorizontal = -InputHorizontal;
        }
    }
    
    private void CalculateAIInputs() {        
        // Looping routes restart at point 1 instead of 0. Routes of the wanted-path type brake to
        // a stop and hold there.
        if (HasReachedDestination == true) {
            if (IsWantedPathTypeAI == false) {
                CurPathId = 1;
                HasReachedDestination = false;
            } else {
                InputAcceleration = 0.0f;
                InputBrake = 1.0f;
                InputHorizontal = 0.0f;
                InputNitro = 0.0f;
                InputVertical = 0.0f;

                return;
            }
        }

        // On the last generated point of a wanted-path route the car aims straight at it without a
        // NavMesh path.
        bool IsOnAIEnd = IsWantedPathTypeAI && CurPathId == GeneratedPaths.Count - 1;

        if (Path != null) {
            if(Path.status == NavMeshPathStatus.PathComplete) {
                // A complete path without corners is dropped so a new one is planned on the next
                // frame.
                if (Path.corners.Length <= 0) {
                    Path = null;
                    return;
                }

                float DistanceToTarget = 0.0f;
                DoAIInputCalculations(SelfRigidbody.position, Path.corners[CornerId], out DistanceToTarget);
                                        
                // Reaching a corner advances to the next one, and passing the last corner advances
                // to the next generated point.
                if(DistanceToTarget < DistanceToReachWaypoint) {
                    CornerId += 1;
                    if (CornerId >= Path.corners.Length) {
                        UpdateDestination();
                    }
                }
            } else if(Path.status == NavMeshPathStatus.PathInvalid) {
                Path = null;
                return;
            } else if(Path.status == NavMeshPathStatus.PathPartial) {
                // While a path is partial, no new inputs are computed and the previous inputs stay
                // in effect.
                return;
            }

            return;
        }
        else if(IsOnAIEnd) {
            float DistanceToTarget = 0.0f;
            DoAIInputCalculations(SelfRigidbody.position, GeneratedPaths[CurPathId], out DistanceToTarget);

            if(DistanceToTarget < DistanceToReachWaypoint) {
                CornerId += 1;
                // Path is always null in this branch, so coming within range always advances past
                // the final point, and the next frame marks the destination reached.
                if (Path == null || CornerId >= Path.corners.Length) {
                    UpdateDestination();
                }
            }
        }
        else if(CurPathId < GeneratedPaths.Count) {
            Path = new NavMeshPath();
            NavMeshHit FromPos = new NavMeshHit();
            NavMeshHit ToPosition = new NavMeshHit();
            // Both ends are snapped to the NavMesh within 50 units. Any failure flags the
            // destination as reached, and that is acted on at the next call.
            if (!NavMesh.SamplePosition(SelfRigidbody.position, out FromPos, 50.0f, NavMesh.AllAreas)) {
                HasReachedDestination = true;
            }

            if (!NavMesh.SamplePosition(GeneratedPaths[CurPathId], out ToPosition, 50.0f, NavMesh.AllAreas)) {
                HasReachedDestination = true;
            }

            if (!NavMesh.CalculatePath(FromPos.position, ToPosition.position, NavMesh.AllAreas, Path)) {
                HasReachedDestination = true;
            }

            // Skips the start corner, which is the car's own snapped position.
            CornerId = 1;
        }
        else {
            HasReachedDestination = true;
        }        
    }

    private void UpdateRaycast() {
        // With the defaults this is ceil(65 / 5) = 13 rays covering -32.5° to +27.5°.
        int MaxActiveCasts = Mathf.CeilToInt((VisionAngle / AngleInc));
        Vector3 Origin = transform.position;
        
        // Fills the list lazily with no-hit markers so DoAIInputCalculations can index every ray
        // before each has been cast.
        if (RaycastHitDistance.Count <= 0) {
            for (int i = 0; i < MaxActiveCasts; i++) {
                RaycastHitDistance.Add(-1);
            }
        }

        Vector3 DestinationPoint = Origin + (Quaternion.AngleAxis(AngleInc * CurRaycastId - (VisionAngle / 2), Vector3.up) * transform.forward);
        Vector3 Direction = (DestinationPoint - Origin).normalized;
        RaycastHit HitResult = new RaycastHit();
        // A sphere of radius 1 reaching 15 units, which matches the divisor of 15 used when
        // weighting hits.
        if (Physics.SphereCast(Origin, 1.0f, Direction, out HitResult, 15, RayHitLayers)) {
            RaycastHitDistance[CurRaycastId] = HitResult.distance;
        } else {
            RaycastHitDistance[CurRaycastId] = (-1);
        }

        // Only one ray is refreshed per frame, so the whole fan updates every MaxActiveCasts
        // frames.
        CurRaycastId = CurRaycastId + 1 >= MaxActiveCasts ? 0 : CurRaycastId + 1;
    }

    void VehicleUpdate() {
        // The car stays idle until the player has touched the controls, except on FollowFar
        // missions.
        if (CachedMissionData.MissionType != MissionManager.MissionTypes.FollowFar && !MissionManager.Instance.HasPlayerTouchedControlsInLevel) {
            return;
        }
        
        if (MaxSpeed < HighMaxSpeed) { 
             // Closes a fixed fraction of the remaining gap each frame. With Low 20, High 100 and
             // a 10 s time, one 0.02 s frame adds 0.16, and after 10 s the speed is about 70.
             MaxSpeed = MaxSpeed + (Time.deltaTime * (HighMaxSpeed - MaxSpeed) / TimeToReachFullMaxSpeed) >= HighMaxSpeed? HighMaxSpeed :  MaxSpeed + (Time.deltaTime * (HighMaxSpeed - MaxSpeed) / TimeToReachFullMaxSpeed);
        }

        CalculateAIInputs();

        //Remove z-axis rotation
        if(SelfRigidbody.constraints == RigidbodyConstraints.FreezeRotationZ)
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 0.0f);

        // The speed reading may change by at most 50 mph per second, which filters out jitter.
        Speed = Mathf.MoveTowards(Speed, transform.InverseTransformDirection(SelfRigidbody.velocity).z * 2.23694f, 50.0f * Time.deltaTime);

        foreach (Transform wheelTrans in WheelTransforms) {
            wheelTrans.Rotate(Vector3.right * Speed * 70.0f * Time.deltaTime);
        }

        // Front visual wheels turn around their stored rest yaw by the full MaxSteer. The
        // speed-based steering limit of FixedUpdate is not applied to them.
        Vector3 WantedRotation = new Vector3(WheelTransforms[0].localEulerAngles.x, InitialWheelRotations[0].y + InputHorizontal * MaxSteer, 0.0f);
        WheelTransforms[0].localRotation = Quaternion.Lerp(WheelTransforms[0].localRotation, Quaternion.Euler(WantedRotation), Time.deltaTime * 5);

        if (WheelTransforms.Length >= 4) {
            WantedRotation = new Vector3(WheelTransforms[1].localEulerAngles.x, InitialWheelRotations[1].y +  InputHorizontal * MaxSteer, 0.0f);
            WheelTransforms[1].localRotation = Quaternion.Lerp(WheelTransforms[1].localRotation, Quaternion.Euler(WantedRotation), Time.deltaTime * 5);
        }

        // The handbrake engages only when the AI asks for full reverse at more than 30 mph.
        IsHandbrakeActive = Speed > 30.0f && InputAcceleration == -1.0f;
        //Brake
        InputBrake = IsHandbrakeActive ? 1.0f : InputManager.Instance.GetHandbrake();

        //Accelerate
        if(InputAcceleration != 0.0f) {
            // Torque eases toward ForceAmount × input. With 5500 and input 1 it goes 550, then
            // 1045, and so on. A change of sign resets it to zero first.
            if((InputAcceleration > 0.0f && WantedRPM >= 0.0f) || (InputAcceleration < 0.0f && WantedRPM <= 0.0f))
                WantedRPM = (ForceAmount * InputAcceleration) * 0.1f + WantedRPM * 0.9f;
            else
                WantedRPM = 0.0f;
        } else {
            WantedRPM = 0.0f;
        }

        // Throttling against the current direction of motion forces full braking and extra grip.
        if ((Speed > 1.0f && InputAcceleration < 0.0f) || (Speed < -1.0f && InputAcceleration > 0.0f)) {
            InputBrake = 1.0f;
            Slip = 0.35f;
        }


        // These percentages feed the speed-dependent steering limit in FixedUpdate.
        RPMPercent = Mathf.Clamp01(WantedRPM / ForceAmount);
        SpeedPercent = Mathf.Clamp01(Speed / MaxSpeed);
        SelfRigidbody.drag = RigidbodyDrag * Drag;
        Drag = Mathf.Lerp(Drag, 1.0f, Time.deltaTime);

        //Car Anti-roll system
        if(FrontWheels.Length > 1 && RearWheels.Length > 1)
            CalculateAntiRoll();
        //End Anti-roll
    }

    /// <summary>
    /// Pushes each axle's more extended side down and the other side up, in proportion to the
    /// difference in suspension travel times 100.
    /// </summary>
    private void CalculateAntiRoll() {
        float travelL = 0.0f;
        float travelR = 0.0f;

        WheelHit hit = new WheelHit();
        // Assumes at least two front and two rear wheels, which the caller checks. Each axle is
        // handled as a left/right pair.
        WheelCollider[] ws = new WheelCollider[] { FrontWheels[0], FrontWheels[1], RearWheels[0], RearWheels[1] };

        for(int i = 0; i < ws.Length; i += 2) {
            // Travel values are declared outside the loop, so a rear wheel that is not grounded
            // reuses the front wheel's value on that side.
            bool GroundedL = ws[i].GetGroundHit(out hit);
            if(GroundedL)
                travelL = (-ws[i].transform.InverseTransformPoint(hit.point).y - ws[i].radius) / ws[i].suspensionDistance;

            bool GroundedR = ws[i + 1].GetGroundHit(out hit);
            if(GroundedR)
                travelR = (-ws[i + 1].transform.InverseTransformPoint(hit.point).y - ws[i + 1].radius) / ws[i + 1].suspensionDistance;

            float antiRollForce = (travelL - travelR) * 100.0f;

            if(GroundedL)
                SelfRigidbody.AddForceAtPosition(ws[i].transform.up * -antiRollForce, ws[i].transform.position);
            if(GroundedR)
                SelfRigidbody.AddForceAtPosition(ws[i + 1].transform.up * antiRollForce, ws[i + 1].transform.position);
        }
    }

    /// <summary>
    /// Wraps the angle into (-180, 180] and then rotates it by half a turn. For example, 10 becomes
    /// -170 and 190 becomes 10, so the result measures the error against the self-to-target
    /// direction.
    /// </summary>
    private float FixDegrees(float input) {
        float Result = input;
        while (Result < 0.0f) { Result += 360.0f; }
        while (Result > 360.0f) { Result -= 360.0f; }
        while (Result > 180.0f) { Result -= 360.0f; }

        if (Result < 0.0f) { Result += 180; } else { Result -= 180; }

        return Result;
    }
}
