// Stand-in for the native component kit's core COM type library (NdkCoreApiLib): its
// collection interfaces and plain managed collections behind them.
using System.Collections;
using System.Collections.Generic;

namespace NdkCoreApiLib
{
    public interface INDKListener
    {
    }

    public interface INDKCollection : IEnumerable
    {
    }

    public interface INDKList : INDKCollection
    {
        void Add(object value);
    }

    public interface INDKStringMap : INDKCollection
    {
        void SetElement(string key, object value);
        int Count { get; }
        object GetElementAt(int index);
        object GetKeyAt(int index);
    }

    public interface INDKVariantMap : INDKCollection
    {
        void SetElement(object key, object value);
    }

    public interface INDKPair
    {
        object First { get; }
        object Second { get; }
    }

    public class NDKPair : INDKPair
    {
        public NDKPair(object first, object second)
        {
            First = first;
            Second = second;
        }

        public object First { get; private set; }
        public object Second { get; private set; }
    }

    /// <summary>
    /// Enumerates its bare values in the order they were added.
    /// </summary>
    public class NDKList : INDKList
    {
        private List<object> items = new List<object>();

        public void Add(object value)
        {
            items.Add(value);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// Enumerates its entries as INDKPair (key, value) in insertion order; setting a key again
    /// replaces its value in place.
    /// </summary>
    public class NDKMap
    {
        protected List<NDKPair> entries = new List<NDKPair>();

        protected void Set(object key, object value)
        {
            int index = entries.FindIndex(pair => Equals(pair.First, key));
            if (index < 0)
                entries.Add(new NDKPair(key, value));
            else
                entries[index] = new NDKPair(key, value);
        }

        public IEnumerator GetEnumerator()
        {
            return entries.GetEnumerator();
        }
    }

    public class NDKStringMap : NDKMap, INDKStringMap
    {
        public void SetElement(string key, object value)
        {
            Set(key, value);
        }

        public int Count
        {
            get { return entries.Count; }
        }

        public object GetElementAt(int index)
        {
            return entries[index].Second;
        }

        public object GetKeyAt(int index)
        {
            return entries[index].First;
        }
    }

    public class NDKVariantMap : NDKMap, INDKVariantMap
    {
        public void SetElement(object key, object value)
        {
            Set(key, value);
        }
    }
}
