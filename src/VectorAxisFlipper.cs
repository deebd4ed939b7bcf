/*
 * Returns a new Unity Vector3 that keeps x and negates y and z, through many static methods whose
 * bodies are identical. Because two components change sign, the result is a 180-degree rotation
 * about the x axis rather than a mirror, so lengths, angles and handedness are kept. For example,
 * (1, 2, 3) becomes (1, -2, -3), and its length stays the square root of 14. No state is shared
 * and no call order matters, since each method reads only its argument.
 */
using UnityEngine;

/// <summary>
/// The class has no fields, so every member's result depends only on its input, and calls in any
/// order or repetition give the same answers.
/// </summary>
public class VectorAxisFlipper {
	/// <summary>
	/// Vector3 is a struct, so the argument arrives as a copy and the caller's vector is not
	/// changed; the returned value is a fresh struct.
	/// </summary>
	public static Vector3 FlipYZ01(Vector3 vector) {
		// Applying the flip twice gives back the original vector, because -(-y) is y: (1, -2, -3)
		// flips back to (1, 2, 3). A zero component becomes negative zero, which compares equal to
		// zero. NaN stays NaN, an infinite component changes sign, and float negation cannot
		// overflow.
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ02(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ03(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ04(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ05(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ06(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ07(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ08(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ09(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ10(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ11(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ12(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ13(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ14(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ15(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	/// <summary>
	/// Vectors lying on the x axis are left as they are. For example, (5, 0, 0) returns (5, 0, 0),
	/// because both negated components are zero.
	/// </summary>
	public static Vector3 FlipYZ16(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ17(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ18(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ19(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ20(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ21(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ22(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ23(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ24(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ25(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ26(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ27(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ28(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ29(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	/// <summary>
	/// Each body is separate code. Editing one method leaves every other variant unchanged, so a
	/// change meant for all of them has to be made in each.
	/// </summary>
	public static Vector3 FlipYZ30(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ31(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ32(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ33(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ34(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ35(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ36(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ37(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ38(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ39(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	/// <summary>
	/// Since the map is a proper rotation, it commutes with the cross product. The x axis (1, 0, 0)
	/// and y axis (0, 1, 0) become (1, 0, 0) and (0, -1, 0), whose cross product (0, 0, -1) is
	/// exactly the flipped z axis.
	/// </summary>
	public static Vector3 FlipYZ40(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ41(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ42(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ43(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ44(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ45(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ46(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ47(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ48(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ49(Vector3 vector) {
		// Dot products between two flipped vectors equal those of the originals. For example, (1,
		// 2, 3) and (4, 5, 6) give 32 both before and after the flip, since the y and z products
		// each keep their sign.
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ50(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ51(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ52(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ53(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ54(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ55(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ56(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	/// <summary>
	/// This is the one member without a numeric suffix. Its result matches every numbered variant
	/// for the same input; for example, (0, 1, 0) gives (0, -1, 0).
	/// </summary>
	public static Vector3 FlipYZ(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ58(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ59(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ60(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ61(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ62(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ63(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ64(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ65(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ66(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ67(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ68(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ69(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ70(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ71(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ72(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	public static Vector3 FlipYZ73(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	/// <summary>
	/// The last numbered variant has the same body, so (-2, 0.5, -7) gives (-2, -0.5, 7) here as
	/// everywhere else.
	/// </summary>
	public static Vector3 FlipYZ74(Vector3 vector) {
		return new Vector3(vector.x, -vector.y, -vector.z);
	}
	/// <summary>
	/// The public parameterless constructor creates an instance with no state. None of the methods
	/// need an instance, since all of them are static and are called through the class name.
	/// </summary>
	public VectorAxisFlipper() { }
}
