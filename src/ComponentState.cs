/*
 * Sets input on or off for every Button on this GameObject and for its CanvasGroup, if it has one.
 * Awake turns input off, Ready applies the interactable field, and Enable applies any value the
 * caller passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComponentState : MonoBehaviour {
	/// <summary>
	/// Value that Ready restores; Awake ignores it, so input stays off until Ready is called.
	/// </summary>
	public bool interactable = true;
	public void Awake(){
		var ToChangeButtons = gameObject.GetComponents<Button> ();
		foreach (var button in ToChangeButtons) {
			button.interactable = false;
		}
		CanvasGroup ToChangeGroup = gameObject.GetComponent<CanvasGroup> ();
		// Objects without a CanvasGroup simply skip this step.
		if (ToChangeGroup != null) {
			ToChangeGroup.interactable = false;
		}
	}
	public void Ready(){
		var ToChangeButtons = gameObject.GetComponents<Button> ();
		foreach (var button in ToChangeButtons) {
			button.interactable =interactable;
		}
		CanvasGroup ToChangeGroup = gameObject.GetComponent<CanvasGroup> ();
		if (ToChangeGroup != null) {
			ToChangeGroup.interactable = interactable;
		}
	}
	/// <summary>
	/// Overrides the interactable field without changing it, so a later Ready call reapplies the
	/// field.
	/// </summary>
	public void Enable(bool enable){
		var ToChangeButtons = gameObject.GetComponents<Button> ();
		foreach (var button in ToChangeButtons) {
			button.interactable = enable;
		}
		CanvasGroup ToChangeGroup = gameObject.GetComponent<CanvasGroup> ();
		if (ToChangeGroup != null) {
			ToChangeGroup.interactable = enable;
		}
	}
}
