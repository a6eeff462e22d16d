namespace HardCore.Unity
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Draws an arbitrary mesh and material through its own Canvas and CanvasRenderer, so it can
    /// have its own sorting and pixel-perfect settings.
    /// </summary>
    [RequireComponent(typeof(Canvas), typeof(CanvasRenderer))]
    [ExecuteInEditMode]
    public class HardCoreCanvasMeshRenderer : MonoBehaviour
    {
        /// <summary>
        /// Available overriding options.
        /// </summary>
        public enum AttributeOverride
        {
            Inherit,
            Off,
            On
        }

        /// <summary>
        /// Stored serialized but edited only through the properties, which also push the values to
        /// the CanvasRenderer.
        /// </summary>
        [SerializeField, HideInInspector]
        private Mesh mesh;

        [SerializeField, HideInInspector]
        private Material material;

        private Canvas __canvas;
        private CanvasRenderer __canvasRenderer;

        /// <summary>
        /// Gets or sets the mesh.
        /// </summary>
        /// <value>The mesh.</value>
        public Mesh Mesh
        {
            get
            {
                return this.mesh;
            }

            set
            {
                // The renderer is updated only when the reference changes, so assigning the same
                // mesh again does not refresh it.
                if (value != this.mesh)
                {
                    this.mesh = value;
                    this.CanvasRenderer.SetMesh(this.mesh);
                }
            }
        }

        /// <summary>
        /// Gets or sets the material.
        /// </summary>
        /// <value>The material.</value>
        public Material Material
        {
            get
            {
                return this.material;
            }

            set
            {
                if (value != this.Material)
                {
                    this.material = value;
                    // The null second argument leaves the renderer's texture slot unset; the
                    // texture comes from the material.
                    this.CanvasRenderer.SetMaterial(this.material, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the main texture.
        /// </summary>
        /// <value>The texture.</value>
        public Texture Texture
        {
            get
            {
                return (this.Material != null) ? this.Material.mainTexture : null;
            }

            set
            {
                // Writes into the assigned material itself, so every user of that material sees
                // the new texture; nothing happens when no material is set.
                if (value != this.Texture && this.Material != null)
                {
                    this.Material.mainTexture = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the pixel perfection value of the canvas.
        /// </summary>
        /// <value>The pixel perfect.</value>
        public AttributeOverride PixelPerfect
        {
            get
            {
                // Inherit means the canvas is not overriding pixel-perfect and follows its parent.
                if (this.Canvas.overridePixelPerfect)
                {
                    return this.Canvas.pixelPerfect ? AttributeOverride.On : AttributeOverride.Off;
                }

                return AttributeOverride.Inherit;
            }

            set
            {
                if (value != this.PixelPerfect)
                {
                    // Inherit only clears the override flag and leaves the stored pixelPerfect
                    // value alone.
                    if (value == AttributeOverride.Inherit)
                    {
                        this.Canvas.overridePixelPerfect = false;
                    }
                    else
                    {
                        this.Canvas.overridePixelPerfect = true;
                        this.Canvas.pixelPerfect = (value == AttributeOverride.On);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sorting is overridden.
        /// </summary>
        public bool OverrideSorting
        {
            get
            {
                return this.Canvas.overrideSorting;
            }

            set
            {
                if (value != this.OverrideSorting)
                {
                    this.Canvas.overrideSorting = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Sorting Layer name.
        /// </summary>
        public string SortingLayerName
        {
            get
            {
                return this.Canvas.sortingLayerName;
            }

            set
            {
                if (value != this.SortingLayerName)
                {
                    this.Canvas.sortingLayerName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the order in layer.
        /// </summary>
        public int OrderInLayer
        {
            get
            {
                return this.Canvas.sortingOrder;
            }

            set
            {
                if (value != this.OrderInLayer)
                {
                    this.Canvas.sortingOrder = value;
                }
            }
        }

        /// <summary>
        /// Gets the canvas.
        /// </summary>
        /// <value>The canvas.</value>
        protected Canvas Canvas
        {
            get
            {
                if (this.__canvas == null)
                {
                    this.__canvas = this.GetComponent<Canvas>();
                }

                return this.__canvas;
            }
        }

        /// <summary>
        /// Gets the canvas renderer.
        /// </summary>
        /// <value>The canvas renderer.</value>
        protected CanvasRenderer CanvasRenderer
        {
            get
            {
                if (this.__canvasRenderer == null)
                {
                    this.__canvasRenderer = this.GetComponent<CanvasRenderer>();
                }

                return this.__canvasRenderer;
            }
        }

        /// <summary>
        /// Triggered on object awake.
        /// </summary>
        private void Awake()
        {
            // Hides the required Canvas and CanvasRenderer in the inspector so they are configured
            // only through this component.
            this.Canvas.hideFlags = HideFlags.HideInInspector;
            this.CanvasRenderer.hideFlags = HideFlags.HideInInspector;

            // The serialized mesh and material reach the CanvasRenderer only through the property
            // setters, which skip an unchanged value, so they are handed over here.
            this.CanvasRenderer.SetMesh(this.mesh);
            this.CanvasRenderer.SetMaterial(this.material, null);
        }
    }
}
