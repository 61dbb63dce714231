/*
 * Exposes whether a free gift is off cooldown as an observable bool. A coroutine polls the
 * cooldown service once per second for the given id and runs on the supplied MonoBehaviour.
 * Destroy stops that coroutine.
 */
using System;
using System.Collections;
using Services;
using Utils;
using UnityEngine;
using Services.Localization;

namespace Assets.Scripts.Ui.CharacterMenu.Strategy
{
	public class ActiveStrategy : AValueStrategy<bool>
	{
		private readonly MonoBehaviour _defMonoBehaviour;
		private readonly string _id;
		private readonly FreeGiftsCooldownService _cooldowns;

		/// <summary>
		/// The iterator is kept so Destroy can stop this same running coroutine.
		/// </summary>
		private readonly IEnumerator _routine;

		public ActiveStrategy(MonoBehaviour defMonoBehaviour, string id, FreeGiftsCooldownService cooldowns)
		{
			_defMonoBehaviour = defMonoBehaviour;
			_id = id;
			_cooldowns = cooldowns;

			Value = new ObservedValue<bool>(_cooldowns.GetCooldown(_id) != TimeSpan.Zero);

			_routine = UpdateActive();
			// StartCoroutine runs the iterator up to its first yield at once, so Value is
			// recomputed before the constructor returns.
			_defMonoBehaviour.StartCoroutine(_routine);
		}

		public override void Destroy()
		{
			_defMonoBehaviour.StopCoroutine(_routine);
		}

		private IEnumerator UpdateActive()
		{
			while (true)
			{
				// True only when no cooldown remains for this id.
				Value.Value = _cooldowns.GetCooldown(_id) == TimeSpan.Zero;
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
