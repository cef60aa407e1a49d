/*
 * Tests for the saved-data helpers, the random-number helpers, version data read from a Resources
 * file and the rating opener. Each test starts from the reset scene that SceneTest provides.
 * ScoreData is the serializable payload, and ScoreController is a saved-data controller whose
 * initial best score is 10. A best of 10 after loading therefore shows the defaults were used,
 * while 7 or 42 shows a file was read. The constructor points Application.persistentDataPath at a
 * freshly emptied temp folder, so no file survives from an earlier test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TORVEVIK.UnityToolkit.Tests
{
    [Serializable]
    public class ScoreData
    {
        public int best;
        public List<string> names = new List<string>();
    }

    public class ScoreController : SavedDataController<ScoreData>
    {
        protected override void FillInitialData(ScoreData initialData)
        {
            initialData.best = 10;
        }
    }

    public class DataTests : SceneTest
    {
        public DataTests()
        {
            // Deleting the folder recursively before each test means every LoadData starts with no
            // files, so a first controller must build its data from FillInitialData.
            string folder = Path.Combine(Path.GetTempPath(), "toolkit-tests");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Application.persistentDataPath = folder;
        }

        [Fact]
        public void PersistentDataIsSavedLoadedAndRemoved()
        {
            PersitantDataUtils.SaveData("score.json", new ScoreData { best = 42, names = { "ann" } });
            Assert.True(PersitantDataUtils.LoadData("score.json", out ScoreData loaded));
            Assert.Equal(42, loaded.best);
            Assert.Equal(new[] { "ann" }, loaded.names);

            PersitantDataUtils.RemoveData("score.json");
            Assert.False(PersitantDataUtils.LoadData("score.json", out loaded));
            Assert.Null(loaded);

            // After removal, LoadData is expected to return false and set the out value to null. A
            // file holding malformed JSON gives the same result plus a log line of type Exception,
            // matched through the "Exception: " prefix that OnLog puts before each message.
            File.WriteAllText(PersitantDataUtils.GetFullPersitantPath("bad.json"), "{ not json");
            Assert.False(PersitantDataUtils.LoadData("bad.json", out loaded));
            Assert.Null(loaded);
            Assert.True(Logged("Exception: "));
        }

        [Fact]
        public void SavedDataControllerMakesLoadsAndResetsItsData()
        {
            // With no scores.json present, the controller starts from FillInitialData and is
            // expected to write that data to disk. The listener is attached only after activation,
            // yet exactly one update is expected by the time the data has been read.
            var controller = Make<ScoreController>("Scores", c => Host.SetField(c, "dataPath", "scores.json"));
            int updates = 0;
            controller.onStoredPlayerDataUpdated.AddListener(() => updates++);
            Assert.Equal(10, controller.SavedData.best);
            Assert.True(PersitantDataUtils.LoadData("scores.json", out ScoreData saved));
            Assert.Equal(10, saved.best);
            Assert.Equal(1, updates);

            // A second controller on the same path reads the file written here, so its best is 7,
            // not the default 10. ResetData then restores 10 both in memory and on disk.
            PersitantDataUtils.SaveData("scores.json", new ScoreData { best = 7 });
            var reloaded = Make<ScoreController>("Scores", c => Host.SetField(c, "dataPath", "scores.json"));
            Assert.Equal(7, reloaded.SavedData.best);

            reloaded.ResetData();
            Assert.Equal(10, reloaded.SavedData.best);
            PersitantDataUtils.LoadData("scores.json", out saved);
            Assert.Equal(10, saved.best);
        }

        [Fact]
        public void RandomStateRestoresTheSameSequence()
        {
            // The state is saved after one draw, so the restored generator must replay the draws
            // that follow that point, not the first draws from seed 5.
            var random = new System.Random(5);
            random.Next();
            var state = random.Save();
            var expected = Enumerable.Range(0, 5).Select(i => random.Next()).ToList();
            var restored = state.Restore();
            Assert.Equal(expected, Enumerable.Range(0, 5).Select(i => restored.Next()));
        }

        [Fact]
        public void RandomDrawsStayWithinTheirBounds()
        {
            var random = new System.Random(1);
            // MinMax gets its bounds in reverse order (7, 3). Over 200 integer draws it is
            // expected to hit every value from 3 to 7 inclusive and nothing else, and equal bounds
            // return that bound.
            var ints = Enumerable.Range(0, 200).Select(i => random.MinMax(7, 3)).ToList();
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, ints.Distinct().OrderBy(i => i));
            Assert.Equal(4, random.MinMax(4, 4));
            var list = new List<string> { "a", "b", "c" };
            Assert.Equal(list, Enumerable.Range(0, 100).Select(i => random.ListElem(list)).Distinct().OrderBy(s => s));
            Assert.Equal(new[] { false, true }, Enumerable.Range(0, 100).Select(i => random.Bool()).Distinct().OrderBy(b => b));
            Assert.InRange(random.MinMax(2f, 5f), 2f, 5f);
        }

        [Fact]
        public void VersionDataComesFromResources()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            Directory.CreateDirectory(folder);
            // The expected code 2003045 equals 2 × 1,000,000 + 3 × 1,000 + 45 for major 2, minor 3
            // and build 45. The JSON has no field for the part after "main-", and the test expects
            // "unknown" there. The debug form joins the long name, cloud build number 6 and source
            // version with dashes.
            File.WriteAllText(Path.Combine(folder, "Version.json"), "{ \"VersionMajor\": 2, \"VersionMinor\": 3, \"VersionBuild\": 45, \"CloudBuildNumber\": 6, \"Branch\": \"main\" }");
            var version = VersionUtils.GetVersionData();
            Assert.Equal(2003045, version.GetVersionCode());
            Assert.Equal("2.3.45", version.GetVersionLongName());
            Assert.Equal("2.3", version.GetVersionName());
            Assert.Equal("main-unknown", version.GetSourceVersion());
            Assert.Equal("2.3.45-6-main-unknown", version.GetFullDebugVersion());

            // Once the file is gone, GetVersionData is expected to return null rather than throw.
            File.Delete(Path.Combine(folder, "Version.json"));
            Assert.Null(VersionUtils.GetVersionData());
        }

        [Fact]
        public void RatingOpensTheUrlOfTheRunningPlatform()
        {
            // SceneTest sets the platform to LinuxPlayer, so a conf listing only Android makes
            // OpenRating fail with an error until Application.platform is switched to Android.
            RatingManager.TryOpenRating();
            Assert.True(Logged("Error: TryOpenRating but there is not RatingManager instance"));

            var conf = ScriptableObject.CreateInstance<RatingConf>();
            conf.platformsConf.Add(new RatingPlatformConf { platform = RuntimePlatform.Android, ratingUrl = "market://details?id=game" });
            var rating = Make<RatingManager>("Rating", r => Host.SetField(r, "conf", conf));
            Assert.False(rating.OpenRating());
            Assert.True(Logged("Error: OpenRating called but no conf defined for current platform."));

            Application.platform = RuntimePlatform.Android;
            RatingManager.TryOpenRating();
            Assert.True(Logged("OpenURL market://details?id=game"));
            Assert.True(rating.OpenRating());
        }
    }
}
