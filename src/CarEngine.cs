using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class CarEngine : MonoBehaviour {
    //Wheel
    
    public WheelCollider FrontLeftWheel;
    public WheelCollider FrontRightWheel;
    public WheelCollider BackLeftWheel;
    public WheelCollider BackRightWheel;
	public WheelCollider LightCollider;
    
    public float SteerAngle = 0.0f; // amount of how much the tires will suppose to turn while turning, won't possibly affect the turning will affect the turning feel
    //Engine
    public float EngineTorque = 600.0f; // Engine will move with this amount of power, 
    public float[] GearRatio; // To simulate the gears, value 1 is the first gear, 0.8 is the second, 0.7 is the third...
    public int CurrentGear; // The gear car currently works on 
    public float MaxEngineRPM = 3000.0f; //We will use this to simulate the gears, will shift gears as shown below in the script  
    public float MinEngineRPM = 1000.0f; // The script will shift gears at this rpm to the lower gears
    public float EngineRPM;
    
	// logic for braking and reverse lights
    public GameObject RedLight1;
    public GameObject RedLight2;
    public GameObject BackwardLight1;
    public GameObject BackwardLight2;
    public Color redbright;
    public Color reddark;


    public AudioSource horn; // honk
    [NonSerialized]
    public static int speed; // speedometer function PLEASE usE THIS
    
	//drifting
    public GameObject Smoke1;
    public ParticleSystem Smoke1p;
    public Color SMwhite, SMgrey;

//=========================================================
//            Main methods
//=========================================================
    public void Start () {
        //Car works depending on the centerOfMass, the script will set its position 
        float CenterOfMassFix = -1.5f;// Center Of Mass for the y axis
        Vector3 centerOfMass = rigidbody.centerOfMass;
        // Only y is overwritten, to a fixed local -1.5; x and z keep their computed values.
        centerOfMass.y = CenterOfMassFix;
        rigidbody.centerOfMass = centerOfMass;
    }
    /// <summary>
    /// Started on each W press, so every press schedules its own grey reset two seconds later.
    /// </summary>
    public IEnumerator BackParticle () {
	       yield return new WaitForSeconds(2.0f);
	       Smoke1.renderer.material.SetColor("_TintColor", SMgrey);
    }
    public void Update () {
    
    if(Input.GetKeyDown("w"))
     {
         Smoke1.renderer.material.SetColor("_TintColor", SMwhite);
         Smoke1p.startSize=2.5f;
	       StartCoroutine(BackParticle());
     }
         if (Input.GetKeyUp("w"))
	   {
	        Smoke1.renderer.material.SetColor("_TintColor", SMgrey);
	        Smoke1p.startSize=1f;
	   }
	 
	 
    // Velocity in m/s times 2.5, truncated, e.g. 20 m/s gives 50.
    speed = (int)(rigidbody.velocity.magnitude * 2.5f);
    // Drag grows with speed, e.g. 25 m/s gives 0.1.
    rigidbody.drag = rigidbody.velocity.magnitude / 250; // Drag, our car won't go further and further with the same speed 
	
	//wheels torque
    EngineRPM = (FrontLeftWheel.rpm + FrontRightWheel.rpm) / 2 * GearRatio[CurrentGear];  // We will simulate the shifting, I think this much is pretty simple
    //engine sounds
    ShiftGears();
    // The new volume is taken only when at or below 0.85, e.g. MaxEngineRPM 3000 at 2500 rpm gives 0.7;
    // at 2000 rpm (1.0) the volume keeps its last value.
    float volume = Mathf.Abs(MaxEngineRPM / EngineRPM) - 0.5f;
    if(volume <= 0.85f) audio.volume = volume; // Engine volume change
    // Pitch runs from 1 at zero rpm toward 2 at MaxEngineRPM; values of 1.5 or more drop by 0.5,
    // e.g. 1.6 becomes 1.1.
    audio.pitch = Mathf.Abs(EngineRPM / MaxEngineRPM) + 1;
	if (audio.pitch >= 1.5f) audio.pitch = audio.pitch - 0.5f; // engine idle

    //Car "brake lights (reverse)"
    if (EngineRPM <= -200 && speed >= 25)
    {
        //The reason we use both speed and the engine rpm is because of the Friction, 
        //if speed goes slower then 25 the script will execute the BrakeTorque
        BackLeftWheel.brakeTorque = 30.0f;
        BackRightWheel.brakeTorque = 30.0f;
        // Holding -190 keeps EngineRPM below -2, so the reverse lights below still switch on.
        EngineRPM = -190.0f;// EngineRPM is used on many places in the script
    }
    else if (EngineRPM <= -200 && speed <= 25)
    {
       BackLeftWheel.brakeTorque = 0.0f; 
       BackRightWheel.brakeTorque = 0.0f;
    } // "Brake"

    
	// suspension spring by speed
	
        if (speed > 90)
            {
                float spring = 1000;
                SetSuspensionSpring(FrontLeftWheel, spring);
                float spring1 = 1000;
                SetSuspensionSpring(FrontRightWheel, spring1);
                
                float spring2 = 1000;
                SetSuspensionSpring(BackLeftWheel, spring2);                
                float spring3 = 1000;
                SetSuspensionSpring(BackRightWheel, spring3);
            }
         if (speed < 90)
            {
                float spring4 = 2000;
                SetSuspensionSpring(FrontLeftWheel, spring4);
                float spring5 = 2000;
                SetSuspensionSpring(FrontRightWheel, spring5);
                
                float spring6 = 2000;
                SetSuspensionSpring(BackLeftWheel, spring6);                
                float spring7 = 2000;
                SetSuspensionSpring(BackRightWheel, spring7);
            }
          if (speed < 70)
            {
                float spring8 = 2500;
                SetSuspensionSpring(FrontLeftWheel, spring8);
                float spring9 = 2500;
                SetSuspensionSpring(FrontRightWheel, spring9);
                
                float spring10 = 2500;
                SetSuspensionSpring(BackLeftWheel, spring10);                
                float spring11 = 2500;
                SetSuspensionSpring(BackRightWheel, spring11);
            }
          if (speed < 20)
            {
                float spring12 = 5500;
                SetSuspensionSpring(FrontLeftWheel, spring12);
                float spring13 = 5500;
                SetSuspensionSpring(FrontRightWheel, spring13);
                
                float spring14 = 5500;
                SetSuspensionSpring(BackLeftWheel, spring14);                
                float spring15 = 5500;
                SetSuspensionSpring(BackRightWheel, spring15);
            }
    // Changing the angle of wheel while turning
    if (speed < 50) SteerAngle = 30 +  rigidbody.velocity.magnitude * -0.2f; // Our car will turn only in slow speeds
    // Overwrites the line above whenever speed exceeds 15, e.g. 10 m/s gives 13 degrees; it falls
    // to 0 at 75 m/s.
    if (speed > 15) SteerAngle = 15 + rigidbody.velocity.magnitude * -0.2f; // and when we turn while hight speed it will be less feasible
    
	// hand break
    if (Input.GetKeyDown("s"))
     {
         FrontLeftWheel.brakeTorque = 12.0f;
         FrontRightWheel.brakeTorque = 12.0f;
	   	 RedLight1.renderer.material.color = redbright;
	     RedLight2.renderer.material.color = redbright;
     }
         if (Input.GetKeyUp("s"))
	   {
	        // Releasing S leaves 5 on the front wheels instead of clearing it.
	        FrontLeftWheel.brakeTorque = 5.0f;
            FrontRightWheel.brakeTorque = 5.0f;
            RedLight1.renderer.material.color = reddark;
            RedLight2.renderer.material.color = reddark;
	   }
	 
	// just drift
    if (Input.GetKeyDown(KeyCode.Space)) 
     {
         // Rear wheels lock only below speed 15; a low rear sideways extremum against a high front
         // one lets the rear slide.
         if (speed < 15) {
             BackLeftWheel.brakeTorque = 200.0f;
             BackRightWheel.brakeTorque = 200.0f;
         }
            SetSidewaysExtremum(BackLeftWheel, 5);
            SetSidewaysExtremum(BackRightWheel, 5);
            SetSidewaysExtremum(FrontLeftWheel, 1000);
            SetSidewaysExtremum(FrontRightWheel, 1000);
     }   
         if (Input.GetKeyUp(KeyCode.Space)) 
	   {
	        // Releasing Space clears the rear brake and gives all four wheels the same grip again.
	        BackLeftWheel.brakeTorque = 0.0f;
            BackRightWheel.brakeTorque = 0.0f;
            SetSidewaysExtremum(BackLeftWheel, 20000);
            SetSidewaysExtremum(BackRightWheel, 20000);
            SetSidewaysExtremum(FrontLeftWheel, 20000);
            SetSidewaysExtremum(FrontRightWheel, 20000);
	   }
	   // Lights switch on below -2 and off above -1; in between they keep their last state.
	   // Reversing overrides the S brake-light colour.
	   if(EngineRPM < -2){
	   	 //if it's -1 and below then we are in reverse so we turn on reverse lights
	   	 BackwardLight1.renderer.material.color = Color.white;
	     BackwardLight2.renderer.material.color = Color.white;
	     RedLight1.renderer.material.color = reddark;
	     RedLight2.renderer.material.color = reddark;
	   	}
	   	if(EngineRPM > -1){
	   	BackwardLight1.renderer.material.color = Color.black;
	     	BackwardLight2.renderer.material.color = Color.black;
	   }
    // Throttle and gear system
    FrontLeftWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * Input.GetAxis("Vertical");
    FrontRightWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * Input.GetAxis("Vertical");
  
    FrontLeftWheel.steerAngle = SteerAngle * Input.GetAxis("Horizontal");
    FrontRightWheel.steerAngle = SteerAngle * Input.GetAxis("Horizontal");
    LightCollider.steerAngle = SteerAngle * Input.GetAxis("Horizontal");
	
    if (Input.GetKeyDown("h")) // someone wants to overtake, let him know you are behind
             horn.Play();

    }
//=========================================================
//            Other Methods
//=========================================================
    public void ShiftGears() { // A method to shift the gears

        // gear up
        if (EngineRPM >= MaxEngineRPM) {
            int AppropriateGear = CurrentGear;
	
            for (int i = 0; i < GearRatio.Length; i++) {
                if (FrontLeftWheel.rpm * GearRatio[i] < MaxEngineRPM) {
                    AppropriateGear = i;
                    break;
                }
            }
            CurrentGear = AppropriateGear;
        }
	
        // gear down
        if (EngineRPM <= MinEngineRPM) {
            int AppropriateGear = CurrentGear;
	
            // Downshift scans from the highest index for the first gear above MinEngineRPM.
            for (int j = GearRatio.Length-1; j >= 0; j--) {
                if (FrontLeftWheel.rpm * GearRatio[j] > MinEngineRPM ) {
                    AppropriateGear = j;
                    break;
                }
            }
            CurrentGear = AppropriateGear;
        }
    }

    /// <summary>
    /// JointSpring is a struct: the copy must be assigned back, or the change is lost.
    /// </summary>
    private static void SetSuspensionSpring(WheelCollider wheel, float spring) {
        JointSpring suspension = wheel.suspensionSpring;
        suspension.spring = spring;
        wheel.suspensionSpring = suspension;
    }

    /// <summary>
    /// WheelFrictionCurve is a struct and needs the same copy, edit and assign.
    /// </summary>
    private static void SetSidewaysExtremum(WheelCollider wheel, float extremumValue) {
        WheelFrictionCurve friction = wheel.sidewaysFriction;
        friction.extremumValue = extremumValue;
        wheel.sidewaysFriction = friction;
    }
} // The end
