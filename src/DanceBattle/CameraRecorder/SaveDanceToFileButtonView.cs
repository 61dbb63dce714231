using System.Collections.Generic;
using System.IO;
using DanceBattle.Dancers;
using DanceBattle.Test;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DanceBattle.CameraRecorder
{
    /// <summary>
    /// A developer button: writes the player's recorded dance, in the dance test's config format,
    /// to a file under the persistent data path, so it can be replayed by the dance test.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class SaveDanceToFileButtonView : MonoBehaviour
    {
        [Inject] private PlayerDancer _playerDancer;

        public string LastSavedPath { get; private set; }

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(Save);
        }

        public void Save()
        {
            var config = new DanceTestConfig
            {
                TimeLine = new List<DanceBattle.Networking.RoundData.SampleData>(),
                Input = _playerDancer.Input,
                ComplexityMulti = 1f
            };
            LastSavedPath = Path.Combine(Application.persistentDataPath, "dance_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".json");
            File.WriteAllText(LastSavedPath, JsonConvert.SerializeObject(config));
            Debug.Log("Dance saved to " + LastSavedPath);
        }
    }
}
