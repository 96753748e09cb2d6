using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.scripts.Kernel.Common;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Puzzle.Tests
{
    /// <summary>
    /// A fresh start of the game for one test: an empty data folder, an empty player and the
    /// game's singletons forgotten, as after a new install.
    /// </summary>
    public class Fresh : IDisposable
    {
        public Fresh()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("PUZZLE_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("PUZZLE_OFFLINE", null);
            Player.Reset();
            ForgetSingletons();
        }

        public string DataPath { get; private set; }

        /// <summary>Clears every static field of the game, so the next use reads its files again.</summary>
        public static void ForgetSingletons()
        {
            var plugins = typeof(AndroidMessage).Assembly.GetTypes().Where(t => t.Namespace == null);
            foreach (var type in typeof(JigsawBehaviour).Assembly.GetTypes().Concat(plugins).Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                             .Where(f => !f.IsLiteral && !f.IsInitOnly))
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var gameObject = new GameObject(name);
            if (parent != null)
            {
                gameObject.transform.SetParent(parent, false);
            }
            return gameObject.AddComponent<T>();
        }

        /// <summary>An exception that the engine only logged fails the test too.</summary>
        public void Dispose()
        {
            var errors = string.Join(Environment.NewLine, Player.Errors);
            Player.Reset();
            Environment.SetEnvironmentVariable("PUZZLE_DATA_PATH", null);
            Environment.SetEnvironmentVariable("PUZZLE_OFFLINE", null);
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
            Assert.True(errors.Length == 0, errors);
        }
    }
}
