/*
 * Drop-table entries that wrap an InventoryItem under a display name. DRDSItem multiplies its
 * probability by an increment on every evaluation until it is hit, then restores the first
 * probability it saw.
 */
using System;
using rds;

public class RDSItem : RDSObject
{
    public InventoryItem Item;
    public string Name = string.Empty;

    public RDSItem(string name)
    {
        Name = name;
    }

    public RDSItem(string name, InventoryItem item)
    {
        this.Name = name;
        this.Item = item;
    }

    public override string ToString()
    {
        return Name;
    }
}

public class DRDSItem : RDSItem
{
    double originalProbability = 0;
    double increment = 1;
    public DRDSItem(string name, double increment = 1)
        : base(name)
    {
        this.increment = increment;
    }

    public override void OnRDSPreResultEvaluation(EventArgs e)
    {
        // The base probability is captured on first use. For example, 0.1 with increment 2 becomes
        // 0.2, then 0.4, and resets to 0.1 on a hit; an increment of 1 leaves it unchanged.
        if (originalProbability <= 0)
            originalProbability = rdsProbability;
        this.rdsProbability *= increment;
    }

    public override void OnRDSHit(EventArgs e)
    {
        this.rdsProbability = originalProbability;
    }
}
