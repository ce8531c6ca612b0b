using UnityEngine;

/// <summary>
/// Allows you to define a sorting layer for a GameObject in the Inspector.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof (Renderer))]
public class SortingLayer : MonoBehaviour {

    /// <summary>
    /// Serialized so the Inspector can edit the value, which Awake and OnValidate then push to the
    /// renderers.
    /// </summary>
    [SerializeField]
    private int orderInLayer;
    [SerializeField]
    [SortingLayer]
    private string layerName = "Default";

    /// <summary>
    /// Assigned nowhere; the properties fetch the renderers on every set.
    /// </summary>
    private Renderer _renderer;

    /// <summary>
    /// Updates the sorting layer of all Renderers on this GameObject.
    /// </summary>
    public string LayerName {
        get { return this.layerName; }
        set {
            this.layerName = value;
            // Every Renderer on this object gets the layer, not only the first one.
            var renderers = GetComponents<Renderer>();
            foreach (var renderer in renderers) {
                renderer.sortingLayerName = this.layerName;
            }
        }
    }

    /// <summary>
    /// Updates the sorting order of all Renderers on this GameObject.
    /// </summary>
    public int OrderInLayer {
        get { return this.orderInLayer; }
        set {
            this.orderInLayer = value;
            var renderers = GetComponents<Renderer>();
            foreach (var renderer in renderers) {
                renderer.sortingOrder = orderInLayer;
            }
        }
    }

    // Make sure the inspector values are propagated to the Renderer.
    void Awake() {
        // Assigning through the properties pushes the stored values to the renderers; setting the
        // fields alone would not.
        this.LayerName = this.layerName;
        this.OrderInLayer = this.orderInLayer;
    }

    // Make sure the inspector values are propagated to the Renderer.
    void OnValidate() {
        // OnValidate runs in the editor after an Inspector edit, so changes show without entering
        // play mode.
        this.LayerName = this.layerName;
        this.OrderInLayer = this.orderInLayer;
    }
}

/// <summary>
/// Defines a property that can be used for creating a string property that has a sortinglayer dropdown.
/// </summary>
class SortingLayerAttribute : PropertyAttribute { }
