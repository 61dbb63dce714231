/*
 * Renders one floor tile as a single quad mesh whose four corners come from the view model's
 * projected vertices. Init stores the view model, builds the mesh and subscribes to the view
 * model's material, so a material that arrives later is still applied. OnDestroy unsubscribes and
 * lets the view model release its sprite.
 */
using UnityEngine;

namespace Map
{
    public class FloorView : MonoBehaviour
    {
        private FloorViewModel _floorViewModel;
        private MeshFilter _meshFilter;
        private MeshRenderer _meshRenderer;

        public int Id => _floorViewModel.Id;

        private void Awake()
        {
           // Awake adds the renderer components, so Init has to run after Awake for Draw to find
           // them.
           _meshFilter = gameObject.AddComponent<MeshFilter>();
           _meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        public void Init(FloorViewModel floorViewModel)
        {
            _floorViewModel = floorViewModel;
            gameObject.name = $"Floor {_floorViewModel.Id}({_floorViewModel.DefId})";
            
            Draw();

            _floorViewModel.Material.Changed += MaterialOnChanged;
        }

        private void MaterialOnChanged(Material material)
        {
            _meshRenderer.sortingLayerName = "Floor";
            _meshRenderer.material = material;
        }

        private void Draw()
        {
            _meshRenderer.sortingLayerName = "Floor";
            transform.position = Vector3.zero;
            
            // Triangles 0-1-2 and 0-2-3 split the quad along a diagonal and need the vertices in
            // FloorViewModel's corner order. The UVs reach half the size in cells, so a 4x2 tile
            // spans 2 by 1 texture units and the texture repeats when it wraps.
            Mesh mesh = new Mesh
            {
                vertices = _floorViewModel.Verticles,
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
                uv = new Vector2[]
                {
                    new Vector2(0, 0),
                    new Vector2(_floorViewModel.FloorObjectData.Width / 2f, 0),
                    new Vector2(_floorViewModel.FloorObjectData.Width / 2f, _floorViewModel.FloorObjectData.Height / 2f),
                    new Vector2(0, _floorViewModel.FloorObjectData.Height / 2f)
                }
            };
            
            mesh.RecalculateNormals();
            _meshFilter.mesh = mesh;
            // The material may not be set yet at this point; MaterialOnChanged applies it once the
            // view model publishes one.
            _meshRenderer.material = _floorViewModel.Material.Value;
        }

        private void OnDestroy()
        {
            _floorViewModel.Material.Changed -= MaterialOnChanged;
            _floorViewModel.OnDestroy();
        }
    }
}
