/*
 * Recolours and plays two particle systems for each successful hit that the injected dance machine
 * reports. The hit's difficulty, as its ToString text, is the id. Each system looks up that id in
 * its own serialized list, and the first matching gradient becomes its colour-over-lifetime before
 * Play. If a system has no matching id, it logs an error and is not played, and the other system
 * is unaffected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.DanceMachine;
using UnityEngine;
using Zenject;

namespace Ui.VFX
{
	public class VFXPlayer : MonoBehaviour
	{
		[Inject]
		private IDanceMachine _danceMachine;

		[SerializeField]
		private ParticleSystem _explosionParticleSystem;
		[SerializeField]
		private ParticleSystem _pulsationParticleSystem;
		[SerializeField] 
		private List<IdGradient> _explosionParticleSystemIdsGradients = new List<IdGradient>();
		[SerializeField] 
		private List<IdGradient> _pulsationParticleSystemIdsGradients = new List<IdGradient>();

		/// <summary>
		/// Zenject calls this after field injection, so _danceMachine is already set when the
		/// handler subscribes.
		/// </summary>
		[Inject]
		private void OnPostInject()
		{
			_danceMachine.PointHitEvent += DanceMachineOnPointHitEvent;
		}

		private void OnDestroy()
		{
			_danceMachine.PointHitEvent -= DanceMachineOnPointHitEvent;
		}

		private void DanceMachineOnPointHitEvent(PointHitData pointHitData)
		{
			if (pointHitData.DanceActionPointModel.Success) {
				PlayVFX(pointHitData.DanceActionPointModel.DanceBattleActionDefinition.Difficulty.ToString());
			}
		}

		private void PlayVFX(String id)
		{
			AssignGradientToParticleSystemById(id, _explosionParticleSystemIdsGradients, _explosionParticleSystem);
			AssignGradientToParticleSystemById(id, _pulsationParticleSystemIdsGradients, _pulsationParticleSystem);
		}

		private void AssignGradientToParticleSystemById(String id, List<IdGradient> explosionParticleSystemIdsGradients, ParticleSystem explosionParticleSystem)
		{
			// Ids are compared as exact, case-sensitive strings, so list entries must spell the
			// difficulty exactly as its ToString does.
			var gradient = explosionParticleSystemIdsGradients.FirstOrDefault(x => x.Id == id);
			
			if (gradient == null) {
				Debug.LogError("[VFXPlayer] Gradient do not specified for given id: " + id);
				return;
			}
			
			// Particle modules are structs whose setters write through to the system, so assigning
			// to this local copy takes effect.
			var col = explosionParticleSystem.colorOverLifetime;
            			
			col.enabled = true;
			col.color = gradient.Gradient;
			explosionParticleSystem.Play();
		}

		[Serializable]
		public class IdGradient
		{
			public String Id;
			public Gradient Gradient;
		}
	}
}
