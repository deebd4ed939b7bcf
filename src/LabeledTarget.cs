using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LabeledTarget {
	private string label;

	private FaultInfo target;

	public bool HasNoTarget {
		get {
			return !HasTarget;
		}
	}

	/// <summary>
	/// Target starts null, so this is false until a fault is assigned.
	/// </summary>
	public bool HasTarget {
		get {
			return Target != null;
		}
	}

	public string Label {
		get {
			return label;
		}
		set {
			label = value;
		}
	}

	public FaultInfo Target {
		get {
			return target;
		}
		set {
			target = value;
		}
	}
}
