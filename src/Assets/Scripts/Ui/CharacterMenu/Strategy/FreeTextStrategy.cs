/*
 * Produces the label for a free gift button. It shows the localized free text when the cooldown
 * for the id is zero and otherwise shows the remaining cooldown as a short timer. A coroutine
 * started in the constructor on the supplied MonoBehaviour refreshes the text once per second, and
 * Destroy stops it.
 */
using System;
using System.Collections;
using Services;
using Utils;
using UnityEngine;
using Services.Localization;

namespace Assets.Scripts.Ui.CharacterMenu.Strategy
{
	public class FreeTextStrategy : AValueStrategy<string>
	{
		private readonly MonoBehaviour _defMonoBehaviour;
		private readonly string _id;
		private readonly FreeGiftsCooldownService _cooldowns;
		private readonly ILocalizationService _localization;

		private readonly Coroutine _freeTextUpdatingProcess;

		public FreeTextStrategy(MonoBehaviour defMonoBehaviour, string id, FreeGiftsCooldownService cooldowns, ILocalizationService localization)
		{
			_defMonoBehaviour = defMonoBehaviour;
			_id = id;
			_cooldowns = cooldowns;
			_localization = localization;

			// Starts empty, but the coroutine's first step runs synchronously inside
			// StartCoroutine and fills the text before the constructor returns.
			Value = new ObservedValue<string>();

			if (_freeTextUpdatingProcess != null) _defMonoBehaviour.StopCoroutine(_freeTextUpdatingProcess);

			_freeTextUpdatingProcess = _defMonoBehaviour.StartCoroutine(PriceTextUpdatingProcess());
		}

		private IEnumerator PriceTextUpdatingProcess()
		{
			while (true)
			{
				if (_cooldowns.GetCooldown(_id) == TimeSpan.Zero)
				{
					Value.Value = _localization.Translate("interactions_othercharacter_button_cost_free");
				}
				else
				{
					Value.Value = _cooldowns.GetCooldown(_id).ToStringWithTranslationAsShortTimer(_localization);
				}

				// Polling interval, so a countdown label changes in one-second steps.
				yield return new WaitForSeconds(1f);
			}
		}

		public override void Destroy()
		{
			_defMonoBehaviour.StopCoroutine(_freeTextUpdatingProcess);
		}
	}
}
