/*
 * Runs one tutorial step. Start applies the effects, initializes the expectations and then waits;
 * the first expectation to raise Completed completes the step. Completion disposes every
 * expectation and effect, logs to analytics with the data from SetIndex and SetType, and raises
 * the step's Completed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Utils.Serialization;
using Zenject;

namespace Services.Tutorial
{
    /// <summary>
    /// Basic unit of flow
    /// </summary>
    public class Step
    {
        /// <summary>
        /// Step identifier
        /// </summary>
        [JsonProperty("id")] public string Id { get; private set; }

        [JsonProperty("effects"), JsonConverter(typeof(PolymorphicListConverter<AEffect>))] private List<AEffect> _effects;

        [JsonProperty("expectations"), JsonConverter(typeof(PolymorphicListConverter<AExpectation>))] private List<AExpectation> _expectations;

        [Inject] DiContainer _diContainer;

        [JsonProperty("num_id")]
        private int _stepNum;
        private int _totalSteps;
        /// <summary>
        /// Position and total passed to SetIndex, logged on start and on completion.
        /// </summary>
        private int _index;

        private string _type;

        [Inject] private GrafanaService _grafanaService;

        /// <summary>
        /// Event occuring when expected conditions are satisfied
        /// </summary>
        public event Action Completed = () => { };

        public void SetIndex(int index, int totalSteps)
        {
            _index = index;
            _totalSteps = totalSteps;
        }

        public void SetType(string type)
        {
            _type = type;
        }

        /// <summary>
        /// Entry point for initialization
        /// </summary>
        public void Start()
        {
            Debug.LogFormat("StaredStep {0}", Id);
            
            _effects.ForEach(it => it.Apply());
            foreach (var expectation in _expectations)
            {
                expectation.Init();
                // The subscription comes after Init, so a Completed raised during Init itself is
                // not seen by the step.
                expectation.Completed+= Complete;
            }
            
            _grafanaService.LogTutorStepStart(Id, _index, _totalSteps, _type, _stepNum);
        }

        /// <summary>
        /// Entry point for step completion
        /// </summary>
        public void Complete()
        {
            // Dispose runs first, so the other expectations stop listening before listeners of the
            // step's Completed react.
            Dispose();
            
            _grafanaService.LogTutorStepComplete(Id, _index, _totalSteps, _type, _stepNum);

            Completed();
        }

        /// <summary>
        /// Entry point for cleanup
        /// </summary>
        public void Dispose()
        {
            Debug.LogFormat("Step {0} completed", Id);
            
            // Handlers are removed before Destroy, so a later Completed from any expectation
            // cannot complete the step a second time.
            foreach (var expectation in _expectations)
            {
                expectation.Completed -= Complete;
                expectation.Destroy();
            }

            _effects.ForEach(it => it.Destroy());
        }

        [Inject]
        private void OnPostInject()
        {
            // Both lists must already be filled from JSON; each item gets its own [Inject] members
            // from the container.
            _effects.ForEach(_diContainer.Inject);
            _expectations.ForEach(_diContainer.Inject);
        }
    }
}
