namespace rds
{
    /// <summary>
    /// An entry that carries a plain value.
    /// </summary>
    public class RDSValue<T> : RDSObject, IRDSValue<T>
    {
        public RDSValue(T value, double probability, bool unique, bool always, bool enabled)
            : base(probability, unique, always, enabled)
        {
            rdsValue = value;
        }

        public T rdsValue { get; set; }
    }
}
