/*
 * Data read from JSON for one mannequin render. Each field maps to the snake_case key in its
 * attribute and covers the skin, the animation, and the camera size, position and rotation.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Utils.PreviewGenerator
{
    /// <summary>
    /// Mannequin character definition for batch avatar preview render
    /// </summary>
    public class MannequinDefinition
    {
        [JsonProperty("id")]
        public string Id;
        
        [JsonProperty("skin_id")]
        public string Skin;
        
        [JsonProperty("animation")]
        public string Animation;
        
        [JsonProperty("camera_size")]
        public float CameraSize;
        
        [JsonProperty("camera_position")]
        public Vector3 CameraPosition;
        [JsonProperty("camera_rotation")]
        public Vector3 CameraRotation;
    }
}
