// Stand-in for the outside Com.Toolkit.ThreadEx library, which cannot be had: the value of one pass.
namespace Com.Toolkit.ThreadEx
{
    /// <summary>
    /// IsComplete starts true: a pass that does not clear it ends its thread.
    /// </summary>
    public class TransferValueEvent<T>
    {
        public TransferValueEvent(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public bool IsComplete { get; set; } = true;
    }
}
