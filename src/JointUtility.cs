/*
 * Captures the limit, motor and break settings of each HingeJoint2D among a GameObject's children
 * into StickmanJoint records. It writes them as one JSON object per line and applies parsed
 * records back onto joints matched by object name. Infinite or float.MaxValue readings are held as
 * positive infinity, and either infinity is written to joints as float.MaxValue.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

public static class JointUtility
{
	public class StickmanJoint{

		public StickmanJoint(string name,bool useMotor,float motorSpeed,float maxMotorTorque,bool useLimits,
			float min, float max,float breakForce,float breakTorque){
			this.name = name;
			this.useMotor = useMotor;
			this.useLimits = useLimits;
			this.motorSpeed = motorSpeed;
			this.maxMotorTorque = maxMotorTorque;
			this.min = min;
			this.max = max;
			this.breakForce = breakForce;
			this.breakTorque = breakTorque;
		}
		/// <summary>
		/// When childTransform names a child found under the joint, that child's z rotation is
		/// added to both limits. getZAngle keeps the euler z when the quaternion z is non-negative
		/// and subtracts 360 otherwise.
		/// </summary>
		public StickmanJoint (HingeJoint2D joint,string childTransform=null) {
			name = joint.transform.name;
			useMotor = joint.useMotor;
			useLimits = joint.useLimits;
			motorSpeed = inInfinity(joint.motor.motorSpeed);
			maxMotorTorque = inInfinity(joint.motor.maxMotorTorque);
			min = inInfinity(joint.limits.min);
			max = inInfinity(joint.limits.max);
			breakForce = inInfinity(joint.breakForce);
			breakTorque = inInfinity(joint.breakTorque);
			if (childTransform != null) {
				var ct = joint.transform.Find (childTransform);
				if (ct != null) {
					var ar = getZAngle (
						ct.localRotation.z
						, ct.localRotation.eulerAngles.z
					);
					min += ar;
					max += ar;
				}
			}
		}
		private float getZAngle(float test,float v){
			if (test >= 0) {
				return v;
			}
			return v - 360;
		}
		public string name;
		public bool useMotor;
		public bool useLimits;
		public float motorSpeed;
		public float maxMotorTorque;
		public float min;
		public float max;
		public float breakForce;
		public float breakTorque;

		private float inInfinity(float value){
			if (float.IsInfinity (value)||value == float.MaxValue)
				return float.PositiveInfinity;
			return value;
		}
		private float outInfinity(float value){
			if (float.IsInfinity (value))
				return float.MaxValue;
			return value;
		}

		/// <summary>
		/// The flags let a caller apply only limits, motor or break settings; applyJoints applies
		/// all three.
		/// </summary>
		public void applyToJoint(HingeJoint2D joint,bool joint_limit = true,bool joint_motor = true,bool other = true){

			if (joint_limit) {
				var l = joint.limits;
				l.min = outInfinity (min);
				l.max = outInfinity (max);
				joint.limits = l;
				joint.useLimits = useLimits;
			}

			if (joint_motor) {
				var m = joint.motor;
				m.motorSpeed =  outInfinity (motorSpeed);
				m.maxMotorTorque =  outInfinity (maxMotorTorque);
				joint.motor = m;
				joint.useMotor = useMotor;
			}

			if (other) {
				joint.breakForce =  outInfinity (breakForce);
				joint.breakTorque =   outInfinity (breakTorque);
			}
		}
	}

	public static string toJson(GameObject gameObject){
		return toJson (getAllJoint (UniGOFunc.getAllChildren (gameObject)));
	}

	public static void fromJson(GameObject gameObject,string v){
		applyJoints (gameObject, fromJson (v));
	}

	/// <summary>
	/// Each non-blank line is parsed on its own, and lines that yield null are dropped.
	/// </summary>
	public static StickmanJoint[] fromJson(string v){
		var js = new List<StickmanJoint> ();
		string[] a = v.Split('\n');
		foreach(string ajs in a){
			if (ajs.Trim().Length == 0)
				continue;
			var j = JsonUtility.FromJson (ajs, typeof(StickmanJoint)) as StickmanJoint;
			if (j != null)
				js.Add (j);
		}
		return js.ToArray();
	}

	public static void applyJoints(GameObject gameObject,StickmanJoint[] joints){
		GameObject[] children = UniGOFunc. getAllChildren (gameObject);
		foreach(GameObject g in children){
			var joint = g.GetComponent<HingeJoint2D> ();
			if (joint == null)
				continue;

			// Children without a matching record keep their current joint settings.
			var sj = getJointByName (g.name, joints);

			if (sj == null)
				continue;

			sj.applyToJoint (joint);
		}
	}

	/// <summary>
	/// Names are compared case-insensitively, and on duplicates the first record wins.
	/// </summary>
	private static StickmanJoint getJointByName(string name,StickmanJoint[] joints){
		foreach (StickmanJoint j in joints) {
			if (j.name.ToLower ().Equals (name.ToLower ())) {
				return j;
			}
		}
		return null;
	}

	/// <summary>
	/// The same childTransform is passed to every captured joint.
	/// </summary>
	public static StickmanJoint[] getAllJoint(GameObject[] children,string childTransform=null){
		var stickmanJoints = new List<StickmanJoint> ();
		foreach(GameObject g in children){
			var joint = g.GetComponent<HingeJoint2D> ();
			if (joint == null)
				continue;
			stickmanJoints.Add(new StickmanJoint(joint,childTransform));
		}
		return stickmanJoints.ToArray ();
	}

	private static string toJson(StickmanJoint[] joints){
		var s = new StringBuilder ();
		for (int i = 0; i < joints.Length; i++) {
			// The trailing newline after each record is what fromJson splits on.
			s.Append( JsonUtility.ToJson (joints [i])+"\n");
		}
		return s.ToString();
	}
}
