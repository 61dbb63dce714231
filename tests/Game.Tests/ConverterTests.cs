/*
 * Checks the game's Newtonsoft JSON converters on three kinds of data. The first is locker lists
 * in the shipped locations config, which become typed locker subclasses. The second is quest
 * timestamps, durations and hex colours, which must read back as the values written. The third is
 * tutorial steps, whose "type" key picks the subclass of each effect and expectation. Each test
 * deserializes its input and inspects the resulting objects, reaching private fields by reflection
 * where needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Services.Location;
using Services.Location.Lockers;
using Services.Quests;
using Services.Tutorial;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void ShippedLocationLockersDeserializeIntoTheirKinds()
        {
            // Reads the config shipped in Resources, so the test checks the real data rather than
            // a copy.
            var text = Resources.Load<TextAsset>("Configs/locationsParameters.json").text;
            var locations = JsonConvert.DeserializeObject<List<LocationMetaData>>(text);

            // Single throws unless exactly one location has each type; home must carry no lockers,
            // and the other three exactly one each.
            Assert.Empty(locations.Single(l => l.Type == "home").Lockers);
            Assert.IsType<LevelLocker>(locations.Single(l => l.Type == "club").Lockers.Single());
            Assert.Equal("first_steps", Assert.IsType<QuestLocker>(locations.Single(l => l.Type == "shop").Lockers.Single()).QuestId);
            Assert.IsType<ComingSoonLocker>(locations.Single(l => l.Type == "vip").Lockers.Single());
        }

        [Fact]
        public void DatesDurationsAndColoursReadBackAsWritten()
        {
            var quest = JsonConvert.DeserializeObject<QuestData>("{\"started_ts\":1700000000,\"def\":{\"duration\":90}}");
            // started_ts is read as seconds since the Unix epoch; ToUniversalTime brings a local
            // result back to UTC before the comparison.
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), quest.StartTime.ToUniversalTime());
            // A bare number for duration is read as seconds, so 90 gives a 90-second TimeSpan.
            Assert.Equal(TimeSpan.FromSeconds(90), quest.Def.Duration);

            var noDuration = JsonConvert.DeserializeObject<QuestData>("{\"def\":{\"duration\":null}}");
            // A JSON null duration stays null rather than becoming zero.
            Assert.Null(noDuration.Def.Duration);

            var pattern = JsonConvert.DeserializeObject<PatternDefinition>("{\"pattern_id\":\"red\",\"colors\":{\"primary\":\"FF0000\",\"secondary\":\"00FF0080\"}}");
            // Six hex digits carry no alpha, so FF0000 gives opaque red with alpha 1.
            Assert.Equal(new Color(1, 0, 0, 1), pattern.Colors.PrimaryColor);
            Assert.Equal(0f, pattern.Colors.SecondaryColor.r);
            // With eight digits the last pair is alpha: 0x80 = 128, so alpha is 128/255 ≈ 0.502,
            // compared to 3 decimals because it is a float.
            Assert.Equal(128 / 255f, pattern.Colors.SecondaryColor.a, 3);
        }

        [Fact]
        public void TutorialStepsOfSeveralKindsBecomeTheirSubclasses()
        {
            const string json = "[{\"id\":\"intro\",\"requirements\":[],\"conditions\":[],\"steps\":[{\"id\":\"walk\",\"num_id\":1," +
                "\"effects\":[{\"type\":\"StayAtLocationEffect\",\"location_type\":\"home\"}]," +
                "\"expectations\":[{\"type\":\"LocationLoadedExpectation\",\"location_type\":\"club\"},{\"type\":\"GestureExpectation\",\"gesture_id\":\"tap\"}]}]}]";
            // Single throws unless the array holds exactly one checkpoint.
            var checkpoint = JsonConvert.DeserializeObject<List<Checkpoint>>(json).Single();

            var step = checkpoint.Steps.Single();
            // The step keeps its effects and expectations in private fields, read here through
            // Field.
            var effects = (IEnumerable<AEffect>)Field(step, "_effects");
            var expectations = ((IEnumerable<AExpectation>)Field(step, "_expectations")).ToList();
            Assert.IsType<StayAtLocationEffect>(effects.Single());
            // Order is kept: the first expectation listed is the one for the club location.
            Assert.Equal("club", Assert.IsType<LocationLoadedExpectation>(expectations[0]).LocationType);
            Assert.IsType<GestureExpectation>(expectations[1]);
        }

        /// <summary>
        /// GetField gives null for a missing or renamed field, so GetValue then throws
        /// NullReferenceException and fails the test.
        /// </summary>
        private static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
}
