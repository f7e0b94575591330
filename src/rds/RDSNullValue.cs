/*
 * A drop entry that yields a null value with the given probability.
 */
namespace rds
{
    public class RDSNullValue : RDSValue<object>
    {
        public RDSNullValue(double probability)
            : base(null, probability, false, false, true)
        {
        }
    }
}
