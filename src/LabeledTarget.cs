using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LabeledTarget {
	private string label;

	private FaultInfo fault;

	public bool HasNoFault {
		get {
			return !HasFault;
		}
	}

	/// <summary>
	/// Fault starts null, so this is false until a fault is assigned.
	/// </summary>
	public bool HasFault {
		get {
			return Fault != null;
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

	public FaultInfo Fault {
		get {
			return fault;
		}
		set {
			fault = value;
		}
	}
}
