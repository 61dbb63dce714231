/*
 * Components that expose a Skeleton and three bone-update events typed with UpdateBonesDelegate,
 * which takes an ISkeletonAnimation.
 */
namespace Spine.Unity {
	public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);

	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;

		event UpdateBonesDelegate UpdateWorld;

		event UpdateBonesDelegate UpdateComplete;

		void LateUpdate ();

		Skeleton Skeleton { get; }
	}
}
