/*
 * Shared Spine enums and small interfaces for attachment, blend, texture and mixing options,
 * constraint ordering, texture loading and timelines. Where no value is set explicitly, an enum's
 * values follow declaration order from 0.
 */
namespace Spine {
	public enum AttachmentType {
		Region, Boundingbox, Mesh, Linkedmesh, Path, Point, Clipping
	}

	public enum BlendMode {
		Normal, Additive, Multiply, Screen
	}

	public enum Format {
		Alpha, Intensity, LuminanceAlpha, RGB565, RGBA4444, RGB888, RGBA8888
	}

	/// <summary>
	/// A constraint is an updatable that also exposes an integer Order.
	/// </summary>
	public interface IConstraint : IUpdatable {
		int Order { get; }
	}

	public interface IUpdatable {
		void Update ();
	}

	public enum MixDirection {
		In, Out
	}

	public enum MixPose {
		Setup, Current, CurrentLayered
	}

	public enum PositionMode {
		Fixed, Percent
	}

	public enum RotateMode {
		Tangent, Chain, ChainScale
	}

	public enum SpacingMode {
		Length, Fixed, Percent
	}

	public enum TextureFilter {
		Nearest, Linear, MipMap, MipMapNearestNearest, MipMapLinearNearest, MipMapNearestLinear, MipMapLinearLinear
	}

	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}

	public enum TextureWrap {
		MirroredRepeat, ClampToEdge, Repeat
	}

	public interface Timeline {
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha, MixPose pose, MixDirection direction);
		int PropertyId { get; }
	}

	/// <summary>
	/// Internal, so only this assembly sees it. Values run from Rotate 0 to TwoColor 14.
	/// </summary>
	internal enum TimelineType {
        Rotate, Translate, Scale, Shear, Attachment, Color, Deform, Event, DrawOrder,
		IkConstraint, TransformConstraint, PathConstraintPosition, PathConstraintSpacing, PathConstraintMix,
		TwoColor
	}

	/// <summary>
	/// The flag values overlap. OnlyTranslation is 7 (1|2|4), the union of NoRotationOrReflection 1
	/// and NoScaleOrReflection 6 (2|4). NoScale 2 is a subset of 6, and bit 4 has no member of its
	/// own.
	/// </summary>
	[System.Flags]
	public enum TransformMode {
		Normal = 0,
		OnlyTranslation = 7,
		NoRotationOrReflection = 1,
		NoScale = 2,
		NoScaleOrReflection = 6
	}
}
