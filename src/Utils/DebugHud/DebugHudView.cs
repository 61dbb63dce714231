/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Utils.DebugHud
{
	public class DebugHudView : MonoBehaviour
	{
	}
}
