using System;
using System.Collections.Generic;

namespace rds
{
    /// <summary>
    /// A drop table. rdsResult draws rdsCount entries: every enabled "always" entry first, then the
    /// rest by weight (rdsProbability) among the enabled entries, a unique entry at most once.
    /// A drawn table is drawn through (its own result goes in), a creator puts a new instance in,
    /// an RDSNullValue fills its slot with nothing. Each read draws anew and returns a list.
    /// </summary>
    public class RDSTable : RDSObject
    {
        private List<IRDSObject> contents = new List<IRDSObject>();

        public RDSTable()
        {
            rdsCount = 1;
            rdsProbability = 1;
        }

        public int rdsCount { get; set; }

        public void AddEntry(IRDSObject entry, double probability)
        {
            entry.rdsProbability = probability;
            contents.Add(entry);
        }

        public IEnumerable<IRDSObject> rdsResult
        {
            get
            {
                List<IRDSObject> result = Draw();
                ResultEventArgs args = new ResultEventArgs(result);
                foreach (IRDSObject o in result)
                {
                    o.OnRDSPostResultEvaluation(args);
                }
                return result;
            }
        }

        private List<IRDSObject> Draw()
        {
            List<IRDSObject> result = new List<IRDSObject>();
            HashSet<IRDSObject> drawnUnique = new HashSet<IRDSObject>();

            List<IRDSObject> enabled = new List<IRDSObject>();
            foreach (IRDSObject o in contents)
            {
                if (o.rdsEnabled) enabled.Add(o);
            }
            foreach (IRDSObject o in enabled)
            {
                o.OnRDSPreResultEvaluation(EventArgs.Empty);
            }

            int drawn = 0;
            foreach (IRDSObject o in enabled)
            {
                if (o.rdsAlways)
                {
                    AddToResult(result, o, drawnUnique);
                    drawn++;
                }
            }

            List<IRDSObject> candidates = new List<IRDSObject>();
            for (; drawn < rdsCount; drawn++)
            {
                candidates.Clear();
                double total = 0;
                foreach (IRDSObject o in enabled)
                {
                    if (o.rdsProbability <= 0) continue;
                    if (o.rdsUnique && drawnUnique.Contains(o)) continue;
                    candidates.Add(o);
                    total += o.rdsProbability;
                }
                if (candidates.Count == 0) break;

                // Random.value may be exactly 1, so the last candidate is the fallback.
                double hit = UnityEngine.Random.value * total;
                IRDSObject picked = candidates[candidates.Count - 1];
                double sum = 0;
                foreach (IRDSObject o in candidates)
                {
                    sum += o.rdsProbability;
                    if (hit < sum)
                    {
                        picked = o;
                        break;
                    }
                }
                AddToResult(result, picked, drawnUnique);
            }
            return result;
        }

        private void AddToResult(List<IRDSObject> result, IRDSObject o, HashSet<IRDSObject> drawnUnique)
        {
            if (o.rdsUnique) drawnUnique.Add(o);
            o.OnRDSHit(EventArgs.Empty);

            if (o is RDSNullValue) return;
            if (o is RDSTable)
            {
                result.AddRange(((RDSTable)o).Draw());
            }
            else if (o is IRDSObjectCreator)
            {
                result.Add(((IRDSObjectCreator)o).rdsCreateInstance());
            }
            else
            {
                result.Add(o);
            }
        }
    }
}
