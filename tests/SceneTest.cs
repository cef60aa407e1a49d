/*
 * Base class for the scene tests. Its constructor resets the host and the static Application and
 * Debug settings, then subscribes to the log so a test can search what the toolkit wrote; Dispose
 * undoes both. Parallel runs are turned off for the assembly because every test changes these
 * shared static values. Make, MakePools, Field and Run are shared helpers for building components
 * and pools, reading private fields and advancing time in frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORVEVIK.UnityToolkit.Tests
{
    /// <summary>
    /// Each test starts from a reset scene and sees what the toolkit logs.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly List<string> logs = new List<string>();

        protected SceneTest()
        {
            Host.Reset();
            // A non-editor debug build on LinuxPlayer gives every test the same start, and tests
            // that need another platform set it themselves.
            Application.isEditor = false;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Debug.isDebugBuild = true;
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Host.Reset();
        }

        /// <summary>
        /// Each entry is the log type, a colon and the message, such as "Warning: ...". Logged
        /// matches any substring, so tests can check by type prefix or by message alone.
        /// </summary>
        private void OnLog(string message, string stackTrace, LogType type)
        {
            logs.Add(type + ": " + message);
        }

        protected bool Logged(string text)
        {
            return logs.Any(l => l.Contains(text));
        }

        /// <summary>
        /// Builds an object inactive, lets setup set its fields, then activates it, as a scene
        /// loads.
        /// </summary>
        protected static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
        {
            var obj = new GameObject(name);
            obj.SetActive(false);
            obj.transform.SetParent(parent);
            var component = obj.AddComponent<T>();
            setup?.Invoke(component);
            obj.SetActive(true);
            return component;
        }

        /// <summary>
        /// Registers one preload entry with the given count and container before activation, so the
        /// preloaded copies already exist when MakePools returns.
        /// </summary>
        protected static PoolsManager MakePools(Transform container, PooledObject prefab, int preloadCount)
        {
            return Make<PoolsManager>("Pools", p =>
            {
                Host.SetField(p, "poolsContainer", container);
                var preload = new PoolsManager.PreloadPrefab { prefab = prefab, preloadCount = preloadCount };
                Host.SetField(p, "preloadPrefabs", new List<PoolsManager.PreloadPrefab> { preload });
            });
        }

        protected static object Field(object target, string name)
        {
            // Walks up the base types because reflection with NonPublic does not return private
            // fields declared on a base class. An unknown name throws ArgumentException.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            throw new ArgumentException(name);
        }

        protected static void Run(float seconds, float frame = 0.25f)
        {
            // Steps whole frames while elapsed time is below seconds, so Run(0.5f) takes two 0.25
            // s steps and a length that is not a multiple of frame rounds up to the next frame.
            for (float t = 0; t < seconds; t += frame)
            {
                Host.Step(frame);
            }
        }
    }
}
