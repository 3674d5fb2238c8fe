namespace BelreRio.Objects
{
    /// <summary>
    /// Pair of an id and a value, e.g. a note id and its trash state.
    /// </summary>
    public class NotesGenericType<T1, T2>
    {
        private T1 _id;
        private T2 _value;

        public T1 Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public T2 Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
