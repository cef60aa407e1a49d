/*
 * Tests for the object pool: preloading parked copies, handing them out, taking them back, falling
 * back to plain copies, releasing children in bulk and tearing the manager down. Each prefab is an
 * inactive Bullet with a child CountingListener, so the reset and release counts on a copy show
 * how often the pool notified it. Copies are named from the prefab plus a running index, which
 * lets the tests tell preloaded copies from ones made on demand.
 */
using System.Collections.Generic;
using System.Linq;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;
using Xunit;

namespace TORVEVIK.UnityToolkit.Tests
{
    /// <summary>
    /// Counts pool notifications on a copy. Because it sits on a child object, the counts also show
    /// that listeners below the root are reached.
    /// </summary>
    public class CountingListener : MonoBehaviour, PooledObjectListener
    {
        public int resets;
        public int releases;

        public void OnReset()
        {
            resets++;
        }

        public void OnRelease()
        {
            releases++;
        }
    }

    public class PoolingTests : SceneTest
    {
        private readonly GameObject prefab;
        private readonly Transform container;

        public PoolingTests()
        {
            prefab = new GameObject("Bullet", typeof(PooledObject));
            container = new GameObject("Container").transform;
            // The prefab is kept inactive, so copies made from it start inactive until the pool
            // hands them out.
            prefab.SetActive(false);
            new GameObject("Child", typeof(CountingListener)).transform.SetParent(prefab.transform);
        }

        [Fact]
        public void PoolHandsOutParkedCopiesAndTakesThemBack()
        {
            // Preloading two copies is expected to name them Bullet_0 and Bullet_1, leave them
            // inactive and unused, and give each one release notification from being parked.
            MakePools(container, prefab.GetComponent<PooledObject>(), 2);
            var parked = container.GetComponentsInChildren<PooledObject>(true);
            Assert.Equal(new[] { "Bullet_0", "Bullet_1" }, parked.Select(p => p.name));
            Assert.All(parked, p => Assert.False(p.gameObject.activeSelf || p.Used));
            Assert.All(parked, p => Assert.Equal(1, p.GetComponentInChildren<CountingListener>(true).releases));

            var parent = new GameObject("Parent").transform;
            var position = new Vector3(1, 2, 3);
            // The first request returns the first parked copy, moved under the given parent at the
            // given local position, active, marked used and reset once.
            var taken = PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), parent, position, Quaternion.identity, true);
            Assert.Same(parked[0], taken);
            Assert.True(taken.gameObject.activeInHierarchy && taken.Used);
            Assert.Same(parent, taken.transform.parent);
            Assert.Equal(position, taken.transform.localPosition);
            Assert.Equal(1, taken.GetComponentInChildren<CountingListener>().resets);

            // Both parked copies are now taken, so the third request creates Bullet_2 on demand,
            // which still gets exactly one reset.
            PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), parent);
            var third = PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), parent);
            Assert.Equal("Bullet_2", third.name);
            Assert.Equal(1, third.GetComponentInChildren<CountingListener>(true).resets);

            // Release parks the copy back under the container and notifies it a second time, and
            // the next request returns that same copy.
            PoolsManager.ReleaseObject(taken.gameObject);
            Assert.False(taken.gameObject.activeSelf || taken.Used);
            Assert.Same(container, taken.transform.parent);
            Assert.Equal(2, taken.GetComponentInChildren<CountingListener>(true).releases);
            Assert.Same(taken, PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), parent));

            // Releasing the same copy twice is expected to log a warning rather than throw.
            PoolsManager.ReleaseObject(third.gameObject);
            PoolsManager.ReleaseObject(third.gameObject);
            Assert.True(Logged("Warning: Releasing a non used object"));
        }

        [Fact]
        public void UnpooledPrefabOrMissingManagerMakesPlainCopiesThatAreDestroyed()
        {
            var plainPrefab = new GameObject("Plain");
            // A prefab without PooledObject gives a plain "(Clone)" copy, and releasing it
            // destroys it within one frame.
            var copy = PoolsManager.InstantiatePrefab(plainPrefab.transform, null, Vector3.zero, Quaternion.identity, true);
            Assert.Equal("Plain(Clone)", copy.name);
            PoolsManager.ReleaseObject(copy.gameObject);
            Host.Step(0.1f);
            Assert.True(copy == null);

            // With no PoolsManager in the scene, a pooled prefab still yields a copy with a
            // warning and PoolId -1, and releasing it destroys it.
            var pooledCopy = PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), null);
            Assert.True(Logged("Warning: Trying to instantiate a pooled object whereas ther is no PoolsManager"));
            Assert.Equal(-1, pooledCopy.PoolId);
            PoolsManager.ReleasePooledObject(pooledCopy);
            Host.Step(0.1f);
            Assert.True(pooledCopy == null);
        }

        [Fact]
        public void ReleaseAllPooledChildrenReleasesOnlyUsedOnes()
        {
            MakePools(container, prefab.GetComponent<PooledObject>(), 1);
            var parent = new GameObject("Parent").transform;
            var first = PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), parent, startActive: true);
            var second = PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), parent);

            // Both used copies under the parent go back to the container. Releasing the
            // container's children afterwards must skip them because they are no longer used, so
            // no non-used warning appears.
            PoolsManager.ReleaseAllPooledChildren(parent);
            Assert.Empty(parent.GetComponentsInChildren<PooledObject>(true));
            Assert.False(first.Used || second.Used);
            PoolsManager.ReleaseAllPooledChildren(container);
            Assert.False(Logged("Releasing a non used object"));
        }

        [Fact]
        public void DestroyingTheManagerClearsThePoolsAndSavesCounts()
        {
            var pools = MakePools(container, prefab.GetComponent<PooledObject>(), 1);
            var taken = PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), null);
            PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), null);
            // With one copy preloaded and two taken, saving the current state is expected to raise
            // the preload count to 2.
            pools.SaveCurrentToPreloading();
            var preloads = (List<PoolsManager.PreloadPrefab>)Field(pools, "preloadPrefabs");
            Assert.Equal(2, preloads.Single().preloadCount);

            // Two frames are stepped after destroying the manager. Taken and parked copies are
            // then expected to be gone, with no warning about a teardown before the manager was
            // ready.
            Object.Destroy(pools.gameObject);
            Host.Step(0.1f);
            Host.Step(0.1f);
            Assert.True(taken == null);
            Assert.Empty(container.GetComponentsInChildren<PooledObject>(true));
            Assert.False(Logged("destroyed whereas not ready"));
        }
    }
}
