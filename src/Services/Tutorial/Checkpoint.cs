/*
 * One tutorial checkpoint read from JSON: a list of steps run in order, requirements, and
 * conditions that decide whether it can start. Zenject injection comes first, and OnPostInject
 * injects the steps and requirements. Initialize then injects and initializes the conditions and
 * builds Applicable. Start runs the current step, and each finished step starts the next until the
 * last one sets IsCompleted and raises Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Utils;
using Utils.Serialization;
using Zenject;

namespace Services.Tutorial
{
	public class Checkpoint : IInitializable
	{
		[JsonProperty("id")] public string Id { get; private set; }

		public bool IsCompleted { get; private set; }

		public IEnumerable<Step> Steps
		{
			get { return _steps; }
		}

		public event Action Completed = () => { };

		[JsonProperty("requirements")]
		[JsonConverter(typeof(PolymorphicListConverter<ARequirement>))]
		private List<ARequirement> _requirements;

		[JsonProperty("conditions")]
		[JsonConverter(typeof(PolymorphicListConverter<ATutorialCondition>))]
		private List<ATutorialCondition> _conditions = new List<ATutorialCondition>();

		[JsonProperty("steps")] private List<Step> _steps;

		public int StepsCount
		{
			get { return _steps.Count; }
		}

		/// <summary>
		/// Null until Initialize runs. It is true only while every condition's Available is true.
		/// </summary>
		public ObservedValue<bool> Applicable;

		private int _currentIndex;

		[Inject] private DiContainer _diContainer;

		/// <summary>
		/// Numbers the steps one after another. For example, first = 3 with three steps gives
		/// indexes 3, 4 and 5, each with the same total.
		/// </summary>
		public void SetIndexes(int first, int total)
		{
			int index = first;
			foreach (Step step in _steps)
				step.SetIndex(index++, total);
		}

		public void SetType(string type)
		{
			foreach (Step step in _steps)
				step.SetType(type);
		}

		public void SatisfyRequirements()
		{
			_requirements.ForEach(it => it.Satisfy());
		}

		public void Initialize()
		{
			_conditions.ForEach(it => _diContainer.Inject(it));
			_conditions.ForEach(it => it.Initialize());

			// The value starts true, and any condition that is not yet available makes it false.
			// Each condition is also subscribed so later changes recompute Applicable.
			bool start = true;
			foreach (ATutorialCondition condition in _conditions)
			{
				condition.Available.Changed += ApplicableOnChanged;
				if (!condition.Available.Value)
				{
					start = false;
				}
			}

			Applicable = new ObservedValue<bool>(start);
		}
		
		/// <summary>
		/// The steps list must not be empty, since this reads the step at the current index, which
		/// starts at 0.
		/// </summary>
		public void Start()
		{
			StartStep(_steps[_currentIndex]);
		}
		
		public void StartStep(Step step)
		{
			Debug.LogFormat("<color=\"green\">Starting step:{0}</color>", step.Id);
			step.Completed += StepOnCompleted;
			step.Start();
		}

		private void StepOnCompleted()
		{
			Debug.LogFormat("Checkpont {0} completed", Id);
			_steps[_currentIndex].Completed -= StepOnCompleted;
			// With three steps, finishing index 0 or 1 moves to the next step, and finishing index
			// 2 marks the checkpoint complete.
			if (_currentIndex >= _steps.Count - 1)
			{
				Debug.LogFormat("Checkpont {0} completed", Id);
				IsCompleted = true;
				Completed();
			}
			else
			{
				_currentIndex++;
				StartStep(_steps[_currentIndex]);
			}
		}

		[Inject]
		private void OnPostInject()
		{
			_steps.ForEach(it => _diContainer.Inject(it));
			_requirements.ForEach(it => _diContainer.Inject(it));
		}

		/// <summary>
		/// The passed value is ignored. Every condition is checked again, so a single condition
		/// turning true does not make the checkpoint applicable while another one is false.
		/// </summary>
		private void ApplicableOnChanged(bool obj)
		{
			Applicable.Value = _conditions.All(it => it.Available.Value);
		}

		/// <summary>
		/// Only the step at the current index is unsubscribed and disposed, along with all the
		/// conditions.
		/// </summary>
		public void Dispose()
		{
			_steps[_currentIndex].Completed -= StepOnCompleted;
			_steps[_currentIndex].Dispose();
			_conditions.ForEach(it => it.Dispose());
		}
	}
}
