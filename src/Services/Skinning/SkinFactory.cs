/*
 * Builds a Spine skin at runtime by taking placement data from a template skin's attachments and
 * pairing it with Unity sprites. The template skeleton and its named skin are fixed at
 * construction. Each CreateSkin call walks the attachment-to-asset map, fetches the template
 * attachment by slot and placeholder name, finds the sprite for the mapped asset key, and adds a
 * new attachment under the same slot and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using Attachment = Spine.Attachment;
using Skin = Spine.Skin;
using SkeletonData = Spine.SkeletonData;

namespace Services.Skinning
{
    public class SkinFactory
    {
        private readonly SkeletonData _templateSkeleton;
        private readonly Skin _templateSkin;

        public SkinFactory(SkeletonData templateSkeleton, string templateSkinName)
        {
            _templateSkeleton = templateSkeleton;
            _templateSkin = _templateSkeleton.FindSkin(templateSkinName);
        }
        
        public Skin CreateSkin(
            IEnumerable<KeyValuePair<AttachmentKey, SkinAssetKey>> skinMap,
            IEnumerable<KeyValuePair<SkinAssetKey, Sprite>> sprites)
        {
            // Both inputs are copied into dictionaries, so a repeated attachment key or asset key
            // throws here before any skin is built.
            var skinMapDict = skinMap.ToDictionary(pair => pair.Key, pair => pair.Value);
            var spriteDict = sprites.ToDictionary(pair => pair.Key, pair => pair.Value);
            
            var skin = new Skin("skin");

            foreach (var skinAssetPair in skinMapDict)
            {
                //Copy into specific skin instance
                var slotIndex = _templateSkeleton.FindSlotIndex(skinAssetPair.Key.SlotName);
                var templateAttachment = _templateSkin.GetAttachment(slotIndex, skinAssetPair.Key.PlaceholderName);
                // The sprite is found by a linear search using Equals, and First throws if no
                // sprite matches this entry's asset key.
                var sprite = spriteDict.First(pair => Equals(pair.Key, skinAssetPair.Value)).Value;
                
                var newAttachment = CreateAttachment(
                    templateAttachment, sprite);

                skin.AddAttachment(slotIndex, skinAssetPair.Key.PlaceholderName, newAttachment);
            }

            return skin;
        }
        
        /// <summary>
        /// Only region and mesh templates are handled; any other attachment type, or a null
        /// template when the slot and name pair is absent from the template skin, ends in the
        /// exception below.
        /// </summary>
        private Attachment CreateAttachment(Attachment template, Sprite sprite)
        {
            if (template is RegionAttachment)
            {
                return CreateRegionAttachment((RegionAttachment) template, sprite);
            }
            else if (template is MeshAttachment)
            {
                return CreateMeshAttachment((MeshAttachment) template, sprite);
            }
            else
            {
                throw new Exception($"Unsupported attachment type of {template}");
            }
        }

        private RegionAttachment CreateRegionAttachment(RegionAttachment template, Sprite sprite)
        {
            // Each attachment gets its own material, named after the sprite and showing its
            // texture.
            var material = new Material(Shader.Find("Sprites/Default"))
            {
                name = sprite.name,
                mainTexture = sprite.texture
            };

            var newRegionAttachment = sprite.ToRegionAttachment(material, 0f);
            
            //setup sprite size
            newRegionAttachment.SetUVs(0, 1, 1, 0, false);
            
            //copy template data
            newRegionAttachment.X = template.X;
            newRegionAttachment.Y = template.Y;
            newRegionAttachment.Rotation = template.Rotation;
            // Offsets are recomputed after X, Y and Rotation are copied; without this call the
            // vertices would keep the placement ToRegionAttachment gave rather than the
            // template's.
            newRegionAttachment.UpdateOffset();
            
            return newRegionAttachment;
        }

        /// <summary>
        /// The linked clone keeps the template mesh's geometry, so only the texture region and its
        /// UVs are replaced here.
        /// </summary>
        private MeshAttachment CreateMeshAttachment(MeshAttachment template, Sprite sprite)
        {
            //copy template data
            var newMeshAttachment = template.GetLinkedClone(true);

            var material = new Material(Shader.Find("Sprites/Default"))
            {
                name = sprite.name,
                mainTexture = sprite.texture
            };

            //setup sprite size
            newMeshAttachment.RendererObject = sprite.ToAtlasRegion(material);
            newMeshAttachment.RegionU = 0;
            newMeshAttachment.RegionV = 1;
            newMeshAttachment.RegionU2 = 1;
            newMeshAttachment.RegionV2 = 0;
            newMeshAttachment.RegionRotate = false;
            // UpdateUVs has to follow the region fields set above, because it derives the mesh UVs
            // from them; U 0 to 1 and V 1 to 0 span the whole sprite texture with no rotation.
            newMeshAttachment.UpdateUVs();

            return newMeshAttachment;
        }
    }
}
