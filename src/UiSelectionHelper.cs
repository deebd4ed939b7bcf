/*
 * Sets the current EventSystem's selected UI object. Every public method has the same body, so any
 * name gives the same behaviour. Each method wraps the call in a catch-all, so a failure, such as
 * EventSystem.current being null when no EventSystem is current, is dropped silently.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiSelectionHelper {
	/// <summary>
	/// This returns nothing and reports nothing, so a caller cannot tell whether the selection
	/// changed. Check EventSystem.current.currentSelectedGameObject afterwards if that matters.
	/// </summary>
	public static void SelectUiObject(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiTarget(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiElement(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiWidget(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiControl(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiItem(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiNode(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiView(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiButton(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiPanel(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiEntry(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiHandle(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiSlot(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiCell(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	public static void SelectUiRow(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}

	/// <summary>
	/// A change to selection behaviour has to be made in each method alike to keep them
	/// interchangeable.
	/// </summary>
	public static void SelectUiGroup(GameObject gameObject) {
		try {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		catch {}
	}
}
