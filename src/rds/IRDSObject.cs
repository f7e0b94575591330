using System;

namespace rds
{
    /// <summary>
    /// Anything a table can hold and draw: an item, a value, a nested table.
    /// </summary>
    public interface IRDSObject
    {
        double rdsProbability { get; set; }
        bool rdsUnique { get; set; }
        bool rdsAlways { get; set; }
        bool rdsEnabled { get; set; }

        void OnRDSPreResultEvaluation(EventArgs e);
        void OnRDSHit(EventArgs e);
        void OnRDSPostResultEvaluation(ResultEventArgs e);
    }
}
