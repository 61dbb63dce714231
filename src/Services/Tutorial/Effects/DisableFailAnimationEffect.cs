/*
 * A tutorial effect that turns off the fail animation for the player's or the bot's dancer, as
 * picked by "character_type". On destroy it turns the animation back on for the same component.
 */
using System;
using System.Collections.Generic;
using DanceBattle.Animations;
using DanceBattle.Components;
using DanceBattle.Dancers;
using Newtonsoft.Json;
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Tutorial.Effects
{
	public class DisableFailAnimationEffect : AEffect
	{
		public enum CharacterType
		{
			Player,
			Bot
		}
		
		[JsonProperty("character_type")]
		private CharacterType _danceCharacterType;
		
		[Inject]
		private PlayerDancer _playerDancer;
		
		[Inject]
		private BotDancer _botDancer;

		private CharacterAnimationComponent _characterAnimationComponent;

		protected override void OnEffect()
		{
			_characterAnimationComponent = GetView();
			_characterAnimationComponent.FailAnimationEnabled = false;
		}

		/// <summary>
		/// Searches every CharacterAnimationComponent found and returns the first one whose
		/// animation provider belongs to the configured dancer.
		/// </summary>
		private CharacterAnimationComponent GetView()
		{
			List<CharacterAnimationComponent> find =
				GameObjectExtension.FindObjectsOfTypeAll<CharacterAnimationComponent>();
			foreach (CharacterAnimationComponent view in find)
			{
				if(_danceCharacterType == CharacterType.Bot && _botDancer.IsItMyComponent(view.AnimationProvider))
				{
					return view;
				}

				if(_danceCharacterType == CharacterType.Player && _playerDancer.IsItMyComponent(view.AnimationProvider))
				{
					return view;
				}
			}
			
			// Reached when no component matches, so OnEffect fails before anything is changed.
			throw new Exception();
		}

		protected override void OnDestroy()
		{
			// Uses the component stored by OnEffect, so it needs OnEffect to have run.
			_characterAnimationComponent.FailAnimationEnabled = true;
		}
	}
}
