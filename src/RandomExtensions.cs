/*
 * Extension methods on System.Random: saving and restoring a generator's exact state as bytes with
 * BinaryFormatter, and drawing booleans, bounded integers, list indices, list elements and floats.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace TORVEVIK.UnityToolkit
{
    public struct RandomState
    {
        /// <summary>
        /// The serialized bytes of one System.Random, as produced by Save.
        /// </summary>
        public readonly byte[] State;

        public RandomState(byte[] state)
        {
            State = state;
        }
    }

    public static class RandomExtensions
    {
        /// <summary>
        /// Lets deserialization resolve only the System.Random type name and throws
        /// SerializationException for any other name.
        /// </summary>
        private sealed class RandomOnlyBinder : SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(System.Random).FullName)
                {
                    return typeof(System.Random);
                }
                throw new SerializationException("Unexpected type in random state: " + typeName);
            }
        }

        /// <summary>
        /// Writes and reads System.Random's private fields, since the runtime does not mark it
        /// serializable.
        /// </summary>
        private sealed class RandomSurrogate : ISerializationSurrogate
        {
            private static readonly FieldInfo[] fields = typeof(System.Random).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

            public static SurrogateSelector Selector()
            {
                var selector = new SurrogateSelector();
                selector.AddSurrogate(typeof(System.Random), new StreamingContext(StreamingContextStates.All), new RandomSurrogate());
                return selector;
            }

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                foreach (var field in fields)
                {
                    info.AddValue(field.Name, field.GetValue(obj));
                }
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                foreach (var field in fields)
                {
                    field.SetValue(obj, info.GetValue(field.Name, field.FieldType));
                }
                return obj;
            }
        }

        /// <summary>
        /// Serializes the whole generator, so the restored copy continues the same sequence this
        /// one would have produced.
        /// </summary>
        public static RandomState Save(this System.Random random)
        {
            var fmt = new BinaryFormatter();
            fmt.SurrogateSelector = RandomSurrogate.Selector();
            using(var ms = new MemoryStream())
            {
                fmt.Serialize(ms, random);
                return new RandomState(ms.ToArray());
            }
        }

        public static System.Random Restore(this RandomState state)
        {
            var fmt = new BinaryFormatter();
            fmt.Binder = new RandomOnlyBinder();
            fmt.SurrogateSelector = RandomSurrogate.Selector();
            using(var ms = new MemoryStream(state.State))
            {
                return (System.Random) fmt.Deserialize(ms);
            }
        }

        public static bool Bool(this System.Random random)
        {
            double n = random.NextDouble();

            // NextDouble lies in [0, 1), so true and false each cover half of that range.
            return n >= 0.5;
        }

        /// <summary>
        /// Returns an integer between n1 and n2 inclusive, in either argument order: MinMax(7, 3)
        /// has range 4, Next() % 5 gives 0 to 4, so the result is 3 to 7.
        /// </summary>
        public static int MinMax(this System.Random random, int n1, int n2)
        {
            if (n1 == n2)
            {
                return n1;
            }

            int min, max;
            if (n1 < n2)
            {
                min = n1;
                max = n2;
            }
            else
            {
                min = n2;
                max = n1;
            }

            int range = max - min;
            return min + random.Next() % (range + 1);
        }

        public static int ListIndex(this System.Random random, int listCount)
        {
            // Yields an index from 0 to listCount - 1.
            return random.MinMax(0, listCount - 1);
        }

        public static int ListIndex(this System.Random random, System.Collections.ICollection collection)
        {
            return random.MinMax(0, collection.Count - 1);
        }

        public static T ListElem<T>(this System.Random random, List<T> list)
        {
            // List<T> is an ICollection, so this uses the collection overload.
            return list[random.ListIndex(list)];
        }

        /// <summary>
        /// Unlike the int version, the bounds are not reordered and max is excluded: min 2, max 5
        /// and r 0.5 give 3.5.
        /// </summary>
        public static float MinMax(this System.Random random, float min, float max)
        {
            double delta = max - min;
            double r = random.NextDouble();
            double result = r * delta + min;
            return (float)result;
        }
    }
}
