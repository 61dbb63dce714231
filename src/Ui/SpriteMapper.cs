/*
 * Serializable pair that links a value of type T to a sprite for Unity inspectors.
 */
using System;
using UnityEngine;

namespace Ui
{
	[Serializable]
	public class SpriteMapper<T>
	{
		public T Type;
		public Sprite Sprite;
	}
}
