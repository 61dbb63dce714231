/*
 * Base for tutorial conditions that expose their state as an observable flag and follow Zenject's
 * initialize and dispose lifecycle.
 */
using System;
using Utils;
using Zenject;

namespace Services.Tutorial
{
	public abstract class ATutorialCondition : IDisposable, IInitializable
	{
		/// <summary>
		/// Subclasses create this in Initialize, so it stays null until Initialize has run.
		/// </summary>
		public ObservedValue<bool> Available { get; protected set; }
		public abstract void Dispose();
		public abstract void Initialize();
	}
}
