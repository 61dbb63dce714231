using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>The engine stand-in's frame loop, as the game's own behaviours use it.</summary>
    public class EngineTests
    {
        public EngineTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.25f;
        }

        [Fact]
        public void LifecycleRunsInUnityOrderAndCoroutineWaitsItsTime()
        {
            var go = new GameObject("Relay");
            go.SetActive(false);
            var relay = go.AddComponent<DefaultMonoBehaviour>();
            var calls = new List<string>();
            relay.OnAwake += () => calls.Add("Awake");
            relay.OnStart += () => calls.Add("Start");
            relay.OnUpdate += () => calls.Add("Update");
            relay.OnLateUpdate += () => calls.Add("LateUpdate");

            go.SetActive(true);
            Assert.Equal(new[] { "Awake" }, calls);
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "Awake", "Start", "Update", "LateUpdate", "Update", "LateUpdate" }, calls);

            var ran = false;
            relay.StartExecuteAfterTime(1f, () => ran = true);
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            Assert.False(ran);
            EngineLoop.RunFrame();
            Assert.True(ran);
        }

        [Fact]
        public void DeactivatingStopsCoroutinesAndUpdates()
        {
            var relay = new GameObject("Relay").AddComponent<DefaultMonoBehaviour>();
            var updates = 0;
            var ran = false;
            relay.OnUpdate += () => updates++;
            relay.StartExecuteAfterTime(0.25f, () => ran = true);
            relay.gameObject.SetActive(false);
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            Assert.False(ran);
            Assert.Equal(0, updates);
        }

        [Fact]
        public void ClearedChildrenLeaveAtOnceAndAreDestroyedAtTheEndOfTheFrame()
        {
            var canvas = new GameObject("Canvas");
            var child = new GameObject("Item");
            child.transform.SetParent(canvas.transform);
            Assert.Same(child, GameObject.Find("Canvas/Item"));

            canvas.transform.ClearChildren();
            Assert.Equal(0, canvas.transform.childCount);
            Assert.Null(GameObject.Find("Canvas/Item"));
            Assert.False(child == null);

            EngineLoop.RunFrame();
            Assert.True(child == null);
            Assert.Null(GameObject.Find("Item"));
        }

        [Fact]
        public void ObjectsKeptAcrossLoadsSurviveASingleSceneLoad()
        {
            SceneManager.RegisterBuilder("Next", scene => new GameObject("InNext"));
            var kept = new GameObject("Kept");
            Object.DontDestroyOnLoad(kept);
            var dropped = new GameObject("Dropped");

            SceneManager.LoadScene("Next");
            Assert.NotNull(GameObject.Find("Dropped"));
            EngineLoop.RunFrame();

            Assert.True(dropped == null);
            Assert.NotNull(GameObject.Find("Kept"));
            Assert.NotNull(GameObject.Find("InNext"));
            Assert.Equal("Next", SceneManager.GetActiveScene().name);
        }
    }
}
