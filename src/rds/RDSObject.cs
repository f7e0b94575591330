using System;

namespace rds
{
    /// <summary>
    /// Base of every drawable entry: its weight and flags, and the hooks a table calls while drawing.
    /// </summary>
    public class RDSObject : IRDSObject
    {
        public RDSObject()
            : this(0, false, false, true)
        {
        }

        public RDSObject(double probability, bool unique, bool always, bool enabled)
        {
            rdsProbability = probability;
            rdsUnique = unique;
            rdsAlways = always;
            rdsEnabled = enabled;
        }

        public double rdsProbability { get; set; }
        public bool rdsUnique { get; set; }
        public bool rdsAlways { get; set; }
        public bool rdsEnabled { get; set; }

        // Called on every enabled entry of a table before the table draws.
        public virtual void OnRDSPreResultEvaluation(EventArgs e)
        {
        }

        // Called when the entry is drawn.
        public virtual void OnRDSHit(EventArgs e)
        {
        }

        // Called on every object of a finished result.
        public virtual void OnRDSPostResultEvaluation(ResultEventArgs e)
        {
        }
    }
}
