/*
 * Each frame, places a visual wheel at its WheelCollider's ground contact, or at full suspension
 * drop when the ray misses, turns it by the collider's steering and its own accumulated spin, and
 * spawns a slip prefab where sideways slip passes 1.
 */
using UnityEngine;
using System;

[Serializable]
public class WheelFollower : MonoBehaviour {

	public WheelCollider CorrespondingCollider; // WheelCollider reference
	public GameObject SlipPrefab; // The prefab that will be instantiated if there is too much wheel slip 
	/// <summary>
	/// Spin angle in degrees, summed across frames.
	/// </summary>
	private float RotationValue = 0.0f;
	void Update () {    
	
		RaycastHit hit = new RaycastHit();
		
		Vector3 ColliderCenterPoint = CorrespondingCollider.transform.TransformPoint(CorrespondingCollider.center);
		
		if ( Physics.Raycast (ColliderCenterPoint, -CorrespondingCollider.transform.up, out hit, CorrespondingCollider.suspensionDistance + CorrespondingCollider.radius) ) {
			// The hit point is the tyre bottom, so the centre sits one radius above it.
			transform.position = hit.point + (CorrespondingCollider.transform.up * CorrespondingCollider.radius);
		}
		
		else {
			transform.position = ColliderCenterPoint - (CorrespondingCollider.transform.up * CorrespondingCollider.suspensionDistance);
		}
		transform.rotation = CorrespondingCollider.transform.rotation * Quaternion.Euler(RotationValue, CorrespondingCollider.steerAngle, 0);	
		// rpm times 6 gives degrees per second; 100 rpm at 60 fps adds 10 degrees.
		RotationValue += CorrespondingCollider.rpm * (360/60) * Time.deltaTime; 
		
		WheelHit CorrespondingGroundHit = new WheelHit();
		CorrespondingCollider.GetGroundHit(out CorrespondingGroundHit);
		
		// Spawns a new instance each frame while slip stays above 1.
		if ( Mathf.Abs(CorrespondingGroundHit.sidewaysSlip) > 1.0f && SlipPrefab) {
			Instantiate(SlipPrefab, CorrespondingGroundHit.point, Quaternion.identity);
		}
		
	}
}
