/*
 * Factory contract for Spine attachments. Each method creates one attachment type for a skin and a
 * name, and only the region and mesh methods also take a path.
 */
namespace Spine {
	public interface AttachmentLoader {
		RegionAttachment NewRegionAttachment (Skin skin, string name, string path);

		MeshAttachment NewMeshAttachment (Skin skin, string name, string path);

		BoundingBoxAttachment NewBoundingBoxAttachment (Skin skin, string name);

		PathAttachment NewPathAttachment (Skin skin, string name);

		PointAttachment NewPointAttachment(Skin skin, string name);

		ClippingAttachment NewClippingAttachment (Skin skin, string name);
	}
}
