/*
 * Applies a serialized sorting layer name and order to every Renderer on the same GameObject,
 * without touching children. Awake and OnValidate both pass the stored values through the property
 * setters. Values from the Inspector therefore take effect at load and, with ExecuteInEditMode, as
 * soon as they are edited.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Renderer))]
public class SortingLayer : MonoBehaviour {


    [SerializeField]
    private int orderInLayer;

    [SerializeField, SortingLayerAttribute]
    private string layerName = "Default";

    private Renderer _renderer;

    private void Awake() {
        LayerName      = layerName;
        OrderInLayer   = orderInLayer;
    }

	private void OnValidate () {
        LayerName      = layerName;
        OrderInLayer   = orderInLayer;
	}

    public string LayerName {
        get { return layerName; }
        set {
            layerName = value;
            foreach (var renderer in GetComponents<Renderer>()) {
              renderer.sortingLayerName = layerName;
            }
        }
    }

    public int OrderInLayer {
        get { return orderInLayer; }
        set {
          orderInLayer = value;
            foreach (var renderer in GetComponents<Renderer>()) {
              renderer.sortingOrder = orderInLayer;
            }
        }
    }
}

/// <summary>
/// Marker attribute with no members; here it only tags the layerName field.
/// </summary>
internal class SortingLayerAttribute : PropertyAttribute {
}
