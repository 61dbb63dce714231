/*
 * Starts the game in its LocationEditor scene on a fresh temporary data folder, and waits for the
 * bundle manifest to load. It then loads a 12×12 club holding one table and adds a sofa. Next it
 * removes the table by its id and saves. The check is that the saved layout holds only the sofa,
 * that the respawn point is carried over, and that no exception was logged along the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Map.Objects.Static.Definitions;
using Newtonsoft.Json;
using Player;
using Services.Network.Responses;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocationEditorTests
    {
        [Fact]
        public void TheEditorPlacesAndRemovesObjectsAndSavesWhatIsLeft()
        {
            GameServer.Ensure();
            EngineLoop.Reset();
            EngineLoop.FixedStep = null;
            var exceptions = new List<string>();
            // Only exceptions are collected; the final Assert.Empty fails the test on any that
            // Unity logged, even ones the engine swallowed.
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message + stack); };
            // A new GUID folder keeps saved data from other runs out of this one.
            Program.Start(Path.Combine(Path.GetTempPath(), "game-editor-" + Guid.NewGuid().ToString("N")), "LocationEditor");
            var editor = GameObject.Find("LocationEditorController").GetComponent<LocationEditorController>();
            // The editor's private bundle service is read by reflection, to watch its loading.
            var bundles = (Services.Bundle.BundleService)typeof(LocationEditorController)
                .GetField("_bundleService", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(editor);
            // A non-null private _revision is taken as the sign that the manifest has loaded.
            Assert.True(EngineLoop.RunUntil(() => typeof(Services.Bundle.BundleService)
                .GetField("_revision", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(bundles) != null, 10), "the bundle manifest did not load");

            // Three definitions keyed by Id, where a duplicate id would make ToDictionary throw;
            // respawn_point borrows the table's bundle.
            var definitions = JsonConvert.DeserializeObject<List<StaticObjectDefinition>>(
                "[{\"item_id\":\"sofa\",\"obstacle_type\":\"map_object\",\"grid_size_x\":2,\"grid_size_y\":1,\"composite_bundle\":\"objects/sofa\",\"patterns\":[{\"pattern_id\":\"default\"}]}," +
                "{\"item_id\":\"table\",\"obstacle_type\":\"map_object\",\"grid_size_x\":1,\"grid_size_y\":1,\"composite_bundle\":\"objects/table\",\"patterns\":[{\"pattern_id\":\"default\"}]}," +
                "{\"item_id\":\"respawn_point\",\"obstacle_type\":\"map_object\",\"grid_size_x\":1,\"grid_size_y\":1,\"composite_bundle\":\"objects/table\",\"patterns\":[{\"pattern_id\":\"default\"}]}]")
                .ToDictionary(definition => definition.Id);
            var club = new LocationEditorController.LocationDefinition
            {
                grid_size_x = 12, grid_size_y = 12, respawn = new VisitLocationResponse.Point { x = 6, y = 6 }, floors = new Map.FloorObjectData[0],
                objects = new[] { new VisitLocationResponse.MapObjectState { id = 1, item_id = "table", pattern_id = "default", x = "2", y = "2" } },
            };
            editor.LoadObjects(club, definitions);

            // The sofa is placed from its definition with the default pattern.
            editor.ObtainObject(definitions["sofa"], "default");
            editor.RemoveObject(1);
            var saved = editor.SaveObjects();

            Assert.Empty(exceptions);
            // Assert.Single proves the table is gone, and the item id proves the sofa remains.
            Assert.Equal("sofa", Assert.Single(saved.objects).item_id);
            // The respawn x of 6 set in the definition comes back unchanged in the save.
            Assert.Equal(6, saved.respawn.x);
        }
    }
}
