/*
 * Bundles a vertex count and the vertex, UV and color arrays with their MeshGenerator for
 * MeshGeneratorDelegate. The struct is copied when passed, but its arrays stay shared.
 */
using UnityEngine;
namespace Spine.Unity {
	public struct MeshGeneratorBuffers {
		public int vertexCount;
		public Vector3[] vertexBuffer;
		public Vector2[] uvBuffer;
		public Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}
	public delegate void MeshGeneratorDelegate (MeshGeneratorBuffers buffers);
}
